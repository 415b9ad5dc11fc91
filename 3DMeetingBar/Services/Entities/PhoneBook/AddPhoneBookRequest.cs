namespace _3DMeetingBar.Services.Entities.PhoneBook
{
    /// <summary>
    /// 加入通讯录请求
    /// </summary>
    public class AddPhoneBookRequest
    {
        /// <summary>
        /// 地区码
        /// </summary>
        public string areaCode { get; set; }

        /// <summary>
        /// 电话号码/账户
        /// </summary>
        public string mobile { get; set; }

        /// <summary>
        /// 姓名/昵称
        /// </summary>
        public string name { get; set; }
    }
}
