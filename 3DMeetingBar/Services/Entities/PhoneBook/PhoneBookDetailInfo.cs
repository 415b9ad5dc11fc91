namespace _3DMeetingBar.Services.Entities.PhoneBook
{
    /// <summary>
    /// 通讯录用户详情
    /// </summary>
    public class PhoneBookDetailInfo
    {
        /// <summary>
        /// id
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 地区代码
        /// </summary>
        public string areaCode { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string mobile { get; set; }
        /// <summary>
        /// 真实名称
        /// </summary>
        public string realName { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string headImg { get; set; }
        /// <summary>
        /// 职位
        /// </summary>
        public string position { get; set; }
        /// <summary>
        /// 用户类型
        /// </summary>
        public string userType { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string versionNo { get; set; }
        /// <summary>
        /// 是否绑定微信：0否1是
        /// </summary>
        public string bindWx { get; set; }
        /// <summary>
        /// 集团ID
        /// </summary>
        public string companyGroupId { get; set; }
    }
}
