/*
 * Links a member to a company group, with the super flag kept as a string.
 */
namespace _3DMeetingBar.Services.Entities.Group
{
    public class CompanyGroupItemInfo
    {
        public string companyGroupId { get; set; }
        public string memberId { get; set; }
        public string isSuper { get; set; }
    }
}
