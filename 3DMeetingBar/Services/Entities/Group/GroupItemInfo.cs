/*
 * Holds a group's id, name and creation date, with the date kept as plain text.
 */
namespace _3DMeetingBar.Services.Entities.Group
{
    public class GroupItemInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public string createDate { get; set; }
    }
}
