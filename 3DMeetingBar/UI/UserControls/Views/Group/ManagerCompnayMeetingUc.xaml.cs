/*
 * A Window for creating a company, opening member management and renaming meeting rooms in place.
 * Data comes from ManagerCompnayMeetingUcVm. After each child dialog closes, GetCompanyInfo runs
 * again so the company and room list reflect any changes. A room rename is committed when its name
 * box loses keyboard focus, and pressing Enter clears focus to trigger that commit.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using _3DMeetingBar.UI.UserControls.ViewModels.Group;
using _3DMeetingBar.UI.Windows.Views.Common;
using _3DMeetingBar.UI.Windows.Views.Group;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.UserControls.Views.Group
{
    /// <summary>
    /// ManagerCompnayMeetingUc.xaml 的交互逻辑: 公司(创建、成员管理)和会议室(重命名)
    /// </summary>
    public partial class ManagerCompnayMeetingUc : Window
    {
        private static ManagerCompnayMeetingUc m_Instance;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        internal static ManagerCompnayMeetingUc Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ManagerCompnayMeetingUc();
                }
                return m_Instance;
            }
        }

        internal ManagerCompnayMeetingUcVm Vm { get; set; }

        public ManagerCompnayMeetingUc()
        {
            InitializeComponent();
            Vm = new ManagerCompnayMeetingUcVm();
            DataContext = Vm;
        }

        /// <summary>
        /// IsRefurbish 时重新取公司和会议室; 有公司或有体验室以外的会议室时返回 true
        /// </summary>
        internal bool Init(bool IsRefurbish)
        {
            if (IsRefurbish)
                Vm.GetCompanyInfo();
            // CanManage is returned whether or not a refresh ran, so without a refresh it reflects
            // the last load.
            return Vm.CanManage;
        }

        private void CreateCompanyButton_OnClick(object sender, RoutedEventArgs e)
        {
            CreateCompanyWindow win = new CreateCompanyWindow();
            win.Owner = this;
            win.ShowDialog();
            Vm.GetCompanyInfo();
        }

        private void MemberManageButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Member management opens only when a company id is known.
            if (string.IsNullOrEmpty(Vm.CompanyId)) return;
            // The dialog is shown only if AccessManagement's Init succeeds for this company, and
            // its owner is MainWindow rather than this window.
            if (AccessManagement.Instance.Init(Vm.CompanyId))
            {
                AccessManagement.Instance.Owner = MainWindow.Instance;
                AccessManagement.Instance.ShowDialog();
                Vm.GetCompanyInfo();
            }
        }

        private void RoomNameTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = (TextBox)sender;
            string id = textBox.Tag as string;
            string name = textBox.Text.Trim();
            // The room is found by the id stored in the text box's Tag.
            var room = Vm.RoomListSource.FirstOrDefault(it => it.id == id);
            // An unknown room, an empty name or an unchanged name makes no server call. Example:
            // entering only spaces reverts the box to the stored room name.
            if (room == null || string.IsNullOrWhiteSpace(name) || name == room.name)
            {
                if (room != null) textBox.Text = room.name;
                return;
            }
            string error = Vm.RenameRoom(id, name);
            if (error != null)
            {
                // On failure the box shows the stored name again, so the text does not suggest a
                // rename that did not happen.
                textBox.Text = room.name;
                MessageBox.Show(error, "提示");
            }
        }

        private void RoomNameTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Clearing focus raises LostKeyboardFocus, which commits the rename.
            if (e.Key == Key.Enter)
                Keyboard.ClearFocus();
        }
    }
}
