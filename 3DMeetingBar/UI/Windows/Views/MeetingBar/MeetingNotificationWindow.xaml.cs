/*
 * Code-behind for a window that shows a meeting's link and lets the user copy it or turn it into
 * an email. A single shared window is created on first access through Instance. The constructor
 * makes the view model and sets it as DataContext, so the bindings read from it. Callers pass a
 * meeting id to Init, which asks the view model for the link and fills in the meeting details only
 * when no error comes back.
 */
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.Windows.Views.MeetingBar
{
    /// <summary>
    /// MeetingNotificationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingNotificationWindow
    {
        private static MeetingNotificationWindow m_Instance;

        internal ViewModels.MeetingBar.MeetingNotificationWindowVm Vm { get; set; }

        internal static MeetingNotificationWindow Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MeetingNotificationWindow();
                }
                return m_Instance;
            }
        }

        public MeetingNotificationWindow()
        {
            InitializeComponent();
            Vm = new ViewModels.MeetingBar.MeetingNotificationWindowVm();
            DataContext = Vm;
            // Removing the handler before adding it keeps WindowClosing from being attached twice.
            this.Closing -= WindowClosing;
            this.Closing += WindowClosing;
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
        }

        private void CopyButton_OnClick(object sender, RoutedEventArgs e)
        {
            var sb = new StringBuilder();
            // The clipboard gets exactly the view model's Link text.
            sb.Append(Vm.Link);
            Clipboard.SetDataObject(sb.ToString());
            _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox.Show("复制成功", "提示");
        }

        private void MailboxButton_Click(object sender, RoutedEventArgs e)
        {
            Vm.CreateEmail();
        }

        internal bool Init(string meetingId, bool isCreate = false)
        {
            // A null result means the link was found; any other value counts as failure.
            var error = Vm.GetMeetingLink(meetingId);
            if (error == null)
            {
              
                Vm.IsCreate = isCreate;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// On failure, Creator, MeetingName, MeetingTime and IsCreate keep their earlier values.
        /// </summary>
        internal bool Init(string meetingId,string meetingName,string Creator, string meetingTime, bool isCreate = false)
        {
            var error = Vm.GetMeetingLink(meetingId);
            if (error == null)
            {
                Vm.Creator = Creator;
                Vm.MeetingName = meetingName;
                Vm.MeetingTime = meetingTime;
                Vm.IsCreate = isCreate;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
