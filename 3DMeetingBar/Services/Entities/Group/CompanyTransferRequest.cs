/*
 * Holds an id and a member id, both as strings.
 */
namespace _3DMeetingBar.Services.Entities.Group
{
    public class CompanyTransferRequest
    {
        public string id { get; set; }
        public string memberId { get; set; }
    }
}
