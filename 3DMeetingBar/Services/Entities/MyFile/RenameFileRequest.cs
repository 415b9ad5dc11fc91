/*
 * Holds a file id and the new file name.
 */
namespace _3DMeetingBar.Services.Entities.MyFile
{
    public class RenameFileRequest
    {
        public string id { get; set; }
        public string newFileName { get; set; }
    }
}
