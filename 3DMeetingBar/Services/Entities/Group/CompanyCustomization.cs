/*
 * Links a member id to a company group and holds that member's PhoneBookDetailInfo details and a
 * text super flag.
 */
using _3DMeetingBar.Services.Entities.PhoneBook;

namespace _3DMeetingBar.Services.Entities.Group
{
    public class CompanyCustomization
    {
        public string companyGroupId { get; set; }
        public string memberId { get; set; }
        public PhoneBookDetailInfo memberVo { get; set; }
        public string isSuper { get; set; }
    }
}
