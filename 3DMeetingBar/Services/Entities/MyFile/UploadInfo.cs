/*
 * Plain data holder for the reply to a file upload, with four string fields.
 */
namespace _3DMeetingBar.Services.Entities.MyFile
{
    /// <summary>
    /// 上传文件的返回
    /// </summary>
    public class UploadInfo
    {
        public string id { get; set; }
        public string fileName { get; set; }
        public string fileSize { get; set; }
        public string fileType { get; set; }
    }
}
