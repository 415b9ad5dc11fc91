/*
 * Holds an id and a name string, used for renaming it.
 */
namespace _3DMeetingBar.Services.Entities.Group
{
    public class GroupRenameRequest
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
