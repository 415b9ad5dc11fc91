using System.Collections.ObjectModel;
using System.Linq;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Setting
{
    /// <summary>
    /// 修改手机号视图模型
    /// </summary>
    internal class UpdateMobileUcVm : ViewModelBase
    {
        private string currentAreaCode = "86";
        public string CurrentAreaCode
        {
            get { return currentAreaCode; }
            set { currentAreaCode = value; OnPropertyChanged("CurrentAreaCode"); }
        }

        private string mobile;
        /// <summary>
        /// 当前手机号
        /// </summary>
        public string Mobile
        {
            get { return mobile; }
            set { mobile = value; OnPropertyChanged("Mobile"); }
        }

        /// <summary>
        /// 接收验证码的手机号
        /// </summary>
        public string SendCodeMobile { get; set; }

        private bool isGetIdCode = true;
        public bool IsGetIdCode
        {
            get { return isGetIdCode; }
            set { isGetIdCode = value; OnPropertyChanged("IsGetIdCode"); }
        }

        private int sendIdCodeTime;
        public int SendIdCodeTime
        {
            get { return sendIdCodeTime; }
            set { sendIdCodeTime = value; OnPropertyChanged("SendIdCodeTime"); }
        }

        public bool HaveSearch { get; set; }

        private ObservableCollection<AreaCode> areaCodeListSource = new ObservableCollection<AreaCode>();
        public ObservableCollection<AreaCode> AreaCodeListSource
        {
            get { return areaCodeListSource; }
            set { areaCodeListSource = value; OnPropertyChanged("AreaCodeListSource"); }
        }

        private ObservableCollection<AreaCode> searchListSource = new ObservableCollection<AreaCode>();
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
            var reply = NornalFunc.Instance.GetAreaCodeList();
            if (ReplyError(reply) == null && reply.Body != null)
                AreaCodeListSource = new ObservableCollection<AreaCode>(reply.Body);
        }

        /// <summary>
        /// 按区号或地区名搜索
        /// </summary>
        public void SearchPeople(string keyWord)
        {
            SearchListSource = new ObservableCollection<AreaCode>(AreaCodeListSource.Where(it =>
                (it.code != null && it.code.Contains(keyWord)) || (it.name != null && it.name.Contains(keyWord))));
        }

        /// <summary>
        /// 向新手机号发送验证码, 成功后开始 60 秒倒计时
        /// </summary>
        public string GetIdCode(string mobile, string type)
        {
            string error = ReplyError(NornalFunc.Instance.GetIdCode(CurrentAreaCode, mobile, type, true));
            if (error != null) return error;
            SendCodeMobile = mobile;
            SendIdCodeTime = 60;
            IsGetIdCode = false;
            return null;
        }

        /// <summary>
        /// 用验证码把手机号改为 mobile(须是接收验证码的手机号)
        /// </summary>
        public string UpdataMobile(string mobile, string code)
        {
            if (mobile != SendCodeMobile)
                return "请先获取该手机号的验证码";
            return ReplyError(NornalFunc.Instance.UpdatePhoneNo(CurrentAreaCode, mobile, code));
        }
    }
}
