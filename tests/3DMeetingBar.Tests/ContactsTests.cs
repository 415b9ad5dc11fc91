/*
 * Drives the phone-book, group and company view models against the server, checking the lists they
 * show, the texts they return on failure and what they write to the local cache. Who records the
 * ServicesManagers sign-in state of each new account. The last Who.SignIn in a test is the account
 * it acts as, and Use switches to another. Lists load in the background, so Refresh runs a view's
 * version check and then waits on the stopped event, which the view model is given as its load
 * callback. Each test makes its own accounts, so its lists start empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Normal;
using _3DMeetingBar.Services.Entities.PhoneBook;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.UserControls.Models.Group;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;
using _3DMeetingBar.UI.UserControls.ViewModels.Group;
using _3DMeetingBar.UI.UserControls.ViewModels.PhoneBook;
using _3DMeetingBar.UI.Windows.ViewModels.Common;
using _3DMeetingBar.UI.Windows.ViewModels.PhoneBook;
using Xunit;

namespace _3DMeetingBar.Tests
{
    /// <summary>
    /// The phone book, groups and the company, through the view models as their views call them,
    /// against the server stand-in and the fresh database.
    /// </summary>
    [Collection("local")]
    public class ContactsTests
    {
        /// <summary>
        /// Runs before each test; the fresh local database means no cached friend or group from an
        /// earlier test is seen.
        /// </summary>
        public ContactsTests()
        {
            Server.Ensure();
            LocalDb.Fresh("13800000009");
        }

        /// <summary>A registered account; Use() signs it back in (as the program holds one at a time).</summary>
        private class Who
        {
            /// <summary>
            /// Id is the account id taken from its profile; Mobile is what the add-friend window is
            /// given.
            /// </summary>
            internal string Mobile, Id;
            private LoginInfo login;
            private PersonDetail user;
            private GlobalVersionInfo version;

            /// <summary>
            /// Reads the globals right after Server.SignedIn, so they hold this account. The fresh
            /// GlobalVersionInfo makes its first version check report a change.
            /// </summary>
            internal static Who SignIn()
            {
                var w = new Who { Mobile = Server.SignedIn() };
                w.login = ServicesManagers.loginInfo;
                w.user = ServicesManagers.UserDetail;
                w.version = ServicesManagers.versionInfo = new GlobalVersionInfo();
                w.Id = w.user.id;
                return w;
            }

            /// <summary>
            /// Puts back the saved globals, so the calls that follow run as this account against
            /// its own versions.
            /// </summary>
            internal void Use()
            {
                ServicesManagers.loginInfo = login;
                ServicesManagers.UserDetail = user;
                ServicesManagers.versionInfo = version;
            }
        }

        /// <summary>
        /// Handed to the view models as their load-finished callback; Refresh resets it before a
        /// load and waits on it afterwards.
        /// </summary>
        private readonly ManualResetEventSlim stopped = new ManualResetEventSlim();

        /// <summary>Init(true) of PhoneBookUc / GroupUc: reloads only when GetVersion says so; false when it did not.</summary>
        private bool Refresh(Func<bool> getVersion, Action load)
        {
            // No reload when the server's version is unchanged, and the false result lets tests
            // assert that.
            if (!getVersion()) return false;
            // Reset first, so that a Set left over from an earlier load cannot end the wait at
            // once.
            stopped.Reset();
            load();
            Assert.True(stopped.Wait(5000), "the list did not load");
            return true;
        }

        private bool Refresh(PhoneBookUcVm book)
        {
            return Refresh(book.GetVersion, () => Assert.Null(book.GetPhoneBookList()));
        }

        /// <summary>AddFriendsWindow's confirm, then its AddFriendEvent into PhoneBookUcVm.GetFriendDetail.</summary>
        private static string AddFriend(PhoneBookUcVm book, Who friend, string nickName)
        {
            // Null is success; id is the friend record's id, which GetFriendDetail uses to add the
            // friend to the book under the remark.
            Assert.Null(new AddFriendsWindowVm().AddFriend(friend.Mobile, nickName, out string id));
            book.GetFriendDetail(nickName, id);
            return id;
        }

        [Fact]
        public void AddedFriendIsShownCachedAndReloadedOnlyWhenTheServerVersionChanges()
        {
            // a signs in last, so the book is a's; b is only added as a friend.
            Who b = Who.SignIn(), a = Who.SignIn();
            var book = new PhoneBookUcVm(stopped.Set);
            Assert.True(Refresh(book));
            Assert.False(book.HaveFriends);
            Assert.False(Refresh(book));

            string id = AddFriend(book, b, "老王");
            var shown = Assert.Single(book.PhoneBookListSource);
            // The entry is grouped under L, the first letter of the remark's pinyin.
            Assert.Equal((id, "L", b.Mobile), (shown.id, shown.groupName, shown.mobile));
            Assert.True(book.HaveFriends);
            // The friend is also cached locally, with the remark as nickName.
            var cached = Assert.Single(PhoneBookHelper.Instance.GetPhoneBookInfo<PhoneBookItem>());
            Assert.Equal((id, "老王", b.Mobile), (cached.id, cached.nickName, cached.mobile));

            // Adding the friend changed the server's version, so this reloads once and the next
            // check does not.
            Assert.True(Refresh(book));
            Assert.Equal("老王", book.CurrentItem.nickName);
            Assert.False(Refresh(book));
            b.Use();
            // Read as b, whose book is empty, the local cache returns nothing.
            Assert.Empty(PhoneBookHelper.Instance.GetPhoneBookInfo<PhoneBookItem>());
        }

        [Fact]
        public void PhoneBookIsGroupedByFirstLetterAndSearchedByRemarkNameOrMobile()
        {
            Who w = Who.SignIn(), z = Who.SignIn(), x = Who.SignIn(), n = Who.SignIn(), a = Who.SignIn();
            var book = new PhoneBookUcVm(stopped.Set);
            AddFriend(book, z, "张三");
            AddFriend(book, x, "9号");
            AddFriend(book, n, "anna");
            AddFriend(book, w, "王五");
            Assert.True(Refresh(book));

            // Sorted by group letter with # last: anna under A, 王五 under W, 张三 under Z, and 9号,
            // which starts with a digit, under #.
            Assert.Equal(new[] { "anna:A", "王五:W", "张三:Z", "9号:#" },
                book.PhoneBookListSource.Select(it => it.nickName + ":" + it.groupName));
            Assert.Equal("anna", book.CurrentItem.nickName);
            // Search ignores case and a leading space and matches part of a mobile; Substring(3)
            // drops the first three digits.
            book.SearchPeople("ANN");
            Assert.Equal("anna", Assert.Single(book.SearchListSource).nickName);
            book.SearchPeople(" 张");
            Assert.Equal("张三", Assert.Single(book.SearchListSource).nickName);
            book.SearchPeople(w.Mobile.Substring(3));
            Assert.Equal("王五", Assert.Single(book.SearchListSource).nickName);
            book.SearchPeople("李");
            Assert.Empty(book.SearchListSource);
        }

        [Fact]
        public void CardShowsTheRemarkRenamesAndDeletesTheFriend()
        {
            Who b = Who.SignIn(), stranger = Who.SignIn(), a = Who.SignIn();
            var book = new PhoneBookUcVm(stopped.Set);
            string id = AddFriend(book, b, "老王");

            var card = new FriendCardsWindowVm();
            // With 1 the card is for someone not in the book and shows the mobile as Name. With 0
            // it is for a book entry, found by the friend record's id, and shows the remark.
            card.GetFriendDetail(new List<string> { stranger.Id }, 1);
            Assert.Equal(stranger.Mobile, card.Name);
            card.GetFriendDetail(new List<string> { id }, 0);
            Assert.Equal((id, "老王"), (card.Id, card.Name));

            // A rename updates the card, the local cache and, after Refresh, the book.
            Assert.Null(card.UpdateFriendName("王总"));
            Assert.Equal("王总", card.Name);
            Assert.Equal("王总", PhoneBookHelper.Instance.GetPhoneBookItemInfo<PhoneBookItem>(id).nickName);
            Assert.True(Refresh(book));
            Assert.Equal("王总", Assert.Single(book.PhoneBookListSource).nickName);

            // Deleting removes the entry from the cache, and the reloaded book has no current
            // item.
            Assert.Null(card.DeleteFriend());
            Assert.False(PhoneBookHelper.Instance.JudgeExistence(id));
            Assert.True(Refresh(book));
            Assert.False(book.HaveFriends);
            Assert.Null(book.CurrentItem);
        }

        [Fact]
        public void FailedCallsReturnTheServersErrorText()
        {
            Who b = Who.SignIn(), a = Who.SignIn();
            var add = new AddFriendsWindowVm();
            Assert.Equal("手机号尚未注册，请重新输入!", add.AddFriend(Server.NewMobile(), "某人", out string id));
            Assert.Null(id);
            // a is the signed-in account, so this tries to add oneself and gets the add-failed
            // text.
            Assert.Equal("添加通讯录成员时发生了异常!", add.AddFriend(a.Mobile, "自己", out id));

            var card = new FriendCardsWindowVm();
            card.GetFriendDetail(new List<string> { b.Id }, 1);
            // b is not in a's book, so deleting or renaming b both fail with the delete-failed
            // text.
            Assert.Equal("删除通讯录成员时发生了异常!", card.DeleteFriend());
            Assert.Equal("删除通讯录成员时发生了异常!", card.UpdateFriendName("老王"));

            var groups = new GroupUcVm(stopped.Set);
            // An unknown group id gives the invalid-value text, and an account with no company
            // cannot quit one.
            Assert.Equal("参数的取值不是有效的值", groups.RenameGroup("no-such-group", "x"));
            Assert.Equal("未加入任何公司!", new AccessManagementVm().QuitCompany());
        }

        [Fact]
        public void GroupsAreCreatedFromChosenFriendsListedSearchedRenamedAndDeleted()
        {
            Who b = Who.SignIn(), c = Who.SignIn(), d = Who.SignIn(), a = Who.SignIn();
            var book = new PhoneBookUcVm(stopped.Set);
            AddFriend(book, b, "老王");
            AddFriend(book, c, "小李");
            AddFriend(book, d, "阿德");

            var pick = new CreateGroupWindowVm();
            // With 2 passed, two friends can be picked; the third Select returns false and leaves
            // the item unselected.
            pick.GetListSource(2);
            Assert.Equal(3, pick.ListSource.Count);
            Assert.True(pick.Select(pick.ListSource[0], true));
            Assert.True(pick.Select(pick.ListSource[1], true));
            Assert.False(pick.Select(pick.ListSource[2], true));
            Assert.False(pick.ListSource[2].Selected);
            Assert.Equal(2, pick.SelectedListSource.Count);

            // Here the load signal comes from BackEvent, which also hands over the first group
            // shown; the constructor callback does nothing.
            var groups = new GroupUcVm(() => { });
            GroupItem shownFirst = null;
            groups.BackEvent += it => { shownFirst = it; stopped.Set(); };
            Assert.True(Refresh(groups.GetVersion, groups.GetGroupList));
            Assert.False(groups.HaveGroup);
            Assert.True(string.IsNullOrEmpty(groups.CreateGroup("老王、小李", pick.SelectedListSource.Select(it => it.id).ToList())));
            Assert.True(string.IsNullOrEmpty(groups.CreateGroup("项目组", new List<string> { b.Id, d.Id })));
            Assert.True(Refresh(groups.GetVersion, groups.GetGroupList));
            Assert.Equal(2, groups.GroupListSource.Count);
            // Each group shows a count of 2, the number of friends chosen for it.
            Assert.All(groups.GroupListSource, it => Assert.Equal("2", it.count));
            // After the load, the current item is the one BackEvent passed, and the search list
            // holds the same objects as the group list.
            Assert.Same(groups.CurrentItem, shownFirst);
            Assert.Same(groups.GroupListSource[1], groups.SearchListSource[1]);

            // 李 matches only the first group's name; an empty search brings both back.
            groups.Search("李");
            string id = Assert.Single(groups.SearchListSource).id;
            groups.Search("");
            Assert.Equal(2, groups.SearchListSource.Count);

            // A rename changes the shown name at once and survives a reload.
            Assert.Null(groups.RenameGroup(id, "核心组"));
            Assert.Equal("核心组", groups.GroupListSource.First(it => it.id == id).name);
            Assert.True(Refresh(groups.GetVersion, groups.GetGroupList));
            Assert.Contains(groups.GroupListSource, it => it.name == "核心组");

            // Deleting removes the group from the search list, from the reloaded list and from the
            // local member cache.
            Assert.Null(groups.DeleteGroup(id));
            Assert.DoesNotContain(groups.SearchListSource, it => it.id == id);
            Assert.True(Refresh(groups.GetVersion, groups.GetGroupList));
            Assert.Equal("项目组", Assert.Single(groups.GroupListSource).name);
            Assert.Empty(GroupHelper.Instance.GetGroupMemberList<string>(id));
        }

        [Fact]
        public void GroupMembersListThemselvesAfterSelfAddAndDeleteTilesAndAreAddedAndRemoved()
        {
            Who b = Who.SignIn(), c = Who.SignIn(), d = Who.SignIn(), a = Who.SignIn();
            var book = new PhoneBookUcVm(stopped.Set);
            AddFriend(book, b, "老王");
            AddFriend(book, c, "小李");
            var groups = new GroupUcVm(stopped.Set);
            Assert.Null(groups.CreateGroup("老王、小李", new List<string> { b.Id, c.Id }));
            Assert.True(Refresh(groups.GetVersion, groups.GetGroupList));
            string gid = groups.CurrentItem.id;

            var members = new GroupMembersUcVm { GroupId = gid };
            members.GetGroupMemberList(gid);
            // The creator a comes first with power 1, then two entries with no id and powers 2 and
            // 3, then the members with power 0 under their remarks. Count counts only the two
            // members.
            Assert.Equal(new[] { a.Id + ":1", ":2", ":3", b.Id + ":0", c.Id + ":0" },
                members.GroupMemberListSource.Select(it => it.MemberId + ":" + it.Power));
            Assert.Equal(new[] { "老王", "小李" }, members.GroupMemberListSource.Skip(3).Select(it => it.nickName));
            Assert.Equal(2, members.Count);

            Assert.Null(members.AddMember(gid, new List<string> { d.Id }));
            Assert.Equal(3, members.Count);
            // d is not in a's book, so it is shown by its mobile; adding and removing update Count
            // at once.
            Assert.Equal(d.Mobile, members.GroupMemberListSource.Last().nickName);
            Assert.Null(members.DeleteMember(gid, new List<string> { b.Id }));
            Assert.Equal(2, members.Count);
            members.GetGroupMemberList(gid);
            Assert.Equal(new[] { c.Id, d.Id }, members.GroupMemberListSource.Skip(3).Select(it => it.MemberId));
        }

        [Fact]
        public void CompanyIsCreatedManagedHandedOverAndLeftAndItsRoomsRenamed()
        {
            Who b = Who.SignIn(), c = Who.SignIn(), a = Who.SignIn();
            AddFriend(new PhoneBookUcVm(stopped.Set), b, "老王");
            var manager = new ManagerCompnayMeetingUcVm();
            // Before any company, null means the read succeeded; no company is shown and managing
            // is allowed.
            Assert.Null(manager.GetCompanyInfo());
            Assert.False(manager.HaveCompany);
            Assert.True(manager.CanManage);

            // The company is made through GroupFunc directly; the next read shows its name, and
            // the profile now carries its id.
            Assert.Equal(200, GroupFunc.Instance.CreateCompany("三维公司").Head.Code);
            Assert.Null(manager.GetCompanyInfo());
            Assert.Equal("三维公司", manager.CompanyName);
            string cid = manager.CompanyId;
            Assert.Equal(cid, ServicesManagers.UserDetail.companyGroupId);

            var access = new AccessManagementVm();
            access.GetGroupMemberList(cid);
            Assert.Equal(("三维公司", true), (access.CurrentItem.name, access.CurrentItem.IsCreate));
            Assert.Null(access.AddCompanyMember(cid, new List<string> { b.Id, c.Id }));
            // Unlike a group, the creator comes first with power 11, the members follow with 0,
            // and the two id-less entries with powers 2 and 3 go last.
            Assert.Equal(new[] { a.Id + ":11", b.Id + ":0", c.Id + ":0", ":2", ":3" },
                access.GroupMemberListSource.Select(it => it.MemberId + ":" + it.Power));
            Assert.Equal("老王", access.GroupMemberListSource[1].nickName);
            Assert.Null(access.DeleteCompanyMember(cid, c.Id));
            Assert.DoesNotContain(access.GroupMemberListSource, it => it.MemberId == c.Id);
            // The admin cannot leave while holding the admin role.
            Assert.Equal("您当前是公司群管理员,请先转让公司群管理员权限!", access.QuitCompany());

            var groups = new GroupUcVm(stopped.Set);
            groups.GetCompanyInfo();
            Assert.True(groups.HaveCompany && groups.IsSuperMem);

            var attorn = new AttornUcVm();
            attorn.GetCompanyListSource();
            // Only b is offered, since c was removed; after handing the company to b, a can leave
            // and manager shows no company.
            var only = Assert.Single(attorn.CompanyListSource);
            Assert.Equal((b.Id, "老王"), (only.id, only.nickName));
            attorn.Selected(b.Id, true);
            Assert.Null(attorn.CompanyTransfer(attorn.CompanyListSource.First(it => it.IsSelected).id));
            Assert.Null(access.QuitCompany());
            Assert.Null(manager.GetCompanyInfo());
            Assert.False(manager.HaveCompany);

            // The type "0" room is the 20-seat room that Register gives every new account;
            // renaming changes the shown item in place, and a reread keeps the name.
            var room = manager.RoomListSource.First(it => it.type == "0");
            Assert.Null(manager.RenameRoom(room.id, "大会议室"));
            Assert.Equal("大会议室", room.name);
            manager.GetCompanyInfo();
            Assert.Contains(manager.RoomListSource, it => it.id == room.id && it.name == "大会议室");

            b.Use();
            access.GetGroupMemberList(cid);
            // Seen as b, the company's creator flag holds, and b is admin with power 11 and the
            // only member left besides the two id-less entries.
            Assert.True(access.CurrentItem.IsCreate);
            Assert.Equal(new[] { b.Id + ":11", ":2", ":3" }, access.GroupMemberListSource.Select(it => it.MemberId + ":" + it.Power));
        }
    }
}
