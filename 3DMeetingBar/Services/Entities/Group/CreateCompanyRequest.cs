/*
 * Holds only the name string for a new company.
 */
namespace _3DMeetingBar.Services.Entities.Group
{
    public class CreateCompanyRequest
    {
        public string name { get; set; }
    }
}
