/*
 * Lets the user pick contacts to add to a group. The view model loads the contact list, and `Init`
 * marks people who are already members as not selectable. The checkboxes copy each selection onto
 * both the full list and the search results. Confirm and cancel report back through
 * `AddMemberEvent` with a type code. `Init` has to run before each showing, because it reloads the
 * list and clears any earlier search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using _3DMeetingBar.UI.UserControls.ViewModels.Group;
using _3DMeetingBar.UI.Windows.Views.PhoneBook;
using _3DMeetingBar.UI.UserControls.Models.Group;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.UserControls.Views.Group
{
    /// <summary>
    /// AddPhoneBookUc.xaml 的交互逻辑
    /// </summary>
    public partial class AddPhoneBookUc : UserControl
    {
        /// <summary>
        /// The handler receives "1" for a confirm on a personal group, "2" for cancel, and "3" for
        /// a confirm when `IsCompany` is set.
        /// </summary>
        internal delegate void AddMemberEventHandler(string type);

        internal AddMemberEventHandler AddMemberEvent;


        internal AddPhoneBookUcVm Vm { get; set; }

        /// <summary>
        /// When set, confirm skips the member limit and raises "3". When clear, confirm checks the
        /// limit and raises "1".
        /// </summary>
        internal bool IsCompany { get; set; }

        public AddPhoneBookUc()
        {
            InitializeComponent();
            Vm = new AddPhoneBookUcVm();
            DataContext = Vm;
        }

        /// <summary>
        /// Blank or whitespace-only text leaves search mode without calling `Search`. Any other
        /// text is trimmed before it is searched.
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(SearchTextBox.Text))
            {
                Vm.IsSearch = false;
            }
            else
            {
                Vm.IsSearch = true;
                Vm.Search(SearchTextBox.Text.Trim());
            }

        }

        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {

            if (IsCompany)
                AddMemberFunc("3");
            else
            {
                // Selected items plus disabled items (existing members) must stay under 50. For
                // example, 45 existing members plus 5 selected gives 50, so the warning appears
                // and no event is raised.
                if ((Vm.AddPhoneBookListSource.Where(it => it.IsSelected).Count() + Vm.AddPhoneBookListSource.Where(it => it.isEnable == false).Count()) >=50) 
                {
                    MessageBox.Show("个人群组人数最大为50人。","提示");
                }
               
                else
                    AddMemberFunc("1");
            }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            AddMemberFunc("2");
        }


        internal bool Init()
        {
            IsCompany = false;
            Vm.GetListSource();
            Vm.SearchListSource = new System.Collections.ObjectModel.ObservableCollection<AddPhoneBookItem>();
            Vm.IsSearch = false;
            SearchTextBox.Text = "";
            return true;
        }

        internal bool Init(List<string> memberIds,bool isCompany)
        {
            IsCompany = isCompany;
            Vm.GetListSource();
            // Each given id that matches a list item disables that item. Ids that match nothing
            // are ignored.
            memberIds.ForEach(it =>
            {
                if (Vm.AddPhoneBookListSource.Where(item => item.id == it).Count() > 0)
                    Vm.AddPhoneBookListSource.First(item => item.id == it).isEnable = false;
            });
            // A fresh empty collection drops search results left over from the previous use.
            Vm.SearchListSource = new System.Collections.ObjectModel.ObservableCollection<AddPhoneBookItem>();
            Vm.IsSearch = false;
            SearchTextBox.Text = "";
            return true;
        }
        private void AddMemberFunc(string type)
        {
            AddMemberEvent?.Invoke(type);
        }

        private void ItemBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The row must be a `DockPanel`. Toggling its `CheckBox` children fires
            // `CheckBox_Checked` or `CheckBox_Unchecked`, which then update the view model.
            DockPanel item = sender as DockPanel;
            foreach (var it in item.Children)
            {
                if (it is CheckBox)
                {
                    (it as CheckBox).IsChecked = !(it as CheckBox).IsChecked;
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The checkbox `Tag` carries the item id. The id must exist in the full list, because
            // `First` throws otherwise.
            string id= (sender as CheckBox).Tag.ToString();
            Vm.AddPhoneBookListSource.First(it => it.id == id).IsSelected = true;
            // The matching search result is updated too, when there is one, so both views show the
            // same selection.
            if (Vm.SearchListSource != null && Vm.SearchListSource.Where(it => it.id == id).Count() > 0)
                Vm.SearchListSource.First(it => it.id == id).IsSelected = true;

        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            string id = (sender as CheckBox).Tag.ToString();
            Vm.AddPhoneBookListSource.First(it => it.id == id).IsSelected = false;
            if (Vm.SearchListSource != null && Vm.SearchListSource.Where(it => it.id == id).Count() > 0)
                Vm.SearchListSource.First(it => it.id == id).IsSelected = false;
        }

        private void CancelSearchButton_OnClick(object sender, RoutedEventArgs e)
        {
            SearchTextBox.Text = "";
            Vm.IsSearch = false;
        }
    }
}
