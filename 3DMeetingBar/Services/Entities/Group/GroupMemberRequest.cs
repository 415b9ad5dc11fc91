/*
 * Pairs one member group id with a list of member ids.
 */
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Entities.Group
{
    public class GroupMemberRequest
    {
        public string memberGroupId { get; set; }
        public List<string> memberIds { get; set; }
    }
}
