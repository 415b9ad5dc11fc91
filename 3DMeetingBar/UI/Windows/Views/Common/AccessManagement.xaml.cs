/*
 * Shows the member list of one company group and handles leaving the company, adding members and
 * removing them. All data calls go through AccessManagementVm, which is also the binding
 * DataContext. Init(id) loads the list and should run before the window is shown, because later
 * handlers read Vm.CurrentItem, Vm.GroupId and Vm.GroupMemberListSource, which that load fills.
 * Leaving as creator goes through an AttornUc dialog whose AttornEvent lands in AttornFunc. Adding
 * members swaps MemberGrid for the embedded addPhoneBookUc until its AddMemberEvent reaches
 * AddMemberFunc, and clicks on member tiles are routed by each item's Power code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Group;
using _3DMeetingBar.Services.Functions;
using static _3DMeetingBar.Services.ServicesManagers;
using _3DMeetingBar.Styles.CustomControl.MessageBox;
using _3DMeetingBar.UI.UserControls.Models.Group;
using _3DMeetingBar.UI.UserControls.Views.Group;
using _3DMeetingBar.UI.Windows.ViewModels.Common;
using _3DMeetingBar.UI.Windows.Views.PhoneBook;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.Windows.Views.Common
{
    /// <summary>
    /// AccessManagement.xaml 的交互逻辑
    /// </summary>
    public partial class AccessManagement
    {

        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static AccessManagement m_Instance;

        internal AccessManagementVm Vm { get; set; }

        /// <summary>
        /// Lazily creates one shared window on first access, with no locking, so it is meant for
        /// the UI thread; the public constructor can still make separate instances.
        /// </summary>
        internal static AccessManagement Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new AccessManagement();
                }
                return m_Instance;
            }
        }

        public AccessManagement()
        {
            InitializeComponent();
            // The view model is created after InitializeComponent and then made the DataContext,
            // so the XAML bindings resolve against it.
            Vm = new AccessManagementVm();
            DataContext = Vm;
        }

        internal bool Init(string id)
        {
            // Loads the members of group id into the view model; the result is always true, so
            // callers cannot detect a failed load here.
            Vm.GetGroupMemberList(id);
            return true;
        }
        /// <summary>
        /// This exit path opens the transfer dialog directly with Init(false) and asks for no
        /// confirmation; a user who is not the creator just gets the window closed.
        /// </summary>
        private void DeleteExitsButton_OnClick(object sender, MouseButtonEventArgs e)
        {

            if (Vm.CurrentItem != null)
           {
               if (Vm.CurrentItem.IsCreate)
               {
                   AttornUc attornUc = new AttornUc();
                   if (attornUc.Init(false))
                   {
                       // Removing before adding keeps AttornFunc subscribed at most once.
                       attornUc.AttornEvent -= AttornFunc;
                       attornUc.AttornEvent += AttornFunc;
                       attornUc.Title = string.Format("转让管理权限({0})", Vm.CurrentItem.name);
                       attornUc.Owner = MainWindow.Instance;
                       attornUc.ShowDialog();
                   }

               }

               // Runs after ShowDialog returns, so the window closes whether or not the transfer
               // happened.
               Close();
           }

        }
        /// <summary>
        /// Confirmed exit path: a creator must first transfer rights through AttornUc opened with
        /// Init(true); anyone else quits the company after answering yes.
        /// </summary>
        private void DeleteExitsButton_OnClick(object sender,RoutedEventArgs e)
        {
            
            if (Vm.CurrentItem != null)
            {
                if (Vm.CurrentItem.IsCreate)
                {
                    MessageBoxResult result = MessageBox.Show("您当前是公司管理员，请先转让公司管理员权限。", "提示", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        AttornUc attornUc = new AttornUc();
                        if (attornUc.Init(true))
                        {
                            attornUc.AttornEvent -= AttornFunc;
                            attornUc.AttornEvent += AttornFunc;
                            attornUc.Title = string.Format("转让管理权限({0})", Vm.CurrentItem.name);
                            attornUc.Owner = MainWindow.Instance;
                            attornUc.ShowDialog();
                        }
                    }

                }
                else
                {
                    MessageBoxResult result = MessageBox.Show("删除后，您将不能使用公司会议室", "提示", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        // QuitCompany returns null on success; any other value is an error text,
                        // after which the list is reloaded so it matches the server before the
                        // error is shown.
                        string error = Vm.QuitCompany();
                        if (error != null)
                        {
                            Init(Vm.CurrentItem.id);
                            MessageBox.Show(error, "提示");
                        }
                    }
                }
                // Reached on every branch, including a "no" answer, as long as CurrentItem is set.
                Close();
           }
        }
        /// <summary>
        /// Unhooks from AttornUc.Instance; succeeded true means the transfer worked, so the user is no
        /// longer creator, and isExits also quits the company.
        /// </summary>
        private void AttornFunc(bool succeeded, bool isExits=false)
        {
            AttornUc.Instance.AttornEvent -= AttornFunc;
            if (succeeded)
            {
                Vm.CurrentItem.IsCreate = false;
                if (isExits)
                {
                    // As for a plain member's exit: on failure the list is reloaded and the error
                    // is shown.
                    string error = Vm.QuitCompany();
                    if (error != null)
                    {
                        Init(Vm.CurrentItem.id);
                        MessageBox.Show(error, "提示");
                    }
                }
            }
        }

        private void MemberItem_MouseLeftButtonDown(object sender,MouseButtonEventArgs e)
        {
            // Expects sender to be a Grid whose Tag is a GroupMemberItem.
            GroupMemberItem item = (sender as Grid).Tag as GroupMemberItem;
            switch (item.Power)
            {
                // Power "0" opens the member's card for any member.
                case "0":
                    if (FriendCardsWindow.Instance.Init(item.MemberId, 1))
                    {
                        FriendCardsWindow.Instance.ShowDialog();
                    }
                    break;
                case "1":
                    // Power "1" and "11" open the card only when the tile is not the signed-in
                    // user (UserDetail.id).
                    if(item.MemberId != UserDetail.id)
                    {
                        if (FriendCardsWindow.Instance.Init(item.MemberId, 1))
                        {
                            FriendCardsWindow.Instance.ShowDialog();
                        }
                    }
                    break;
                case "2":
                    // Passes the ids of all current members to the add control, then hides the
                    // member grid and shows that control until AddMemberFunc restores the view.
                    if (addPhoneBookUc.Init(new List<string>(Vm.GroupMemberListSource.Select(it => it.MemberId)), true))
                    {
                        MemberGrid.Visibility = Visibility.Collapsed;
                        addPhoneBookUc.AddMemberEvent -= AddMemberFunc;
                        addPhoneBookUc.AddMemberEvent += AddMemberFunc;
                        addPhoneBookUc.Visibility = Visibility.Visible;
                    }
                    break;
                case "3":
                    // Toggles delete mode: each Power "0" member gets State equal to the mode
                    // about to be set. For example, when IsDelete is false, each of them gets
                    // State true and IsDelete then becomes true.
                    foreach (GroupMemberItem child in Vm.GroupMemberListSource)
                    {
                        if (child.Power == "0")
                        {
                            child.State= !Vm.IsDelete;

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
                default:
                    break;
            }

        }

        /// <summary>
        /// Runs when the add control finishes: for every type the view is restored and the handler
        /// unhooked, but only type "3" changes data.
        /// </summary>
        private void AddMemberFunc(string type)
        {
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
                    // Only entries that are both selected and enabled are added; if none qualify,
                    // no call is made.
                    List<AddPhoneBookItem> items = new List<AddPhoneBookItem>(addPhoneBookUc.Vm.AddPhoneBookListSource.Where(it => it.IsSelected&&it.isEnable));
                    List<string> ids = new List<string>(items.Select(it => it.id));

                    if (ids.Count() > 0)
                    {
                        string error = Vm.AddCompanyMember(Vm.GroupId, ids);
                         // Either null or empty counts as success here.
                         if (!string.IsNullOrEmpty(error))
                        {
                           MessageBox.Show(error,"提示");
                        }
                    }

                    break;
                default:
                    break;
            }
        }

        private void DeleteItemButton_OnClick(object sender,RoutedEventArgs e)
        {
            // The button's Tag carries the id of the member to remove from the current group.
            string memberId = (sender as Button).Tag.ToString();
                string error = Vm.DeleteCompanyMember(Vm.GroupId, memberId);
                if (error != null)
                {
                    MessageBox.Show(error, "提示");
                }

        }



    }











}
