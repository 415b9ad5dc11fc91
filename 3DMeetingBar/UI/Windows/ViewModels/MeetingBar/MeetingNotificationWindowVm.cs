/*
 * Meeting-notice view model: it builds the meeting link from the H5 server address and the meeting
 * id, and renders that link as a QR code. It can also open a mail draft inviting people, using the
 * creator, name, time and link already set on it.
 */
using System;
using System.Diagnostics;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.Common;
using _3DMeetingBar.Utilities;

namespace _3DMeetingBar.UI.Windows.ViewModels.MeetingBar
{
    /// <summary>
    /// 会议通知视图模型
    /// </summary>
    internal class MeetingNotificationWindowVm : ViewModelBase
    {
        private string link;
        /// <summary>
        /// 会议链接
        /// </summary>
        public string Link
        {
            get { return link; }
            set { link = value; OnPropertyChanged("Link"); }
        }

        private byte[] qrCodeImage;
        /// <summary>
        /// 会议链接的二维码(PNG)
        /// </summary>
        public byte[] QrCodeImage
        {
            get { return qrCodeImage; }
            set { qrCodeImage = value; OnPropertyChanged("QrCodeImage"); }
        }

        private bool isCreate;
        /// <summary>
        /// 刚创建的会议
        /// </summary>
        public bool IsCreate
        {
            get { return isCreate; }
            set { isCreate = value; OnPropertyChanged("IsCreate"); }
        }

        private string creator;
        public string Creator
        {
            get { return creator; }
            set { creator = value; OnPropertyChanged("Creator"); }
        }

        private string meetingName;
        public string MeetingName
        {
            get { return meetingName; }
            set { meetingName = value; OnPropertyChanged("MeetingName"); }
        }

        private string meetingTime;
        public string MeetingTime
        {
            get { return meetingTime; }
            set { meetingTime = value; OnPropertyChanged("MeetingTime"); }
        }

        /// <summary>
        /// 会议链接 = H5 服务器地址 + 会议ID, 及其二维码; null 表示成功
        /// </summary>
        internal string GetMeetingLink(string meetingId)
        {
            var reply = MeetingBarFunc.Instance.GetH5Server();
            var error = ReplyError(reply);
            if (error == null)
            {
                // The id is appended with no separator, so webServerUri must already end where the
                // id belongs. A null body leaves the link as the bare id. On error, Link and
                // QrCodeImage keep their values.
                Link = (reply.Body == null ? "" : reply.Body.webServerUri) + meetingId;
                QrCodeImage = ImageUtility.QrCodePng(Link);
            }
            return error;
        }

        /// <summary>
        /// 用邮件发送会议邀请
        /// </summary>
        internal void CreateEmail()
        {
            // Set Creator, MeetingName, MeetingTime and Link first; null values format as empty
            // text.
            var body = string.Format("{0}邀请您参加会议：{1}\r\n会议时间：{2}\r\n会议链接：{3}", Creator, MeetingName, MeetingTime, Link);
            // No recipient is given. Subject and body are escaped with EscapeDataString so spaces,
            // line breaks and Chinese text survive inside the mailto URI, which Process.Start
            // hands to the system's default mail handler.
            Process.Start("mailto:?subject=" + Uri.EscapeDataString("会议邀请：" + MeetingName) + "&body=" + Uri.EscapeDataString(body));
        }
    }
}
