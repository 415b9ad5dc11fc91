/*
 * Selects meeting participants, reusing one lazily created window and view model. The three Init
 * methods reload the view model with a limit, an optional list of preselected ids and a flag
 * passed to Load. Checkbox clicks go through Vm.Select, and Confirm runs Vm.Confirm before raising
 * SelectedEvent and closing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using _3DMeetingBar.Styles.CustomControl;
using _3DMeetingBar.UI.Windows.Models.Common;
using _3DMeetingBar.UI.Windows.ViewModels.Common;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.Windows.Views.Common
{
    /// <summary>
    /// 选择参会人员(通讯录和群组), 关闭时只隐藏以便再次使用
    /// </summary>
    public partial class PersonnelSelectionWindow : WindowBase
    {
        private static PersonnelSelectionWindow m_Instance;
        internal static PersonnelSelectionWindow Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new PersonnelSelectionWindow();
                }
                return m_Instance;
            }
        }

        internal delegate void SelectedEventHandler();

        /// <summary>
        /// 确认选择后触发, 结果在 Vm.SelectedListSource
        /// </summary>
        internal SelectedEventHandler SelectedEvent;

        internal PersonnelSelectionWindowVm Vm { get; set; }

        public PersonnelSelectionWindow()
        {
            InitializeComponent();
            Vm = new PersonnelSelectionWindowVm();
            DataContext = Vm;
        }

        /// <summary>
        /// 重新选择
        /// </summary>
        internal bool Init(int max, bool isFree)
        {
            // No preselected ids are passed, so the selection starts over.
            Vm.Load(max, null, false, isFree);
            return true;
        }

        /// <summary>
        /// 发起会议时修改已选人员
        /// </summary>
        internal bool InitFormCreate(int max, List<string> ids, bool isFree)
        {
            Vm.Load(max, ids, false, isFree);
            return true;
        }

        /// <summary>
        /// 给会议添加人员: 已有人员选中且不可取消
        /// </summary>
        internal bool Init(int max, List<string> ids, bool isFree)
        {
            // Differs from InitFormCreate only by passing true as the third argument of Load.
            Vm.Load(max, ids, true, isFree);
            return true;
        }

        private void PersonCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            // The Tag must be a PersonSelectedItem or the cast throws; a non-null message is shown
            // to the user.
            var message = Vm.Select((PersonSelectedItem)checkBox.Tag, checkBox.IsChecked == true);
            if (message != null)
            {
                MessageBox.Show(message, "提示");
            }
        }

        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Confirm runs first so that handlers of SelectedEvent read the confirmed selection.
            Vm.Confirm();
            SelectedEvent?.Invoke();
            Close();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
