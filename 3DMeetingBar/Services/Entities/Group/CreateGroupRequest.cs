/*
 * Holds a group name plus the list of member ids.
 */
using System.Collections.Generic;

namespace _3DMeetingBar.Services.Entities.Group
{
    public class CreateGroupRequest
    {
        public string name { get; set; }
        public List<string> memberIds { get; set; }
    }
}
