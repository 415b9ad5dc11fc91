/*
 * Shows a group's members and runs the actions the member tiles offer: opening a friend card,
 * switching to the embedded `addPhoneBookUc` panel to add people, toggling delete mode, and
 * deleting members. It also starts a meeting with the members and uploads a new group picture.
 * `Init` resets the view to the member grid each time the control is shown. Picking people in the
 * add panel comes back through `AddMemberFunc`, which hides the panel again. Going back and
 * changes to the picture are reported to the host through `BackEvent` and `ChangeInfoEvent`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using _3DMeetingBar.Services;
using static _3DMeetingBar.Services.ServicesManagers;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;
using _3DMeetingBar.UI.UserControls.Models.Group;
using _3DMeetingBar.UI.UserControls.ViewModels.Group;
using _3DMeetingBar.UI.Windows.Views.MeetingBar;
using _3DMeetingBar.UI.Windows.Views.PhoneBook;
using Microsoft.Win32;

namespace _3DMeetingBar.UI.UserControls.Views.Group
{
    /// <summary>
    /// CustemizationMembersUc.xaml 的交互逻辑
    /// </summary>
    public partial class CustemizationMembersUc : UserControl
    {
        /// <summary>
        /// The type is "1" when the group picture changed, and the value then carries the new logo.
        /// </summary>
        internal delegate void ChangeInfoEventHandler(string type, string value);

        internal event ChangeInfoEventHandler ChangeInfoEvent;

        internal delegate void BackEventHandler(string groupId, string count,bool IsCompany);

        internal BackEventHandler BackEvent;

        internal CustemizationMembersUcVm Vm { get; set; }


        private static CustemizationMembersUc m_Instance;

        /// <summary>
        /// Created on first access and then reused for every later access.
        /// </summary>
        internal static CustemizationMembersUc Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new CustemizationMembersUc();
                }
                return m_Instance;
            }
        }


        public CustemizationMembersUc()
        {
            InitializeComponent();
            Vm = new CustemizationMembersUcVm();
            DataContext = Vm;
        }


        private void DeleteItemButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Buttons without a `Tag` are ignored. A non-null string from `DeleteMember` is an
            // error and is shown to the user.
            if (((Button)sender).Tag != null)
            {
                string id = ((Button)sender).Tag.ToString();
                string error = Vm.DeleteMember(Vm.GroupId,id);
                if (error != null)
                {
                    MessageBox.Show(error, "提示");
                }

            }
        }

        private void CreateMeetingButton_OnClick(object sender, RoutedEventArgs e)
        {
            List<string> resultName = new List<string>( Vm.GroupMemberListSource.Select(it =>it.nickName));
            List<string> resultId = new List<string>(Vm.GroupMemberListSource.Select(it =>it.MemberId));
            // Removes the current user's entry (found by id) from both lists, then drops the first
            // two entries of each list; the two lists must stay in step so names still line up
            // with ids.
            resultName.RemoveAt(resultId.IndexOf(UserDetail.id));
            resultName.RemoveAt(0);
            resultName.RemoveAt(0);
            resultId.Remove(UserDetail.id);
            resultId.RemoveAt(0);
            resultId.RemoveAt(0);
            if (CreateMeetingWindow.Instance.Init(resultName,resultId,false))
            {
                // Removing the handler before adding it keeps a single subscription on the shared
                // window, even after repeated clicks.
                CreateMeetingWindow.Instance.CreateSuccessEvent -=
                   MeetingBar.MeetingBarUc.Instance.CreateSuccessFunc;
                CreateMeetingWindow.Instance.CreateSuccessEvent +=
                    MeetingBar.MeetingBarUc.Instance.CreateSuccessFunc;
                CreateMeetingWindow.Instance.ShowDialog();
                CreateMeetingWindow.Instance.Activate();

            }
           
        }

        

        private void MemberItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GroupMemberItem item = (sender as Grid).Tag as GroupMemberItem;

            // Power "0" opens the friend card for any member. "1" and "11" open it only for
            // someone other than the current user. "2" opens the add panel, and "3" toggles delete
            // mode.
            switch (item.Power)
            {
                case "0":
                    if (FriendCardsWindow.Instance.Init(item.MemberId, 1))
                    {
                        FriendCardsWindow.Instance.ShowDialog();
                    }
                    break;
                case "1":
                    if (item.MemberId != UserDetail.id)
                    {
                        if (FriendCardsWindow.Instance.Init(item.MemberId, 1))
                        {
                            FriendCardsWindow.Instance.ShowDialog();
                        }
                    }
                    break;
                case "2":
                    // The ids of all current members are passed so the add panel disables them.
                    // The `false` given here is replaced by the `IsCompany` assignment below.
                    if (addPhoneBookUc.Init(
                new List<string>(
                Vm.GroupMemberListSource.Select(it => it.MemberId)), false
                ))
                    {
                        MemberGrid.Visibility = Visibility.Collapsed;
                        // Removing the handler before adding it leaves exactly one subscription,
                        // so a single confirm is handled once.
                        addPhoneBookUc.AddMemberEvent -= AddMemberFunc;
                        addPhoneBookUc.AddMemberEvent += AddMemberFunc;
                        addPhoneBookUc.Visibility = Visibility.Visible;
                        // This value decides whether confirm in the panel raises "3" and adds
                        // people, or runs the 50-person check and raises "1".
                        addPhoneBookUc.IsCompany = GroupUc.Instance.Vm.HaveCompany;
                    }
                    break;
                case "3":
                    // Each Power "0" item gets the opposite of the current `IsDelete`, and then
                    // `IsDelete` flips as well. For example, when `IsDelete` is false, the items
                    // get `State` true and `IsDelete` becomes true, so the two end up matching.
                    foreach (var it in Vm.GroupMemberListSource)
                    {
                        if (it.Power == "0")
                        {
                            it.State = !Vm.IsDelete;
                        }
                       
                    }
                    Vm.IsDelete = !Vm.IsDelete;
                    break;
                case "11":
                    if (item.MemberId != UserDetail.id)
                    {
                        if (FriendCardsWindow.Instance.Init(item.MemberId, 1))
                        {
                            FriendCardsWindow.Instance.ShowDialog();
                        }
                    }
                    break;
            }
        }

        private void BackButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The company flag is always reported as false from this button.
            BackFunc(Vm.GroupId,Vm.Count.ToString(), false);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        internal bool Init()
        {
            Visibility = Visibility.Visible;
            // Unsubscribing here stops a panel left open earlier from reaching this handler. The
            // panel is hidden so the member grid shows first.
            addPhoneBookUc.AddMemberEvent -= AddMemberFunc;
            addPhoneBookUc.Visibility = Visibility.Collapsed;
            MemberGrid.Visibility = Visibility.Visible;
            Vm.GetCompanyInfo();
            Vm.IsAdmin = GroupUc.Instance.Vm.IsSuperMem;
            Vm.IsDelete = false;
            // A blank shared logo leaves whatever logo the view model already holds.
            if (!String.IsNullOrWhiteSpace(ServicesManagers.Logo))
            {
                Vm.Logo = ServicesManagers.Logo;
            }
            return true;
        }
          

        private void AddMemberFunc(string type)
        {
            // The panel is hidden and unsubscribed whatever type comes back, so every path returns
            // to the member grid.
            addPhoneBookUc.Visibility = Visibility.Collapsed;
            addPhoneBookUc.AddMemberEvent -= AddMemberFunc;
            MemberGrid.Visibility = Visibility.Visible;
            switch (type)
            {
                case "1":

                    break;
                case "2":

                    break;
                case "3":
                    // Only items that are both selected and enabled are added, which leaves out
                    // people who are already members. `AddMember` is not called when nothing
                    // qualifies.
                    var addList = new List<AddPhoneBookItem>(addPhoneBookUc.Vm.AddPhoneBookListSource.Where(it => it.IsSelected && it.isEnable));
                    var result = new List<string>(addList.Select(it => it.id));
                    if (result.Count() > 0)
                    {
                        string error = Vm.AddMember(Vm.GroupId, result);
                        if (error != null)
                        {
                            MessageBox.Show(error, "提示");
                        }
                    }
                    break;
            }
        }

        private void BackFunc(string groupId,string count,bool IsCompany)
        {
            BackEvent?.Invoke(groupId,count,IsCompany);
        }

        internal void CallBackEventFunc()
        {
            // This only makes the member grid visible again. It does not change the visibility of
            // the add panel.
            MemberGrid.Visibility = Visibility.Visible;
        }

        private void UpButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                
                // Limits the picker to jpg, jpeg and png files, with a single selection.
                openFileDialog.Filter = "图片|*.jpg;*.jpeg;*.png";
                openFileDialog.Multiselect = false;
                if (openFileDialog.ShowDialog() == true)
                {
                    string error=Vm.UpdateHeadImg(openFileDialog.FileName);
                    if (error != null)
                    {
                        MessageBox.Show(error, "提示");
                    }
                    else
                    {
                        // After a successful upload, the host is told about type "1" with the
                        // current shared logo.
                        ChangeInfoFunc("1",ServicesManagers.Logo);
                    }
                }
               
            }
            catch (Exception exception)
            {
                // Any exception from the dialog or the upload is shown in full instead of being
                // passed on.
                MessageBox.Show(exception.ToString(), "提示");
            }

         

        }

        private void ChangeInfoFunc(string type,string value)
        {
            ChangeInfoEvent?.Invoke(type,value);
        }

    }
}
