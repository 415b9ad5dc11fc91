/*
 * Pairs one member group id with one member id.
 */
namespace _3DMeetingBar.Services.Entities.Group
{
    public class GroupMemberListInfo
    {
        public string memberGroupId { get; set; }
        public string memberId { get; set; }
    }
}
