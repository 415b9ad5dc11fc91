/*
 * Pairs a company group id with a list of member ids.
 */
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Entities.Group
{
    public class CompanyMemberRequest
    {
        public string companyGroupId { get; set; }
        public List<string> memberIds { get; set; }
    }
}
