/*
 * Exercises the per-account SQLite cache that the DBHelper singletons keep for meetings, contacts,
 * groups, companies and files, calling them in the order the view models do during a sync. Each
 * test starts with LocalDb.Fresh for its own mobile number. Rows counts a table's rows whose
 * ByMobile equals ServicesManagers.loginInfo.mobile. Syncs are repeated, or rerun with a new
 * version, to show that a second write replaces rows instead of adding them. Reads go through
 * generic Get methods that fill UI model properties from columns of the same name, and the last
 * test shows that rows written under one number are not read under another.
 */
using System.Collections.Generic;
using System.Linq;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Group;
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.Services.Entities.MyFile;
using _3DMeetingBar.Services.Entities.PhoneBook;
using _3DMeetingBar.UI.UserControls.Models.File;
using _3DMeetingBar.UI.UserControls.Models.Group;
using _3DMeetingBar.UI.UserControls.Models.MeetingBar;
using _3DMeetingBar.UI.UserControls.Models.PhoneBook;
using _3DMeetingBar.UI.Windows.Models.MeetingBar;
using Xunit;

namespace _3DMeetingBar.Tests
{
    /// <summary>The local cache of each area through DBHelper, as the view models write and read it.</summary>
    [Collection("local")]
    public class DbCacheTests
    {
        /// <summary>
        /// Covers the whole meeting path: list, details with people and documents, a resync with a
        /// new version, a download, then a batch delete.
        /// </summary>
        [Fact]
        public void MeetingSyncCachesDetailsPeopleAndDocumentsAndResyncReplacesThem()
        {
            // Each test uses a number of its own, so rows other tests leave under other numbers
            // never enter these counts.
            LocalDb.Fresh("13800000011");
            var mh = MeetingHelper.Instance;
            // a downloaded file of "my files" shows so as a document; MeetingBarUcVm.SyncMeetingList: the list, the new ids' details
            MyFileHelper.Instance.ModifyMyFileList(L(new MyFileInfo { fileId = "d1", fileName = "1.pdf" }));
            MyFileHelper.Instance.DownLoadFile("d1", "/t/1.pdf");
            var ids = new List<string>();
            // ModifyMeetingList puts the ids whose details must be fetched into ids; here the
            // unknown id m1 is the only one.
            Assert.True(mh.ModifyMeetingList(L(new MeetingListInfo { id = "m1", versionNo = "1" }), ref ids));
            Assert.Equal(new[] { "m1" }, ids);
            // Detail("1", …) gives m1 two participants, p1 and p2, and two documents, d1 and d2,
            // as the argument prefixes decide.
            Assert.True(mh.ModifyMeetingDetailList(L(Detail("1", "周会", "p1", "p2", "d1", "d2"))));

            var meeting = Assert.Single(mh.GetMeetingList<MeetingItem>());
            // Four fields are joined with colons so one assertion checks them all; MemberId is
            // ServicesManagers.UserDetail.id as Detail sets it, which reads u-13800000011 here.
            Assert.Equal("周会:10:00:1:u-13800000011", meeting.MeetingName + ":" + meeting.StartTime + ":" + meeting.IsOpen + ":" + meeting.MemberId);
            var people = mh.GetMeetingParticipantList<ParticipantsItem>("m1").OrderBy(it => it.MemberId);
            // NickName comes from memberRealName, which Detail builds as "名" plus the member id.
            Assert.Equal(new[] { "p1:名p1", "p2:名p2" }, people.Select(it => it.MemberId + ":" + it.NickName));
            var docs = mh.GetMeetingDocumentList<MeetingDocumentItem>("m1").OrderBy(it => it.FileId);
            // d1 takes IsDownLoad and SaveWay from the file cached above; d2 has neither, so it
            // reads False with an empty path.
            Assert.Equal(new[] { "d1:True:/t/1.pdf", "d2:False:" }, docs.Select(it => it.FileId + ":" + it.IsDownLoad + ":" + it.SaveWay));

            // a new version: still one row; people and documents gone on the server go here too
            ids.Clear();
            // A known id with only a new versionNo is not put in ids, so a caller depends on the
            // detail write that follows to store version 2.
            Assert.True(mh.ModifyMeetingList(L(new MeetingListInfo { id = "m1", versionNo = "2" }), ref ids));
            // The ids list stays empty here, even though the version changed.
            Assert.Empty(ids);
            // Version 2 lists only p1 and d2, so p2 and d1 must drop out of the cache as well.
            Assert.True(mh.ModifyMeetingDetailList(L(Detail("2", "周会改", "p1", "d2"))));
            // The detail rewrite updates the existing m1 row, so there is still one row rather
            // than one per version.
            Assert.Equal(1, Rows("MeetingDetailList"));
            Assert.Equal("周会改", mh.GetMeetingItem<MeetingItem>("m1").MeetingName);
            Assert.Equal("p1", Assert.Single(mh.GetMeetingParticipantList<ParticipantsItem>("m1")).MemberId);
            // Marks d2 of meeting m1 as downloaded to /t/2.pdf, the step the meeting detail window
            // takes after a download.
            Assert.True(mh.DownLoadFile("m1", "d2", "/t/2.pdf")); // MeetingDetailedWindowVm.DownLoadFinish
            var doc = Assert.Single(mh.GetMeetingDocumentList<MeetingDocumentItem>("m1"));
            Assert.Equal("d2:True:/t/2.pdf", doc.FileId + ":" + doc.IsDownLoad + ":" + doc.SaveWay);

            // The batch delete removes the meeting together with its participant and document
            // rows, so the sum of the three counts is 0.
            Assert.True(mh.DeleteMeetingItemByBatch("m1"));
            Assert.Equal(0, Rows("MeetingDetailList") + Rows("MeetingParticipant") + Rows("MeetingDocument"));
        }

