/*
 * One seat in a seating layout. Clicking opens a participant picker filled from
 * ServicesManagers.ParticipantIds and LstParticipantIds. A confirmed choice stores the person's id
 * and name in the seat's view model. When a seat changes hands, the previous occupant's id is
 * removed from the shared LstParticipantIds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using _3DMeetingBar.Services;
using _3DMeetingBar.UI.UserControls.ViewModels.MeetingBar;
using _3DMeetingBar.UI.Windows.Views.MeetingBar;

namespace _3DMeetingBar.UI.UserControls.Views.MeetingBar
{
    /// <summary>
    /// 一个座位: 点击后选择坐在这里的参会人员
    /// </summary>
    public partial class SeatUc : UserControl
    {
        internal SeatUcVm Vm { get; private set; }

        public SeatUc()
        {
            InitializeComponent();
            Vm = new SeatUcVm();
            DataContext = Vm;
        }

        private void SeatBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // 人员选择窗口关闭后不能再显示, 每次新建
            var window = new SelectPersonnel_SeatWindow();
            // Both lists are shared through ServicesManagers, so every seat's picker sees the same
            // state.
            window.Init(ServicesManagers.ParticipantIds, ServicesManagers.LstParticipantIds);
            window.ConfirmEvent += ConfirmFunc;
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
        }

        private void ConfirmFunc(bool succeeded, string name, string id)
        {
            // A cancelled picker leaves the seat unchanged.
            if (!succeeded) return;
            // 换人时原来的人员可以再安排到别的座位
            if (!string.IsNullOrWhiteSpace(Vm.MemberID) && Vm.MemberID != id)
                ServicesManagers.LstParticipantIds.Remove(Vm.MemberID);
            // Choosing the person already seated here removes nothing and just sets the same
            // values again.
            Vm.MemberID = id;
            Vm.IsHave = true;
            Vm.Name = name;
        }
    }
}
