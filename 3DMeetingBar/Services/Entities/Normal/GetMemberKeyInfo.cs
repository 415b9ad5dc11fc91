/*
 * Holds a single member key as a string, which stays null until set.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class GetMemberKeyInfo
    {
        public string memberKey { get; set; }
    }
}
