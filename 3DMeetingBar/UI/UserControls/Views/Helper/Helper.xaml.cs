/*
 * Help page used as one lazily created instance. When the main menu switches to "Helper", it
 * scrolls the help text back to the top and adds itself to MainWindow's ContentDockPanel. Init
 * ignores its argument and always returns true.
 */
using System.Windows.Controls;

namespace _3DMeetingBar.UI.UserControls.Views.Helper
{
    /// <summary>
    /// Helper.xaml 的交互逻辑: 帮助
    /// </summary>
    public partial class Helper : UserControl
    {
        private static Helper m_Instance;
        internal static Helper Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new Helper();
                }
                return m_Instance;
            }
        }

        public Helper()
        {
            InitializeComponent();
            MainWindow.Instance.MainMenuChangedEvent -= MainMenuChaned;
            MainWindow.Instance.MainMenuChangedEvent += MainMenuChaned;
        }

        /// <summary>
        /// 回到帮助的开头
        /// </summary>
        internal bool Init(bool isRefurbish = false)
        {
            // Scrolling back on each visit keeps the page from reopening at the last scroll
            // position.
            rtbDetail.ScrollToHome();
            return true;
        }

        /// <summary>
        /// 主菜单切换事件
        /// </summary>
        private void MainMenuChaned(string type)
        {
            if (type == "Helper")
            {
                if (Init(true)) MainWindow.Instance.ContentDockPanel.Children.Add(Instance);
            }
        }
    }
}
