/*
 * Plain data holder for one file's details. fileSize and fileType, like the other fields, are
 * strings.
 */
namespace _3DMeetingBar.Services.Entities.MyFile
{
    /// <summary>
    /// 文件详情(filePath 为下载地址)
    /// </summary>
    public class FileDetailInfo
    {
        public string id { get; set; }
        public string fileName { get; set; }
        public string fileSize { get; set; }
        public string fileType { get; set; }
        public string filePath { get; set; }
    }
}
