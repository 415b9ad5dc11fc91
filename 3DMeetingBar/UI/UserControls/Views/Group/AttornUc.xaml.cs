/*
 * Lets the user hand the company's meeting management rights to another member, reporting the
 * outcome through AttornEvent. Callers subscribe to AttornEvent, call Init to load the member list
 * and store the IsExits flag, then show the window. Clicking a row or its radio button marks that
 * member through Vm.Selected. Confirm asks for confirmation, calls Vm.CompanyTransfer, raises the
 * event and closes the window.
 */
using _3DMeetingBar.Services;
using _3DMeetingBar.UI.UserControls.Models.Group;
using _3DMeetingBar.UI.UserControls.ViewModels.Group;
using _3DMeetingBar.UI.UserControls.ViewModels.MeetingBar;
using _3DMeetingBar.UI.UserControls.Views.MeetingBar;
using _3DMeetingBar.UI.Windows.Views.MeetingBar;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.UserControls.Views.Group
{
    /// <summary>
    /// AttornUc.xaml 的交互逻辑
    /// </summary>
    public partial class AttornUc : Window
    {
        public AttornUc()
        {
            InitializeComponent();
            Vm = new AttornUcVm();

            DataContext = Vm;
        }

        #region 属性区域

        internal AttornUcVm Vm { get; set; }

        /// <summary>
        /// One shared window is created on first use of Instance, and again after it was closed.
        /// </summary>
        private static AttornUc m_Instance;

        /// <summary>
        /// Lazily creates the shared window, so Init and event subscriptions made through Instance
        /// all reach the same object.
        /// </summary>
        internal static AttornUc Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new AttornUc();
                    // WPF cannot show a Window again after Close, so clearing the field makes the
                    // next Instance access build a fresh window.
                    m_Instance.Closed += (s, e) => m_Instance = null;
                }
                return m_Instance;
            }
        }

        #endregion

        /// <summary>
        /// succeeded is true only when the transfer succeeded. isExits passes Vm.IsExits through on
        /// success and is false otherwise.
        /// </summary>
        internal delegate void AttornEventHandler(bool succeeded, bool isExits = false);

        internal event AttornEventHandler AttornEvent;

        private void ItemBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dock = sender as DockPanel;
            var item = dock.Tag as CompanyItem;
            Vm.Selected(item.id,true);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            string id = ((RadioButton)sender).Tag.ToString();
            Vm.Selected(id,true);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            string id = ((RadioButton)sender).Tag.ToString();
        }

        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            // If no member is selected, the result is reported as a failure and the window closes
            // without a confirmation prompt.
            if (Vm.CompanyListSource.Where(it => it.IsSelected).Count() > 0)
            {
                var id = Vm.CompanyListSource.First(it => it.IsSelected).id;
                var nickName = Vm.CompanyListSource.First(it => it.IsSelected).nickName;
                if (MessageBox.Show($"确定要将公司会议管理权转让{nickName}吗？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // A null return from CompanyTransfer means success; any other value is an
                    // error text, which is shown before failure is reported.
                    string msg = Vm.CompanyTransfer(id);
                    if (msg == null)
                    {
                        AttornFunc(true,Vm.IsExits);
                    }
                    else
                    {
                        MessageBox.Show(msg, "提示");
                        AttornFunc(false);
                    }
                }
            }
            else
            {
                AttornFunc(false);
            }
            // The window closes on every path, including when the confirmation is cancelled, in
            // which case no AttornEvent is raised.
            this.Close();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            AttornFunc(false);
            this.Close();
        }

        /// <summary>
        /// The list is reloaded on every Init, so a reused window shows current members; isexits is
        /// stored and passed back through AttornEvent only on a successful transfer.
        /// </summary>
        internal bool Init(bool isexits=false)
        {
            Vm.GetCompanyListSource();
            Vm.IsExits = isexits;
            return true;
        }

        private void AttornFunc(bool succeeded,bool isExits=false)
        {
            AttornEvent?.Invoke(succeeded, isExits);
        }
    }
}
