/*
 * Builds a seat chart for one scene from a grid of seat labels, adding one SeatUc per label and
 * placing it by row and column, and hands the resulting seat-to-member assignments to the caller.
 * One constructor takes only the layout; the other takes a SetSeatBean whose selects pre-fill
 * seats with member ids and display names. On confirm, each seat holding a member id is copied
 * into the static SetSeatWindowVm.SeatIDMemberID. That list is passed to ConfirmEvent subscribers
 * together with the scene id and the layout held by the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.Services.Entities.PhoneBook;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.Styles.CustomControl.MessageBox;
using _3DMeetingBar.UI.UserControls.Models.Group;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;
using _3DMeetingBar.UI.UserControls.Views.MeetingBar;
using _3DMeetingBar.UI.Windows.ViewModels.Common;
using _3DMeetingBar.UI.Windows.ViewModels.MeetingBar;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace _3DMeetingBar.UI.Windows.Views.MeetingBar
{
    /// <summary>
    ///     SetSeatWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetSeatWindow
    {
        #region Internal Delegate

        /// <summary>
        /// meetingID defaults to an empty string, and ConfirmFunc is only called without it here.
        /// </summary>
        internal delegate void ConfirmEventHandler(string sceneID,List<SelectSeatBean> seat_Member, List<List<string>> seats ,string meetingID="");

        /// <summary>
        /// Subscribers must attach before Confirm is clicked; with none attached, the window still
        /// closes.
        /// </summary>
        internal ConfirmEventHandler ConfirmEvent;

        #endregion
        #region Internal Property

        internal SetSeatWindowVm Vm { get; set; }

        #endregion
        #region Public Structure

        /// <summary>
        /// Builds an empty chart with a default view model.
        /// </summary>
        public SetSeatWindow()
        {
            InitializeComponent();
            Vm = new SetSeatWindowVm();
            DataContext = Vm;
        }
        /// <summary>
        /// 设置
        /// </summary>
        public SetSeatWindow(string Sceneid,SetSeatBean ssb)
        {
            InitializeComponent();

            Vm = new SetSeatWindowVm(Sceneid, ssb);
            DataContext = Vm;
            // A null seat list yields no seats; rows may differ in length because each inner loop
            // uses its own row's count.
            for (int i = 0; ssb.seat != null && i<ssb.seat.Count; i++)
            {
                for (int j = 0; j < ssb.seat[i].Count; j++)
                {
                    if (ssb.seat[i][j] != null)
                    {
                        // Null cells and "k" cells in any letter case add no control, but later
                        // cells keep their column offset, which leaves a gap.
                        if (ssb.seat[i][j].ToLower().Equals("k"))
                            continue;
                        else
                        {
                            SeatUc su = new SeatUc();
                            // Uses the row count times the current row's length. For example, 10
                            // rows of 25 give 250, which enlarges the window to 1300 by 700, while
                            // 10 rows of 19 give 190 and keep the XAML size.
                            if(ssb.seat.Count*ssb.seat[i].Count<200)
                            {

                            }
                            else
                            {
                                Width = 1300;
                                Height = 700;
                            }
                            // Column j sits j*50 from the left and row i sits i*44 from the top,
                            // so row 2, column 3 lands at (150, 88).
                            su.Margin = new Thickness(j*50, i*44, 0, 0);
                            su.Width = 36;
                            su.Height = 56;
                            su.Vm.SeatNum =  ssb.seat[i][j];
                            if (ssb.selects != null)
                            {
                                foreach (SelectSeatBean select in ssb.selects)
                                {
                                    // A select matches by exact seat label and needs a non-blank
                                    // member id; if several match one seat, each later one
                                    // overwrites the id.
                                    if (su.Vm.SeatNum == select.seatNum && !string.IsNullOrWhiteSpace(select.memberId))
                                    {
                                        su.Vm.MemberID = select.memberId;
                                        su.Vm.IsHave = true;
                                        // The local phone book is tried first for a nickname.
                                        // Failing that, one detail request for this single id
                                        // supplies realName, and a null response or empty body
                                        // leaves the name unset.
                                        PhoneBookItem phonebook =    PhoneBookHelper.Instance
                                            .GetPhoneBookItemInfo<PhoneBookItem>(select.memberId);
                                        if (phonebook != null) su.Vm.Name = phonebook.nickName;
                                        else
                                        {
                                            List<string> listid = new List<string>();
                                            listid.Add(select.memberId);
                                          List<PhoneBookDetailInfo> pdi=  PhoneBookFunc.Instance.GetPhoneBookDetailList(listid)?.Body;
                                            if (pdi != null && pdi.Count > 0)
                                                su.Vm.Name = pdi.First().realName;

                                        }
                                    }
                                }



                            }
                            // Left and top alignment make the margin act as an absolute offset
                            // inside DetailSeat.
                            su.HorizontalAlignment = HorizontalAlignment.Left;
                            su.VerticalAlignment = VerticalAlignment.Top;
                            DetailSeat.Children.Add(su);
                        }
                    }
                }
                
            }
            
        }
        /// <summary>
        /// 不设置
        /// </summary>
        /// <param name="seat"></param>
        public SetSeatWindow(string Sceneid, List<List<string>> seat)
        {
            InitializeComponent();

            Vm = new SetSeatWindowVm(Sceneid, seat);
            DataContext = Vm;
            // Follows the same layout rules as the other constructor but adds no assignments; seat
            // must not be null here.
            for (int i = 0; i < seat.Count; i++)
            {
                for (int j = 0; j < seat[i].Count; j++)
                {
                    if (seat[i][j] != null)
                    {
                        if (seat[i][j].ToLower().Equals("k"))
                            continue;
                        else
                        {
                            SeatUc su = new SeatUc();
                            if (seat.Count * seat[i].Count < 200)
                            {

                            }
                            else
                            {
                                Width = 1300;
                                Height = 700;
                            }
                            su.Margin = new Thickness(j * 50, i * 44, 0, 0);
                            su.Width = 36;
                            su.Height = 56;
                            su.Vm.SeatNum = seat[i][j];
                            su.HorizontalAlignment = HorizontalAlignment.Left;
                            su.VerticalAlignment = VerticalAlignment.Top;
                            DetailSeat.Children.Add(su);
                        }
                    }
                }

            }

        }

        #endregion
        #region Private Method

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes without raising ConfirmEvent.
            Close();
        }

        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The static list is replaced on each confirm, so it holds only the latest result and
            // is shared by all windows.
            SetSeatWindowVm.SeatIDMemberID = new List<SelectSeatBean>() ;
            for (int j = 0; j < DetailSeat.Children.Count; j++)
            {
                // Every child of DetailSeat must be a SeatUc for this cast to hold.
                SeatUc tempSeat = (SeatUc)DetailSeat.Children[j];

                
                // Only seats with a member id are kept, in the order they were added, which is row
                // by row.
                if (!string.IsNullOrWhiteSpace(tempSeat.Vm.MemberID))
                {
                    SelectSeatBean ssb = new SelectSeatBean();
                    ssb.memberId = tempSeat.Vm.MemberID;
                    ssb.seatNum = tempSeat.Vm.SeatNum;
                    SetSeatWindowVm.SeatIDMemberID.Add(ssb);
                }
            }
            ConfirmFunc(Vm.Sceneid,SetSeatWindowVm.SeatIDMemberID,Vm.Seat);
            Close();
        }
        #endregion
        #region The Output Function

        /// <summary>
        /// 确认函数
        /// </summary>
        private void ConfirmFunc(string sceneID, List<SelectSeatBean> seat_Member, List<List<string>> seats,string meetingID="")
        {
            // The null-conditional invoke means nothing is raised when there are no subscribers.
            ConfirmEvent?.Invoke(sceneID, seat_Member,seats, meetingID);
        }
        #endregion
    }
}
