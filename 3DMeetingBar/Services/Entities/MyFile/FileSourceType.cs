namespace _3DMeetingBar.Services.Entities.MyFile
{
    /// <summary>
    /// 上传文件的用途(作为 modelType 传给服务器)
    /// </summary>
    public enum FileSourceType
    {
        member,
        headImg,
        normal
    }
}
