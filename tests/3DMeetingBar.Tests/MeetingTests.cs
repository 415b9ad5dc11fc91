/*
 * Drives the meeting view models against the local server started by Server, and checks each
 * result in three places: the view model, the local cache read through MeetingHelper, and the
 * server read back through MeetingBarFunc. The constructor leaves two accounts on the server, with
 * the second one signed in as the creator of every meeting and the first one kept as a
 * participant. Create, List and Details stand in for the window steps: create a meeting, load the
 * list, and open the details. Until is the shared wait for their asynchronous loads. Tests run one
 * at a time because they share the static ServicesManagers state and one database file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.UI.UserControls.Models.MeetingBar;
using _3DMeetingBar.UI.UserControls.ViewModels.MeetingBar;
using _3DMeetingBar.UI.Windows.Models.MeetingBar;
using _3DMeetingBar.UI.Windows.ViewModels.MeetingBar;
using Xunit;

namespace _3DMeetingBar.Tests
{
    /// <summary>
    /// The meeting jobs through their view models, called as MeetingBarUc, CreateMeetingWindow,
    /// MeetingDetailedWindow, MeetingNotificationWindow and MeetingRoomSceneWindow call them.
    /// </summary>
    [Collection("local")]
    public class MeetingTests
    {
        /// <summary>
        /// Id of the first account registered by the constructor; the later sign-in replaces it, so
        /// it is never the signed-in user.
        /// </summary>
        private readonly string friend;

        /// <summary>
        /// Order matters: Fresh resets the database once per run and sets a placeholder user,
        /// Ensure starts the server, and each SignedIn then overwrites ServicesManagers.
        /// </summary>
        public MeetingTests()
        {
            LocalDb.Fresh("13800000077");
            Server.Ensure();
            Server.SignedIn();
            // Read between the two sign-ins, so friend is the first account and the second one
            // stays signed in.
            friend = ServicesManagers.UserDetail.id;
            Server.SignedIn();
        }

        /// <summary>As CreateMeetingWindow's confirm: room from GetMeetingRoom, then CreateMeeting.</summary>
        private static string Create(double startMinutes, int length = 60, List<string> people = null, List<string> docs = null, string sceneId = null, string seats = null)
        {
            // GetMeetingRoom returns null on success and fills MeetingRoomSource, from which the
            // first room of Type "0" is taken.
            var vm = new CreateMeetingWindowVm();
            Assert.Null(vm.GetMeetingRoom());
            // startMinutes is relative to now, so -1 gives a meeting that is already running and
            // 60 one that starts in an hour; null lists become empty ones.
            vm.request = new CreateMeetingRequest
            {
                name = "例会", roomId = vm.MeetingRoomSource.First(it => it.Type == "0").MeetingRoomId, isOpen = "0", isRecord = "0",
                startTime = DateTime.Now.AddMinutes(startMinutes).ToString("yyyy-MM-dd HH:mm:ss"), timeLength = length,
                participantIds = people ?? new List<string>(), documentIds = docs ?? new List<string>(), remarks = "<p>议程</p>",
                sceneId = sceneId, seats = seats
            };
            // Null means success; the new meeting id comes back through the out parameter.
            Assert.Null(vm.CreateMeeting(vm.request, out string id));
            Assert.False(string.IsNullOrEmpty(id));
            return id;
        }

        /// <summary>As MeetingBarUc.Init(true): loads and waits for the timerStart callback.</summary>
        private static MeetingBarUcVm List()
        {
            // Counters for the three callbacks; by the time the timer callback has fired once,
            // started and stopped must each have fired exactly once.
            int started = 0, stopped = 0, timer = 0;
            var vm = new MeetingBarUcVm(() => started++, () => stopped++, () => timer++);
            vm.GetMeetingList();
            Assert.True(Until(() => timer == 1));
            Assert.Equal(1, started);
            Assert.Equal(1, stopped);
            return vm;
        }

        /// <summary>
        /// Polls up to 100 times, 50 ms apart (about 5 s), then checks once more so the return
        /// value reflects the final state.
        /// </summary>
        private static bool Until(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
            return done();
        }

        private static MeetingDetailedWindowVm Details(string id)
        {
            // The constructor loads asynchronously; a positive roomScale is the sign that the
            // details have arrived.
            var vm = new MeetingDetailedWindowVm(id);
            Assert.True(Until(() => vm.roomScale > 0));
            return vm;
        }

        /// <summary>
        /// Null once the meeting is gone from the cache, as after a deletion.
        /// </summary>
        private static string CachedStatus(string id) => MeetingHelper.Instance.GetMeetingItem<MeetingItem>(id)?.Status;

        [Fact]
        public void MeetingListIsCachedFromTheServerWithDetailsAndParticipants()
        {
            // Starts in an hour with a 30-minute length, so the listed status is still "0" (not
            // started).
            string id = Create(60, 30, new List<string> { friend });

            var vm = List();
            var item = Assert.Single(vm.MeetingListSource);
            Assert.True(vm.HaveMeeting);
            Assert.Equal(id, item.MeetingId);
            Assert.Equal("例会", item.MeetingName);
            Assert.Equal("30", item.TimeLength);
            Assert.Equal("0", item.Status);
            Assert.Equal("例会", MeetingHelper.Instance.GetMeetingItem<MeetingItem>(id).MeetingName);
            Assert.Contains(MeetingHelper.Instance.GetMeetingParticipantList<ParticipantsItem>(id), p => p.MemberId == friend);
        }

        [Fact]
        public void CreatedMeetingCarriesParticipantsDocumentSceneAndSeats()
        {
            string path = Path.Combine(Path.GetTempPath(), "agenda-" + Server.NewMobile() + ".txt");
            File.WriteAllText(path, "agenda");
            string fileId = MyFileFunc.Instance.UploadFile(path).Body[0].id;
            var scene = new MeetingRoomSceneWindowVm("20").ListRoomSceneSource.First();
            // One seat "1", with friend selected for seat 1; the details must return the same
            // selection.
            string seats = "{\"seat\":[[\"1\",\"k\"]],\"selects\":[{\"memberId\":\"" + friend + "\",\"seatNum\":\"1\"}]}";

            string id = Create(60, 60, new List<string> { friend }, new List<string> { fileId }, scene.Id, seats);

            var vm = Details(id);
            Assert.Contains(vm.ParticipantsListSource, p => p.MemberId == friend);
            Assert.Equal(fileId, Assert.Single(vm.FileListSource).FileId);
            Assert.True(vm.HaveFile);
            Assert.Equal(scene.Id, vm.sceneId);
            Assert.Equal(friend, Assert.Single(vm.seats.selects).memberId);
        }

        [Fact]
        public void DetailsPutTheCreatorFirstAndGiveOnlyTheCreatorAddAndDeleteRows()
        {
            // Captured before the later switch of UserDetail to friend.
            string me = ServicesManagers.UserDetail.id;
            string id = Create(60, 60, new List<string> { friend });
            List();
            string remarks = null;
            var vm = new MeetingDetailedWindowVm(id);
            // The remarks reach the view only through this event, so the test waits for it to
            // fire.
            vm.LoadIntroductionEvent += doc => remarks = doc;
            Assert.True(Until(() => remarks != null));

            Assert.Equal("例会", vm.MeetingName);
            Assert.Equal("<p>议程</p>", remarks);
            Assert.Equal(20, vm.roomScale);
            Assert.True(vm.roomType);
            // With one participant the rows are creator, friend, then the two action rows at
            // indexes 2 and 3.
            Assert.Equal(me, vm.ParticipantsListSource[0].MemberId);
            Assert.Equal(new[] { "添加", "删除" }, vm.ParticipantsListSource.Skip(2).Select(p => p.NickName));
            Assert.True(vm.ParticipantsListSource[2].IsAdd);
            Assert.True(vm.ParticipantsListSource[3].IsDelete);

            // Seen as friend, who is not the creator, the list holds only the two people and no
            // add or delete rows.
            ServicesManagers.UserDetail = new Services.Entities.PhoneBook.PersonDetail { id = friend };
            Assert.Equal(2, Details(id).ParticipantsListSource.Count);
        }

        [Fact]
        public void CancellingAMeetingMarksItCancelledOnServerAndInCache()
        {
            string id = Create(60);
            List();
            var vm = Details(id);

            Assert.Null(vm.CancelMeeting(id));
            // "2" is the cancelled status, both in the cache and on the server.
            Assert.Equal("2", CachedStatus(id));
            Assert.Equal("2", MeetingBarFunc.Instance.GetMeetingDetailList(new List<string> { id }).Body[0].status);
            // A cancelled meeting no longer offers the add row, even to its creator.
            Assert.DoesNotContain(Details(id).ParticipantsListSource, p => p.IsAdd);
        }

        [Fact]
        public void StoppingARunningMeetingEndsItOnServerAndInCache()
        {
            // Started a minute ago, so it is running and can be stopped; "3" is the ended status.
            string id = Create(-1);
            List();

            Assert.Null(Details(id).StopMeeting(id));
            Assert.Equal("3", CachedStatus(id));
            Assert.Equal("3", MeetingBarFunc.Instance.GetMeetingDetailList(new List<string> { id }).Body[0].status);
        }

        [Fact]
        public void DeletingFromDetailsOrFromTheListRemovesTheMeetingEverywhere()
        {
            string a = Create(60), b = Create(60);
            List();

            // One meeting is deleted from the details window and the other from the list, to cover
            // both paths.
            Assert.Null(Details(a).DeleteMeeting(a));
            Assert.Null(new MeetingBarUcVm(() => { }, () => { }, () => { }).DeleteMeeting(b));

            Assert.Null(CachedStatus(a));
            Assert.Null(CachedStatus(b));
            Assert.Empty(MeetingBarFunc.Instance.GetMeetingDetailList(new List<string> { a, b }).Body);
            Assert.Empty(List().MeetingListSource);
        }

        [Fact]
        public void ParticipantsAreAddedAndRemovedOnServerListAndCache()
        {
            string id = Create(60);
            List();
            var vm = Details(id);
            // With no participants, the rows are the creator plus the add and delete rows.
            Assert.Equal(3, vm.ParticipantsListSource.Count);

            // Action rows carry no MemberId; the call takes the full member list, old members plus
            // friend.
            var picked = vm.ParticipantsListSource.Select(p => p.MemberId).Where(m => m != null).ToList();
            picked.Add(friend);
            Assert.Null(vm.AddMeetingMembers(picked));
            Assert.True(Until(() => vm.ParticipantsListSource.Any(p => p.MemberId == friend)));
            Assert.Contains(MeetingBarFunc.Instance.GetMeetingDetailList(new List<string> { id }).Body[0].participants, p => p.memberId == friend);

            // Rows are now creator, friend, add, delete; delete mode marks only friend, never the
            // creator or the action rows.
            vm.SetDelete(true);
            Assert.Equal(new[] { false, true, false, false }, vm.ParticipantsListSource.Select(p => p.Status));
            Assert.Null(vm.DeleteMeetingMember(friend));
            Assert.DoesNotContain(vm.ParticipantsListSource, p => p.MemberId == friend);
            Assert.DoesNotContain(MeetingHelper.Instance.GetMeetingParticipantList<ParticipantsItem>(id), p => p.MemberId == friend);
            Assert.DoesNotContain(MeetingBarFunc.Instance.GetMeetingDetailList(new List<string> { id }).Body[0].participants, p => p.memberId == friend);
        }

        [Fact]
        public void DownloadingADocumentSavesItAndMarksItDownloaded()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dl-" + Server.NewMobile());
            // A fresh save folder per test, so the replace case below starts from a known state.
            ServicesManagers.settingInfo = new SettingInfo { SavePath = dir };
            string path = Path.Combine(Path.GetTempPath(), "minutes-" + Server.NewMobile() + ".txt");
            File.WriteAllText(path, "minutes");
            string fileId = MyFileFunc.Instance.UploadFile(path).Body[0].id;
            string id = Create(60, 60, null, new List<string> { fileId });
            List();
            var vm = Details(id);
            // a longer older file of that name is replaced
            Directory.CreateDirectory(dir);
            // Reading back "minutes" afterwards shows that the longer file was replaced, not
            // appended to.
            File.WriteAllText(Path.Combine(dir, Path.GetFileName(path)), "an older and longer file");

            Assert.Null(vm.DownLoad(fileId));
            var row = vm.FileListSource.Single();
            Assert.True(Until(() => row.IsDownLoad));
            Assert.Equal("minutes", File.ReadAllText(row.SaveWay));
            Assert.StartsWith(dir, row.SaveWay);
            Assert.True(MeetingHelper.Instance.GetMeetingDocumentList<MeetingDocumentItem>(id).Single().IsDownLoad);
            Assert.Null(vm.GetFileDelite(fileId, out string url, out string suffix));
            // The suffix comes without the leading dot.
            Assert.Equal("txt", suffix);
        }

        [Fact]
        public void InvitationLinkIsTheH5ServerFollowedByTheMeetingId()
        {
            string id = Create(60);
            var vm = new MeetingNotificationWindowVm();

            Assert.Null(vm.GetMeetingLink(id));
            // The meeting id is appended directly to webServerUri, with no separator.
            Assert.Equal(MeetingBarFunc.Instance.GetH5Server().Body.webServerUri + id, vm.Link);
            Assert.NotEmpty(vm.QrCodeImage);
        }

        [Fact]
        public void EnteringARunningMeetingGivesRoomAndMemberKeys()
        {
            string id = Create(-1);
            // Cleared so the assertion below shows that GetMeetingKey set it.
            ServicesManagers.memberKey = null;

            Assert.Null(new MeetingBarUcVm(() => { }, () => { }, () => { }).GetMeetingKey(id, out string roomKey));
            Assert.False(string.IsNullOrEmpty(roomKey));
            Assert.False(string.IsNullOrEmpty(ServicesManagers.memberKey));
        }

        [Fact]
        public void StatusFollowsStartTimeAndLengthEachSecondButKeepsCancelledAndEnded()
        {
            var start = new DateTime(2026, 5, 1, 9, 0, 0);
            // Arguments are stored status, start, length in minutes and the current time. One
            // second before the start stays "0", the exact start gives "1", start plus 30 minutes
            // gives "3", and "2" and "3" are kept at any time.
            Assert.Equal("0", MeetingBarUcVm.GetMeetingStatus("0", "2026-05-01 09:00:00", "30", start.AddSeconds(-1)));
            Assert.Equal("1", MeetingBarUcVm.GetMeetingStatus("0", "2026-05-01 09:00:00", "30", start));
            Assert.Equal("3", MeetingBarUcVm.GetMeetingStatus("1", "2026-05-01 09:00:00", "30", start.AddMinutes(30)));
            Assert.Equal("2", MeetingBarUcVm.GetMeetingStatus("2", "2026-05-01 09:00:00", "30", start));
            Assert.Equal("3", MeetingBarUcVm.GetMeetingStatus("3", "2026-05-01 09:00:00", "30", start));

            string id = Create(-1);
            var vm = List();
            Assert.Equal("1", vm.MeetingListSource.Single().Status);
            // Both the row and the cache are forced back to "0"; CheckMeetingStatus must recompute
            // "1" from the start time and write it to both.
            vm.MeetingListSource.Single().Status = "0";
            MeetingHelper.Instance.SetMeetingStatus(id, "0");
            vm.CheckMeetingStatus();
            Assert.Equal("1", vm.MeetingListSource.Single().Status);
            Assert.Equal("1", CachedStatus(id));
        }

        [Fact]
        public void ListReloadsAMeetingsDetailsOnlyWhenItsVersionChanged()
        {
            string changed = Create(60), same = Create(60);
            List();
            // same is cancelled only in the cache, while changed is cancelled only on the server.
            MeetingHelper.Instance.SetMeetingStatus(same, "2");
            Assert.Equal(200, MeetingBarFunc.Instance.CancelMeeting(changed).Head.Code);

            var vm = List();
            // changed is reloaded from the server; same keeps its cached "2", which shows its
            // details were not fetched again, and the server still holds "0" for it.
            Assert.Equal("2", vm.MeetingListSource.Single(m => m.MeetingId == changed).Status);
            Assert.Equal("2", vm.MeetingListSource.Single(m => m.MeetingId == same).Status);
            Assert.Equal("0", MeetingBarFunc.Instance.GetMeetingDetailList(new List<string> { same }).Body[0].status);
        }

        [Fact]
        public void ListDropsWhatTheServerDroppedAndKeepsTheRest()
        {
            string kept = Create(60), dropped = Create(60, 60, new List<string> { friend });
            List();
            // Deleted on the server only, so the next List must notice the deletion and purge the
            // cache, participants included.
            Assert.Equal(200, MeetingBarFunc.Instance.DeleteMeeting(dropped).Head.Code);

            var vm = List();
            Assert.Equal(kept, Assert.Single(vm.MeetingListSource).MeetingId);
            Assert.Empty(MeetingHelper.Instance.GetMeetingParticipantList<ParticipantsItem>(dropped));
            Assert.NotEmpty(MeetingHelper.Instance.GetMeetingParticipantList<ParticipantsItem>(kept));
        }

        [Fact]
        public void FailedCallsReturnTheErrorTextAndChangeNothing()
        {
            string running = Create(-1), future = Create(60);
            List();
            var vm = Details(running);

            // Cancelling a running meeting is refused, and the cached status stays "1".
            Assert.Equal("操作失败", vm.CancelMeeting(running));
            Assert.Equal("1", CachedStatus(running));
            Assert.Equal("未到会议时间,您可以在会议开始后进入会场!", vm.GetMeetingKey(future, out string roomKey));
            Assert.Null(roomKey);
            // The first stop succeeds; the second gets the "already ended" text.
            Assert.Null(vm.StopMeeting(running));
            Assert.Equal("该会议已结束!", vm.StopMeeting(running));
            Assert.Equal("该会议不存在!", new MeetingBarUcVm(() => { }, () => { }, () => { }).DeleteMeeting("no-such-meeting"));
        }
    }
}
