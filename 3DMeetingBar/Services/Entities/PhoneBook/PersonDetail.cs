namespace _3DMeetingBar.Services.Entities.PhoneBook
{
    /// <summary>
    /// 个人详情
    /// </summary>
    public class PersonDetail
    {
        /// <summary>
        /// ID
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string versionNo { get; set; }
        /// <summary>
        /// 无该字段，传回空字符串
        /// </summary>
        public string result { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remarks { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string createDate { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public string updateDate { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        public string version { get; set; }
        /// <summary>
        /// 无该字段，传回空字符串
        /// </summary>
        public string delFlag { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string password { get; set; }
        /// <summary>
        /// 微信账户，微信登录账户
        /// </summary>
        public string unionId { get; set; }
        /// <summary>
        /// 机型
        /// </summary>
        public string device { get; set; }
        /// <summary>
        /// 新手机号
        /// </summary>
        public string newMobile { get; set; }
        /// <summary>
        /// 地区码
        /// </summary>
        public string areaCode { get; set; }
        /// <summary>
        /// 手机，株式会社做登录账户
        /// </summary>
        public string mobile { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string realName { get; set; }
        /// <summary>
        /// 职业
        /// </summary>
        public string position { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string headImg { get; set; }
        /// <summary>
        /// 帐户类型
        /// </summary>
        public string userType { get; set; }
        /// <summary>
        /// 平台码 ios android
        /// </summary>
        public string platformCode { get; set; }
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
