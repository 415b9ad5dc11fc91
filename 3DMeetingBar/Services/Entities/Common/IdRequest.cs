/*
 * Wraps one string identifier in the single property id.
 */
namespace _3DMeetingBar.Services.Entities.Common
{
    public class IdRequest
    {
        public string id { get; set; }
    }
}
