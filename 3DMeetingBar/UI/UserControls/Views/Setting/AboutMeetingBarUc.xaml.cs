/*
 * Settings "About" panel that shows the running assembly's version and opens two pages through
 * explorer.exe: a fixed web address, and an HTML file stored under the application's Media folder.
 */
namespace _3DMeetingBar.UI.UserControls.Views.Setting
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Styles.CustomControl.MessageBox;
    using System.Diagnostics;
    using System.Reflection;

    /// <summary>
    /// AboutMeetingBarUc.xaml 的交互逻辑
    /// </summary>
    public partial class AboutMeetingBarUc : UserControl
    {
        /// <summary>
        /// Shared instance that is created on the first read of Instance and then reused; the
        /// public constructor can still make separate instances.
        /// </summary>
        private static AboutMeetingBarUc m_Instance;

        public static AboutMeetingBarUc Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new AboutMeetingBarUc();
                return m_Instance;
            }
        }

        public AboutMeetingBarUc()
        {
            InitializeComponent();           
            lblVersion.Text = "会吧 V" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// 打开官方网站
        /// </summary>
        private void OpenOfficialWebsiteButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("explorer.exe", "http://www.meetingbar.example/");
        }

        private void UserServiceProtocolButton_Click(object sender, RoutedEventArgs e)
        {
            // The path is the application base directory joined to a relative path with a
            // backslash separator.
            Process.Start("explorer.exe", AppDomain.CurrentDomain.BaseDirectory + "Media\\meetBarProtocol.html");
        }
    }
}
