/*
 * Lets the user pick group members from the phone book, up to a limit. Instance creates one window
 * lazily and then returns it every time, so its Vm is reused across openings and Init must reload
 * it. Checkbox clicks go through Vm.Select. Confirm only raises SelectedEvent, and closing is left
 * to the subscriber or the Cancel button.
 */
using System.Windows;
using System.Windows.Controls;
using _3DMeetingBar.UI.Windows.Models.Common;
using _3DMeetingBar.UI.Windows.ViewModels.Common;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.Windows.Views.Common
{
    /// <summary>
    /// CreateGroupWindow.xaml 的交互逻辑: 从通讯录选择群组成员
    /// </summary>
    public partial class CreateGroupWindow
    {
        private static CreateGroupWindow m_Instance;
        internal static CreateGroupWindow Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new CreateGroupWindow();
                }
                return m_Instance;
            }
        }

        internal CreateGroupWindowVm Vm { get; set; }

        internal delegate void SelectedEventHandler();
        /// <summary>
        /// 点击确定时触发, 订阅者读取 Vm.SelectedListSource
        /// </summary>
        internal event SelectedEventHandler SelectedEvent;

        public CreateGroupWindow()
        {
            InitializeComponent();
            Vm = new CreateGroupWindowVm();
            DataContext = Vm;
        }

        /// <summary>
        /// 载入通讯录, 最多可选 max 人
        /// </summary>
        internal bool Init(int max)
        {
            Vm.GetListSource(max);
            return true;
        }

        private void PersonCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            // A checkbox whose tag is not a PersonSelectedItem is ignored.
            var item = checkBox.Tag as PersonSelectedItem;
            if (item == null) return;
            // Select returns false when the limit is reached; the box is unchecked again so the
            // view matches the model.
            if (!Vm.Select(item, checkBox.IsChecked == true))
            {
                checkBox.IsChecked = false;
                MessageBox.Show("最多选择" + Vm.MaxNumber + "人。", "提示");
            }
        }

        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Raised without closing the window; with no subscriber nothing happens.
            SelectedEvent?.Invoke();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
