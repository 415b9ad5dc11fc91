/*
 * Shows the members of one group and routes member-row clicks by each row's Power value: open a
 * friend card, open the add-member panel, or toggle delete mode. The member grid and
 * addPhoneBookUc are swapped by visibility, and AddMemberFunc brings the grid back when the panel
 * reports a result. Init must run before use, since it sets Vm.GroupId, which delete, add and back
 * all use. Create-meeting builds matching name and id lists and opens the shared meeting window.
 * BackEvent hands the group id and current member count to whoever listens.
 */
using _3DMeetingBar.Services;
using _3DMeetingBar.UI.UserControls.Models.Group;
using _3DMeetingBar.UI.UserControls.ViewModels.Group;
using _3DMeetingBar.UI.UserControls.Views.MeetingBar;
using _3DMeetingBar.UI.UserControls.Views.PhoneBook;
using _3DMeetingBar.UI.Windows.Views.MeetingBar;
using _3DMeetingBar.UI.Windows.Views.PhoneBook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.UserControls.Views.Group
{
    /// <summary>
    ///     GroupMembersUc.xaml 的交互逻辑
    /// </summary>
    public partial class GroupMembersUc : UserControl
    {
        #region 变量定义区域

        private static GroupMembersUc m_Instance;

        #endregion


        #region 委托区域

        #endregion


        #region 事件区域

        internal event BackEventHandler BackEvent;

        #endregion

        public GroupMembersUc()
        {
            InitializeComponent();
            Vm = new GroupMembersUcVm();

            DataContext = Vm;
        }

        #region 属性区域

        internal GroupMembersUcVm Vm { get; set; }

        /// <summary>
        /// Created on first access and then reused, so Init must reset any panel state left from
        /// the previous group.
        /// </summary>
        internal static GroupMembersUc Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new GroupMembersUc();
                }
                return m_Instance;
            }
        }

        #endregion

        #region 事件触发区域

        internal delegate void BackEventHandler(string groupId, string count, bool IsCompany);

        /// <summary>
        /// 点击删除按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteItemButton_OnClick(object sender, RoutedEventArgs e)
        {
            var id = ((Button)sender).Tag.ToString();
            // DeleteMember returns null on success, otherwise an error text that is shown to the
            // user.
            var error = Vm.DeleteMember(Vm.GroupId, new List<string>()
            {
                id
            });
            if (error != null)
            {
                MessageBox.Show(error, "提示");
            }
        }

        private void CreateMeetingButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Both lists are projected from the same source in the same order, so nicks[i] and
            // ids[i] describe the same member.
            var nicks = new List<string>(from it in Vm.GroupMemberListSource
                                         select it.nickName);
            var ids = new List<string>(from it in Vm.GroupMemberListSource
                                       select it.MemberId);
            // The current user's entry is removed at the same place from both lists, found by id.
            nicks.RemoveAt(ids.IndexOf(ServicesManagers.UserDetail.id));
            // After the user's entry is gone, the two leading entries are dropped here and again
            // from ids, so both lists stay aligned item by item.
            nicks.RemoveAt(0);
            nicks.RemoveAt(0);
            // This comes after IndexOf was used for nicks; removing from ids first would shift the
            // index and remove the wrong name.
            ids.Remove(ServicesManagers.UserDetail.id);
            ids.RemoveAt(0);
            ids.RemoveAt(0);
            // With a company group there is no participant limit; otherwise the free limit below
            // applies.
            if (ServicesManagers.IsHaveComGroup)
            {
                if (CreateMeetingWindow.Instance.Init(nicks, ids, false))
                {
                    // Removing before adding keeps the shared window from holding the handler
                    // twice after repeated openings.
                    CreateMeetingWindow.Instance.CreateSuccessEvent -= MeetingBarUc.Instance.CreateSuccessFunc;
                    CreateMeetingWindow.Instance.CreateSuccessEvent += MeetingBarUc.Instance.CreateSuccessFunc;
                    CreateMeetingWindow.Instance.ShowDialog();
                    CreateMeetingWindow.Instance.Activate();
                }
            }
            else
            {
                // Count excludes the current user, so fewer than 5 others allows up to 5 people in
                // total; for example, 4 others pass, 5 show the limit message.
                if (nicks!=null&&nicks.Count < 5)
                {
                if (CreateMeetingWindow.Instance.Init(nicks, ids, false))
                {
                    CreateMeetingWindow.Instance.CreateSuccessEvent -= MeetingBarUc.Instance.CreateSuccessFunc;
                    CreateMeetingWindow.Instance.CreateSuccessEvent += MeetingBarUc.Instance.CreateSuccessFunc;
                    CreateMeetingWindow.Instance.ShowDialog();
                    CreateMeetingWindow.Instance.Activate();
                }
                }
                else
                {
                    MessageBox.Show("您好,当前会议室仅支持5人免费使用。如需更多人使用,请联系销售人员。销售热线4000000000", "提示");
                }
            }
        }

        private void MemberItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = (sender as Grid).Tag as GroupMemberItem;
            // Power "1" and "11" open a card only for other members, while "0" always does.
            switch (item.Power)
            {
                case "0":
                    {
                        if (FriendCardsWindow.Instance.Init(item.MemberId, 1))
                            FriendCardsWindow.Instance.ShowDialog();
                    }
                    break;

                case "1":
                    {
                        if (item.MemberId != ServicesManagers.UserDetail.id)
                        {
                            if (FriendCardsWindow.Instance.Init(item.MemberId, 1))
                                FriendCardsWindow.Instance.ShowDialog();
                        }
                    }
                    break;

                case "2":
                    {
                        // The current member ids are passed to the add panel, so it receives the
                        // full existing membership.
                        if (addPhoneBookUc.Init(new List<string>(from it in Vm.GroupMemberListSource select it.MemberId), false))
                        {
                            MemberGrid.Visibility = Visibility.Hidden;
                            addPhoneBookUc.AddMemberEvent -= AddMemberFunc;
                            addPhoneBookUc.AddMemberEvent += AddMemberFunc;
                            addPhoneBookUc.Visibility = Visibility.Visible;
                        }
                    }
                    break;

                case "3":
                    {
                        // Only Power "0" rows change; for example, with IsDelete false each gets
                        // State true, and IsDelete then becomes true.
                        foreach (var i in Vm.GroupMemberListSource)
                        {
                            if (i.Power == "0") i.State = !Vm.IsDelete;
                        }
                        Vm.IsDelete = !Vm.IsDelete;
                    }
                    break;

                case "11":
                    {
                        if (item.MemberId != ServicesManagers.UserDetail.id)
                        {
                            if (FriendCardsWindow.Instance.Init(item.MemberId, 1))
                                FriendCardsWindow.Instance.ShowDialog();
                        }
                    }
                    break;
            }
        }

        private void BackButton_OnClick(object sender, RoutedEventArgs e)
        {
            // IsCompany is always false here, and the count is sent as text.
            BackFunc(Vm.GroupId, Vm.Count.ToString(), false);
        }

        /// <summary>
        /// The add panel's handler is removed first, so a panel left open from an earlier group
        /// cannot add members to the new one.
        /// </summary>
        internal bool Init(string groupId, string groupName, bool IsCompany = false)
        {
            Visibility = Visibility.Visible;
            addPhoneBookUc.AddMemberEvent -= AddMemberFunc;
            addPhoneBookUc.Visibility = Visibility.Hidden;
            MemberGrid.Visibility = Visibility.Visible;
            Vm.GroupId = groupId;
            Vm.GroupName = groupName;
            Vm.GetGroupMemberList(groupId);
            Vm.IsDelete = false;
            return true;
        }

        #endregion

        #region 事件方法区域

        /// <summary>
        /// The panel is hidden and unsubscribed for every type; only "1" adds members.
        /// </summary>
        private void AddMemberFunc(string type)
        {
            addPhoneBookUc.Visibility = Visibility.Hidden;
            addPhoneBookUc.AddMemberEvent -= AddMemberFunc;
            MemberGrid.Visibility = Visibility.Visible;
            switch (type)
            {
                case "1":
                    // Only entries that are both selected and enabled are added.
                    var list = new List<AddPhoneBookItem>(from it in addPhoneBookUc.Vm.AddPhoneBookListSource
                                                          where it.IsSelected && it.isEnable
                                                          select it);
                    var ids = new List<string>(from it in list
                                                 select it.id);
                    if (ids.Count() > 0)
                    {
                        // For example, 48 members plus 3 selected makes 51, so the message is
                        // shown and nothing is added.
                        if (ids.Count() + Vm.Count > 50)
                        {
                            MessageBox.Show("个人群组成员数量最大为50人。", "提示");
                            return;
                        }
                        var error = Vm.AddMember(Vm.GroupId, ids);
                        if (error != null)
                        {
                            MessageBox.Show(error, "提示");
                        }
                    }
                    break;

                case "2":
                    break;

                case "3":
                    break;
            }
        }

        #endregion

        #region 逻辑方法区域

        #endregion

        private void BackFunc(string groupId, string count, bool IsCompany)
        {
            BackEvent?.Invoke(groupId, count, IsCompany);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each size change builds a new animation; BeginAnimation replaces the running one, so
            // the new range and duration take effect.
            var doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = 0;
            int width = Convert.ToInt32(ActualWidth);
            TimeSpan span = TimeSpan.FromMilliseconds(8000);
            if (ActualWidth <= 520)
            {
                span = TimeSpan.FromMilliseconds(8000);
            }
            else
            {
                span = TimeSpan.FromMilliseconds(32000);
            }
            // The range ends 320 below the width; for example, a width of 600 animates from 0 to
            // 280 over 32 seconds, repeating forever.
            doubleAnimation.To = width - 320;
            doubleAnimation.Duration = new Duration(span);
            doubleAnimation.RepeatBehavior = RepeatBehavior.Forever;
            tt.BeginAnimation(TranslateTransform.XProperty, doubleAnimation);
        }

        /// <summary>
        /// Brings the member grid back into view without reloading any data.
        /// </summary>
        internal void CallBackEventFunc()
        {
            MemberGrid.Visibility = Visibility.Visible;
        }
    }
}
