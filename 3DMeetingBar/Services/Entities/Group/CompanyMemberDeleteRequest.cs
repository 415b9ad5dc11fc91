/*
 * Pairs one member id with one company group id.
 */
namespace _3DMeetingBar.Services.Entities.Group
{
    public class CompanyMemberDeleteRequest
    {
        public string companyGroupId { get; set; }
        public string memberId { get; set; }
    }
}
