namespace _3DMeetingBar.Services.Entities.Normal
{
    /// <summary>
    /// 区号(code 如 "86", name 为地区名, 供搜索)
    /// </summary>
    public class AreaCode
    {
        public string code { get; set; }
        public string name { get; set; }
    }
}
