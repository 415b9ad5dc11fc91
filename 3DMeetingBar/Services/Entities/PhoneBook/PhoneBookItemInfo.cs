namespace _3DMeetingBar.Services.Entities.PhoneBook
{
    /// <summary>
    /// 通讯录联系人
    /// </summary>
    public class PhoneBookItemInfo
    {
        /// <summary>
        /// 联系人ID
        /// </summary>
        public string friendId { get; set; }
        /// <summary>
        /// 联系人地区码
        /// </summary>
        public string friendAreaCode { get; set; }
        /// <summary>
        /// 联系人手机号
        /// </summary>
        public string friendMobile { get; set; }
        /// <summary>
        /// 联系人姓名呢称
        /// </summary>
        public string nickName { get; set; }
        /// <summary>
        /// 在通讯录里的姓名（备注）
        /// </summary>
        public string phoneBook { get; set; }
    }
}