        /// <summary>
        /// Runs a full contact sync twice and checks that the second pass adds no rows and reports
        /// no new ids.
        /// </summary>
        [Fact]
        public void PhoneBookSyncKeepsOneRowPerContactWithServerNamesAndDetails()
        {
            LocalDb.Fresh("13800000021");
            var pb = PhoneBookHelper.Instance;
            // Two contacts with different area codes, 86 and 852, so the area-code lookup at the
            // end is tested against a real choice.
            var items = L(new PhoneBookItemInfo { friendId = "f1", nickName = "老王", phoneBook = "1", friendAreaCode = "86" },
                new PhoneBookItemInfo { friendId = "f2", nickName = "小李", phoneBook = "1", friendAreaCode = "852" });
            // The second pass repeats the same sync to show that list, names and details replace
            // their rows.
            for (int pass = 0; pass < 2; pass++)
            {
                // PhoneBookUcVm.SyncPhoneBook: the list, the server's names, the details of new contacts
                var ids = new List<string>();
                // On the first pass both friends are new and are put in ids; on the second pass
                // ids stays empty.
                Assert.True(pb.ModifyPhoneBookList(items, ref ids));
                Assert.Equal(pass == 0 ? new[] { "f1", "f2" } : new string[0], ids);
                // The server's nick names are written separately from the list, in the same order
                // the view model uses.
                items.ForEach(it => pb.UpdateNickName(it.friendId, it.nickName));
                Assert.True(pb.AddPhoneBookDetail(L(new PhoneBookDetailInfo { id = "f1", realName = "王五", areaCode = "86", mobile = "13900000001", position = "经理" },
                    new PhoneBookDetailInfo { id = "f2", realName = "李四", areaCode = "852" })));
            }
            // Two detail rows after two passes: AddPhoneBookDetail replaces the existing rows
            // instead of duplicating them.
            Assert.Equal(2, Rows("PhoneBookDetail"));
            var list = pb.GetPhoneBookInfo<PhoneBookItem>().OrderBy(it => it.id);
            // Each entry joins the nick name from the list with realName and areaCode from the
            // details.
            Assert.Equal(new[] { "老王:王五:86", "小李:李四:852" }, list.Select(it => it.nickName + ":" + it.realName + ":" + it.areaCode));

            // A later nick name change shows on the next read, while position from the details
            // stays.
            Assert.True(pb.UpdateNickName("f1", "王总"));
            var f1 = pb.GetPhoneBookItemInfo<PhoneBookItem>("f1");
            Assert.Equal("王总:经理", f1.nickName + ":" + f1.position);
            // A contact can also be found by area code plus mobile, here 86 and 13900000001, which
            // gives f1.
            Assert.Equal("f1", pb.GetPhoneBookItemInfo<PhoneBookItem>("86", "13900000001").id);
        }

