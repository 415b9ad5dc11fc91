/*
 * Lets the user pick one company member to take a seat, and reports the choice back to the caller.
 * Init hands member lists to the view model, which builds the list the window binds to. Row clicks
 * and radio checks mark a member selected through Vm.Selected, except for ids already in
 * ServicesManagers.LstParticipantIds, which only raise a notice. Confirm takes the first selected
 * member, asks the view model to transfer them, then raises ConfirmEvent with the outcome,
 * nickname and id before closing. Cancel closes without raising it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using _3DMeetingBar.Services;
using _3DMeetingBar.UI.UserControls.Models;
using _3DMeetingBar.UI.UserControls.Models.Group;
using _3DMeetingBar.UI.Windows.Models;
using _3DMeetingBar.UI.Windows.ViewModels.MeetingBar;
using _3DMeetingBar.Utilities;
using RestSharp.Extensions;
using Image = System.Windows.Controls.Image;

namespace _3DMeetingBar.UI.Windows.Views.MeetingBar
{
    /// <summary>
    /// SelectPersonnel_SeatWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectPersonnel_SeatWindow : Window
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static SelectPersonnel_SeatWindow m_Instance;

        /// <summary>
        /// 返回事件参数 userId + 名称
        /// </summary>
        /// <param name="succeeded">true 有数据</param>
        /// <param name="name">昵称</param>
        /// <param name="id">userId</param>
        internal delegate void ConfirmEventHandler(bool succeeded, string name, string id);

        /// <summary>
        /// 回调事件
        /// </summary>
        internal ConfirmEventHandler ConfirmEvent;

        /// <summary>
        /// Created in the constructor and set as DataContext, so the window's bindings read from
        /// it.
        /// </summary>
        internal SelectPersonnel_SeatWindowVm Vm { get; set; }

        /// <summary>
        /// 实例化
        /// </summary>
        internal static SelectPersonnel_SeatWindow Instance
        {
            get
            {
                // Lazily created and reused, with no locking.
                if (m_Instance == null)
                {
                    m_Instance = new SelectPersonnel_SeatWindow();
                }
                return m_Instance;
            }
        }

        public SelectPersonnel_SeatWindow()
        {
            InitializeComponent();

            Vm = new SelectPersonnel_SeatWindowVm();
            DataContext = Vm;
        }


        /// <summary>
        /// 单个item选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dockPanel = sender as DockPanel;

            // The row's Tag carries the CompanyItem it displays.
            var item = dockPanel.Tag as CompanyItem;
            // Ids in LstParticipantIds already hold a seat, so only other members can be selected.
            if (!ServicesManagers.LstParticipantIds.Contains(item.id))
            {
                Vm.Selected(item.id, true);
            }
            else
            {
                MessageBox.Show("该人员已安排座位！", "提示");
            }
        }

        /// <summary>
        /// 多选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The radio button's Tag holds the member id as a string.
            var id = ((RadioButton)sender).Tag.ToString();
            // The same refusal as a click on the row: a person already seated is not chosen again.
            if (ServicesManagers.LstParticipantIds.Contains(id))
            {
                ((RadioButton)sender).SetCurrentValue(RadioButton.IsCheckedProperty, false);
                MessageBox.Show("该人员已安排座位！", "提示");
                return;
            }

            // Reached only for members without a seat.
            Vm.Selected(id, true);
        }

        /// <summary>
        /// 取消多选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var id = ((RadioButton)sender).Tag.ToString();
        }

        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the window just closes and ConfirmEvent is not raised.
            if (Vm.CompanyListSource.Where(it => it.IsSelected).Count() > 0)
            {
                // If several items are selected, only the first in list order is used.
                var id = Vm.CompanyListSource.Where(it => it.IsSelected).First().id;
                var userName = Vm.CompanyListSource.Where(it => it.IsSelected).First().nickName;
                // A null result means success; otherwise the message is shown and the same name
                // and id are reported with succeeded set to false.
                var error = Vm.CompanyTransfer(id);
                if (error == null)
                {
                    ConfirmFunc(true, userName, id);
                }
                else
                {
                    _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox.Show(error, "提示");
                    ConfirmFunc(false, userName, id);
                }
            }


            // Closes after both outcomes and after an empty selection.
            this.Close();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Always returns true; both lists go to the view model, which fills CompanyListSource.
        /// </summary>
        internal bool Init(List<string> members, List<string> CurrentMemberSelects)
        {
            Vm.GetCompanyMemberList(members, CurrentMemberSelects);
            return true;
        }

        private void ConfirmFunc(bool succeeded, string name, string id)
        {
            // With no subscriber attached, the result is dropped.
            ConfirmEvent?.Invoke(succeeded, name, id);
        }
    }
}
