/*
 * Holds the area code, mobile and remark text that name a friend.
 */
namespace _3DMeetingBar.Services.Entities.PhoneBook
{
    public class UpdateFriendNameRequest
    {
        public string areaCode { get; set; }
        public string mobile { get; set; }
        public string remark { get; set; }
    }
}