        /// <summary>
        /// Writes two groups and the members of g1 twice, then rewrites one group's members and
        /// checks the member counts that follow.
        /// </summary>
        [Fact]
        public void GroupsAndTheirMembersAreRewrittenPerSync()
        {
            LocalDb.Fresh("13800000031");
            var gh = GroupHelper.Instance;
            // Members a and b of g1; g2 gets none, so its count is expected to read 0.
            var members = new[] { "a", "b" }.Select(it => new GroupMemberListInfo { memberGroupId = "g1", memberId = it }).ToList();
            for (int pass = 0; pass < 2; pass++)
            {
                // GroupUcVm.SyncGroups writes the groups, then their members
                var ids = new List<string>();
                // The name of g1 changes between passes, so the assertion below shows that the
                // second write won.
                Assert.True(gh.ModifyGroupList(L(new GroupItemInfo { id = "g1", name = pass == 0 ? "同事" : "同事们" }, new GroupItemInfo { id = "g2", name = "家人" }), ref ids));
                // Unlike meetings and contacts, both group ids are put in ids on every pass, not
                // only when a group is new.
                Assert.Equal(new[] { "g1", "g2" }, ids);
                // Writing the same two members twice still leaves two rows, as the count of 2
                // below shows.
                gh.ModifyGroupMemberList(members);
            }
            var groups = gh.GetGroupList<GroupItem>().OrderBy(it => it.id);
            // count is read per group from its member rows: g1 has a and b, g2 none.
            Assert.Equal(new[] { "同事们:2", "家人:0" }, groups.Select(it => it.name + ":" + it.count));
            Assert.Equal(new[] { "a", "b" }, gh.GetGroupMemberList<string>("g1").OrderBy(it => it));

            // GroupMembersUcVm.GetGroupMemberList rewrites one group's members
            gh.DeleteGroupMember("g1");
            // Skip(1) leaves only member b, so after the delete g1 must hold just b.
            Assert.True(gh.ModifyGroupMemberList(members.Skip(1).ToList()));
            Assert.Equal(new[] { "b" }, gh.GetGroupMemberList<string>("g1"));
            // The count follows the member rows and reads "1" with no explicit count update.
            Assert.Equal("1", gh.GetGroupItem<GroupItem>("g1").count);
            Assert.True(gh.ModifyGroupListCount("g1", "1"));
            Assert.True(gh.UpdateGroupName("g1", "同事"));
            // Renaming the unknown group g9 returns false, while the known g1 returns true.
            Assert.False(gh.UpdateGroupName("g9", "同事"));
        }

        /// <summary>
        /// Writes one company twice with new data, then replaces its member list twice, and checks
        /// that each write leaves a single current row.
        /// </summary>
        [Fact]
        public void CompanyIsOneRowPerAccountAndItsMembersAreReplaced()
        {
            LocalDb.Fresh("13800000041");
            var ch = CompanyHelper.Instance;
            // ManagerCompnayMeetingUcVm.GetCompanyInfo, then AccessManagementVm.GetGroupMemberList (twice)
            Assert.True(ch.ModifyCompanyList(new CompanyInfo { id = "c1", name = "三维", versionNo = "1" }));
            // The second write with the same id updates the row, so name and versionNo become the
            // latest values.
            Assert.True(ch.ModifyCompanyList(new CompanyInfo { id = "c1", name = "三维科技", versionNo = "2" }));
            for (int pass = 0; pass < 2; pass++)
            {
                // Deleting the members before each write keeps the second pass from doubling u1
                // and u2.
                ch.DeleteCompanyMember("c1");
                Assert.True(ch.ModifyCompanyMemberList(new[] { "u1", "u2" }.Select(it => new CompanyGroupItemInfo { companyGroupId = "c1", memberId = it }).ToList()));
            }
            Assert.Equal(1, Rows("CompanyInfo"));
            var company = ch.GetCompanyInfo<CompanyRow>("c1");
            // Count reads "2", the number of member rows written for c1.
            Assert.Equal("三维科技:2:2", company.CompanyName + ":" + company.VersionNo + ":" + company.Count);
            Assert.Equal(new[] { "u1", "u2" }, ch.GetCompanyMemberList<string>("c1").OrderBy(it => it));
            // a company without members
            Assert.True(ch.ModifyCompanyMemberList(new List<CompanyGroupItemInfo>()));
        }

