/*
 * Lets the user choose whether closing the main window hides it or exits the program, and whether
 * to remember that choice. Init must run before the window is shown: it makes the main window the
 * owner and loads the remembered flag and the current choice from the settings. The confirm
 * handler then saves the choice through the view model and hides or closes the main window.
 */
using System.Windows;
using _3DMeetingBar.Services;
using _3DMeetingBar.UI.Windows.ViewModels.Nornal;

namespace _3DMeetingBar.UI.Windows.Views.Nornal
{
    /// <summary>
    /// CloseTypeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CloseTypeWindow
    {
        private static CloseTypeWindow m_Instance;

        /// <summary>
        /// Created on first access and returned unchanged afterwards, so every caller shares one
        /// window and one view model.
        /// </summary>
        internal static CloseTypeWindow Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new CloseTypeWindow();
                }
                return m_Instance;
            }
        }

        #region 变量及属性

        internal CloseTypeWindowVm Vm { get; set; } 

        #endregion

        #region 构造方法

        public CloseTypeWindow()
        {
            InitializeComponent();
            Vm = new CloseTypeWindowVm();
            DataContext = Vm;
        } 
        #endregion

        #region 事件

        /// <summary>
        /// Nothing happens when neither option is checked. Hiding keeps the main window alive, so
        /// this window closes itself. In the close branch only the main window is closed, and this
        /// window closes with it because Init made the main window its owner.
        /// </summary>
        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (MinRadioButton.IsChecked == true)
            {
                Vm.SetCloseType(Vm.RememberType, false);
                MainWindow.Instance.Hide();
                Close();
            }
            else if (CloseRadioButton.IsChecked == true)
            {
                Vm.SetCloseType(Vm.RememberType, true);
                MainWindow.Instance.Close();
            }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
        #region 方法

        internal bool Init()
        {
            Owner = MainWindow.Instance;
            Vm.RememberType = ServicesManagers.settingInfo.RememberCloseType;
            // A true CloseOrHide setting preselects the close option, and false preselects hide.
            if (ServicesManagers.settingInfo.CloseOrHide)
            {
                CloseRadioButton.IsChecked = true;
            }
            else
            {
                MinRadioButton.IsChecked = true;
            }
            
            return true;
        } 
        #endregion
    }
}
