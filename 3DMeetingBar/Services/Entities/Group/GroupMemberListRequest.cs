/*
 * Holds a list of member group ids, which stays null until assigned.
 */
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Entities.Group
{
    public class GroupMemberListRequest
    {
        public List<string> memberGroupIds { get; set; }
    }
}
