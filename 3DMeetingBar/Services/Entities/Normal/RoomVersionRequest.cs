/*
 * Holds only a company group id, as a string.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class RoomVersionRequest
    {
        public string companyGroupId { get; set; }
    }
}
