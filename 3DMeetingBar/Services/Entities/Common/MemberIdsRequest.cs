/*
 * Carries a list of member id strings, which stays null until assigned.
 */
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Entities.Common
{
    public class MemberIdsRequest
    {
        public List<string> memberIds { get; set; }
    }
}
