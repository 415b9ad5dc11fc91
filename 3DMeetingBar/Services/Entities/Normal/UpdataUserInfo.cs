/*
 * Holds position, real name and head image strings for a user.
 */
namespace _3DMeetingBar.Services.Entities.Normal
{
    public class UpdataUserInfo
    {
        public string position { get; set; }
        public string realName { get; set; }
        public string headImg { get; set; }
    }
}
