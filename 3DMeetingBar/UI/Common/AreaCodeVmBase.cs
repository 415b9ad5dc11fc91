/*
 * Base for view models that choose a phone area code and request SMS verification codes.
 * GetAreaCodeList loads AreaCodeListSource from the server, and SearchPeople filters it into
 * SearchListSource. SendIdCode requests a code and starts a 60-second countdown that CountDown
 * steps once per call. Every property setter raises PropertyChanged, even when the value is
 * unchanged.
 */
using System.Collections.ObjectModel;
using System.Linq;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.Services.Functions;

namespace _3DMeetingBar.UI.Common
{
    /// <summary>
    /// 带区号选择与验证码倒计时的视图模型(登录、设置密码、修改手机号)
    /// </summary>
    public abstract class AreaCodeVmBase : ViewModelBase
    {
        /// <summary>
        /// Defaults to "86" until the user picks another entry.
        /// </summary>
        private string currentAreaCode = "86";
        /// <summary>
        /// 当前区号
        /// </summary>
        public string CurrentAreaCode
        {
            get { return currentAreaCode; }
            set { currentAreaCode = value; OnPropertyChanged("CurrentAreaCode"); }
        }

        private bool isGetIdCode = true;
        /// <summary>
        /// 可以获取验证码(倒计时结束)
        /// </summary>
        public bool IsGetIdCode
        {
            get { return isGetIdCode; }
            set { isGetIdCode = value; OnPropertyChanged("IsGetIdCode"); }
        }

        private int sendIdCodeTime;
        /// <summary>
        /// 验证码倒计时(秒)
        /// </summary>
        public int SendIdCodeTime
        {
            get { return sendIdCodeTime; }
            set { sendIdCodeTime = value; OnPropertyChanged("SendIdCodeTime"); }
        }

        private bool haveSearch;
        public bool HaveSearch
        {
            get { return haveSearch; }
            set { haveSearch = value; OnPropertyChanged("HaveSearch"); }
        }

        private ObservableCollection<AreaCode> areaCodeListSource = new ObservableCollection<AreaCode>();
        /// <summary>
        /// 区号列表
        /// </summary>
        public ObservableCollection<AreaCode> AreaCodeListSource
        {
            get { return areaCodeListSource; }
            set { areaCodeListSource = value; OnPropertyChanged("AreaCodeListSource"); }
        }

        private ObservableCollection<AreaCode> searchListSource = new ObservableCollection<AreaCode>();
        /// <summary>
        /// 区号搜索结果
        /// </summary>
        public ObservableCollection<AreaCode> SearchListSource
        {
            get { return searchListSource; }
            set { searchListSource = value; OnPropertyChanged("SearchListSource"); }
        }

        /// <summary>
        /// 获取区号列表
        /// </summary>
        public void GetAreaCodeList()
        {
            // When the reply is an error or has no body, the current list stays as it is and the
            // error text is discarded.
            var res = NornalFunc.Instance.GetAreaCodeList();
            if (ReplyError(res) == null && res.Body != null)
                AreaCodeListSource = new ObservableCollection<AreaCode>(res.Body);
        }

        /// <summary>
        /// 按区号或地区名检索
        /// </summary>
        public void SearchPeople(string keywords)
        {
            // keywords must not be null. Trimming and dropping a leading '+' turns " +86 " into
            // "86". Matching is a case-sensitive substring test on code or name, so an empty key
            // matches every entry that has a non-null code or name.
            string key = keywords.Trim().TrimStart('+');
            SearchListSource = new ObservableCollection<AreaCode>(AreaCodeListSource.Where(a =>
                (a.code != null && a.code.Contains(key)) || (a.name != null && a.name.Contains(key))));
        }

        /// <summary>
        /// 获取验证码, 成功后开始60秒倒计时
        /// </summary>
        protected string SendIdCode(string areaCode, string mobile, string type)
        {
            // ReplyError returns null on success. The trailing true is passed through unchanged.
            string error = ReplyError(NornalFunc.Instance.GetIdCode(areaCode, mobile, type, true));
            if (error != null)
                return error;
            // The countdown starts only after a successful request; a failure returns the message
            // and leaves IsGetIdCode as it was.
            SendIdCodeTime = 60;
            IsGetIdCode = false;
            return null;
        }

        /// <summary>
        /// 倒计时走一秒, 结束时可再次获取验证码
        /// </summary>
        internal bool CountDown()
        {
            // The post-decrement tests the old value. Starting from 60, the first 60 calls return
            // true (60→59 … 1→0). The 61st call sees 0, leaves -1, sets IsGetIdCode and returns
            // false. Further calls keep decrementing and keep returning false.
            if (SendIdCodeTime-- <= 0)
            {
                IsGetIdCode = true;
                return false;
            }
            return true;
        }
    }
}