        /// <summary>
        /// Caches two files, marks one as downloaded, resyncs with a new name, then renames and
        /// deletes files.
        /// </summary>
        [Fact]
        public void FilesAreCachedNewestFirstAndKeepTheirDownloadStateOnResync()
        {
            LocalDb.Fresh("13800000051");
            var fh = MyFileHelper.Instance;
            // createDate puts f2 in February after f1 in January, so newest first means f2 is
            // listed before f1.
            var files = L(new MyFileInfo { fileId = "f1", fileName = "a.pdf", createDate = "2024-01-01 09:00" },
                new MyFileInfo { fileId = "f2", fileName = "b.docx", createDate = "2024-02-01 09:00" });
            Assert.True(fh.ModifyMyFileList(files));
            var list = fh.GetFileList<FileItem>();
            // FileType is the extension of fileName with its dot, as ".docx" and ".pdf" show.
            Assert.Equal(new[] { "f2:.docx:False", "f1:.pdf:False" }, list.Select(it => it.FileId + ":" + it.FileType + ":" + it.IsDownLoad));

            // FileUcVm.DownLoadFinish, then a sync with a new name from the server
            Assert.True(fh.DownLoadFile("f1", "/t/a.pdf"));
            // The resync brings a new name from the server for f1; its local download state must
            // survive it.
            files[0].fileName = "c.pdf";
            Assert.True(fh.ModifyMyFileList(files));
            // Still two rows: the resync updates f1 and f2 instead of adding rows.
            Assert.Equal(2, Rows("FileList"));
            var f1 = fh.GetFileItem<FileItem>("f1");
            // The name comes from the new sync, while IsDownLoad and SaveWay keep what
            // DownLoadFile stored before it.
            Assert.Equal("c.pdf:True:/t/a.pdf", f1.FileName + ":" + f1.IsDownLoad + ":" + f1.SaveWay);

            Assert.True(fh.RenameFile("f1", "d.pdf"));
            fh.DeleteFileItem("f2");
            // After the rename of f1 and the delete of f2, f1 is the only file left.
            Assert.Equal("f1", Assert.Single(fh.GetFileList<FileItem>()).FileId);
        }

        /// <summary>
        /// Runs raw SQL through SqliteHelper.ExecuteList to check how result columns fill
        /// properties and how a string result type is read.
        /// </summary>
        [Fact]
        public void RowsMapToPropertiesByNameIgnoringCaseNullsAndUnknownColumns()
        {
            LocalDb.Fresh("13800000061");
            MyFileHelper.Instance.ModifyMyFileList(L(new MyFileInfo { fileId = "x1", fileName = "a.txt" }));
            MyFileHelper.Instance.DownLoadFile("x1", "/t/a.txt");
            // a lower-case column to FileId, a Boolean column to a bool, NULLs and an unknown column left alone
            var rows = SqliteHelper.ExecuteList<FileItem>(
                "SELECT [FileId] AS [fileid],[IsDownLoad],NULL AS [SaveWay],'y' AS [NoSuchProperty] FROM [FileList] WHERE [ByMobile]=@ByMobile " +
                "UNION ALL SELECT 'x2',NULL,NULL,NULL", SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile));
            // The column alias fileid still fills FileId, so names are matched without regard to
            // case.
            Assert.Equal(new[] { "x1", "x2" }, rows.Select(it => it.FileId));
            // The stored flag of x1 reads true; x2's NULL leaves the bool at false.
            Assert.Equal(new[] { true, false }, rows.Select(it => it.IsDownLoad));
            // SaveWay stays null for both rows: x1 selects NULL into it, and the NoSuchProperty
            // column matches no property and is passed over.
            Assert.All(rows, it => Assert.Null(it.SaveWay));
            // a string T reads the first column; NULL gives null
            Assert.Equal(new[] { "b", null }, SqliteHelper.ExecuteList<string>("SELECT 'b','c' UNION ALL SELECT NULL,'d'"));
        }

