/*
 * Fetches the mobile client's download address from the H5 server call and renders it as a PNG QR
 * code, exposing both as bindable properties. GetMeetingLink returns null on success, or the error
 * text from ReplyError when the call fails.
 */
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.Utilities;

namespace _3DMeetingBar.UI.UserControls.ViewModels.Setting
{
    /// <summary>
    /// 下载手机客户端视图模型: 下载地址及其二维码
    /// </summary>
    internal class DownLoadUcVm : ViewModelBase
    {
        private string meetingLink;
        /// <summary>
        /// 下载地址
        /// </summary>
        public string MeetingLink
        {
            get { return meetingLink; }
            set { meetingLink = value; OnPropertyChanged("MeetingLink"); }
        }

        private byte[] qrCodeImage;
        /// <summary>
        /// 下载地址的二维码(PNG)
        /// </summary>
        public byte[] QrCodeImage
        {
            get { return qrCodeImage; }
            set { qrCodeImage = value; OnPropertyChanged("QrCodeImage"); }
        }

        /// <summary>
        /// 读取下载地址并生成二维码
        /// </summary>
        public string GetMeetingLink()
        {
            var reply = MeetingBarFunc.Instance.GetH5Server();
            string error = ReplyError(reply);
            // On an error reply the method returns before either property is set, so any link and
            // QR code already shown stay on screen.
            if (error != null) return error;
            MeetingLink = reply.Body.webServerUri;
            // The QR code is built from the link just stored, so the text and the image always
            // describe the same address.
            QrCodeImage = ImageUtility.QrCodePng(MeetingLink);
            return null;
        }
    }
}
