/*
 * Settings panel for downloads that uses its view model as the data context; Init asks the view
 * model to fetch the meeting link.
 */
namespace _3DMeetingBar.UI.UserControls.Views.Setting
{
    using System.Windows;
    using System.Windows.Controls;
    using _3DMeetingBar.Services;
    using _3DMeetingBar.Services.Functions;
    using ViewModels.Setting;
    using _3DMeetingBar.Services.Entities.PhoneBook;
    using _3DMeetingBar.Services.Entities.Common;
    using _3DMeetingBar.Utilities;
    using Styles.CustomControl.MessageBox;

    /// <summary>
    /// DownLoadUc.xaml 的交互逻辑
    /// </summary>
    public partial class DownLoadUc : UserControl
    {
        /// <summary>
        /// Created on the first read of Instance and reused on every later read.
        /// </summary>
        private static DownLoadUc m_Instance;

        internal DownLoadUcVm Vm { get; set; }

        public static DownLoadUc Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new DownLoadUc();
                return m_Instance;
            }         
        }

        public DownLoadUc()
        {
            InitializeComponent();
            Vm = new DownLoadUcVm();
            // Vm is created first, so the data context is the view model instance and not null.
            this.DataContext = Vm;
        }

        internal bool Init()
        {
            Vm.GetMeetingLink();
            // Returns true whatever the fetch does, so callers cannot detect a failure from this
            // value.
            return true;
        }
    }
}