        /// <summary>
        /// Writes one row in each area under one number, then checks that a second number sees none
        /// of them.
        /// </summary>
        [Fact]
        public void RowsOfAnotherAccountAreNotSeen()
        {
            LocalDb.Fresh("13800000071");
            var ids = new List<string>();
            MeetingHelper.Instance.ModifyMeetingList(L(new MeetingListInfo { id = "m9" }), ref ids);
            PhoneBookHelper.Instance.ModifyPhoneBookList(L(new PhoneBookItemInfo { friendId = "f9", phoneBook = "1" }), ref ids);
            GroupHelper.Instance.ModifyGroupList(L(new GroupItemInfo { id = "g9" }), ref ids);
            GroupHelper.Instance.ModifyGroupMemberList(L(new GroupMemberListInfo { memberGroupId = "g9", memberId = "a" }));
            CompanyHelper.Instance.ModifyCompanyList(new CompanyInfo { id = "c9", name = "公司" });
            MyFileHelper.Instance.ModifyMyFileList(L(new MyFileInfo { fileId = "x9", fileName = "a.txt" }));

            // Switching to a second number hides every area written above.
            LocalDb.Fresh("13800000072");
            Assert.Empty(MeetingHelper.Instance.GetMeetingList<MeetingItem>());
            Assert.Empty(PhoneBookHelper.Instance.GetPhoneBookInfo<PhoneBookItem>());
            Assert.Empty(GroupHelper.Instance.GetGroupList<GroupItem>());
            Assert.Empty(GroupHelper.Instance.GetGroupMemberList<string>("g9"));
            // For a company the lookup gives null instead of an empty list.
            Assert.Null(CompanyHelper.Instance.GetCompanyInfo<CompanyRow>("c9"));
            Assert.Empty(MyFileHelper.Instance.GetFileList<FileItem>());
            // its company is a row of its own, the first account's stays
            Assert.True(CompanyHelper.Instance.ModifyCompanyList(new CompanyInfo { id = "c8" }));
            // Back on the first number, c9 is still there with its name, so the second account's
            // write of c8 left it in place.
            LocalDb.Fresh("13800000071");
            Assert.Equal("公司", CompanyHelper.Instance.GetCompanyInfo<CompanyRow>("c9").CompanyName);
        }

        /// <summary>
        /// Builds the detail of meeting m1 with the given version and name; arguments starting with
        /// "p" become participants and those starting with "d" become documents, so Detail("2",
        /// "周会改", "p1", "d2") gives one of each.
        /// </summary>
        private static MeetingDetailInfo Detail(string version, string name, params string[] peopleAndDocs)
        {
            return new MeetingDetailInfo
            {
                id = "m1", versionNo = version, name = name, roomId = "r1", startTime = "10:00", isOpen = "1", memberId = ServicesManagers.UserDetail.id,
                participants = peopleAndDocs.Where(it => it.StartsWith("p")).Select(it => new MeetingParticipant { meetingId = "m1", memberId = it, memberRealName = "名" + it }).ToList(),
                documents = peopleAndDocs.Where(it => it.StartsWith("d")).Select(it => new MeetingDocument { meetingId = "m1", fileId = it, fileName = it + ".pdf", fileSize = "1" }).ToList(),
            };
        }

        /// <summary>
        /// Turns a params array into a List for the helpers, which take lists.
        /// </summary>
        private static List<T> L<T>(params T[] items) { return items.ToList(); }

        /// <summary>
        /// Counts the current account's rows in a table; the table name is joined into the SQL, so
        /// only the fixed names used here are passed.
        /// </summary>
        private static long Rows(string table)
        {
            // The cast expects COUNT to come back as a boxed long, the type in which SQLite
            // integer results are read.
            return (long)SqliteHelper.ExecuteScalar("SELECT COUNT(1) FROM [" + table + "] WHERE [ByMobile]=@ByMobile",
                SqliteHelper.CreateInParameter("@ByMobile", ServicesManagers.loginInfo.mobile));
        }

        /// <summary>The columns GetCompanyInfo selects (no view model reads them).</summary>
        private class CompanyRow
        {
            public string CompanyName { get; set; }
            public string VersionNo { get; set; }
            /// <summary>
            /// Count is text, "2" after the two members u1 and u2 are written.
            /// </summary>
            public string Count { get; set; }
        }
    }
}
