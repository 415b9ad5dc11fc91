// Stand-in for the remote REST server of 3DMeetingBar: the state it keeps in memory (accounts, tokens,
// verification codes, meeting rooms and scenes, meetings, phone books, groups, companies, files).
using System.Security.Cryptography;
using System.Text;
using _3DMeetingBar.Services.Entities.MeetingBar;
using _3DMeetingBar.Services.Entities.PhoneBook;

namespace MeetingServer;

/// <summary>A refused call: Head.Code is one of the codes Common_Return_ErrorHelper knows.</summary>
class Err : Exception
{
    public int Code;
    public Err(int code, string msg = null) : base(msg ?? "error " + code) { Code = code; }
}

class Account
{
    public string Id, AreaCode, Mobile, Pwd, RealName, Position = "", HeadImg = "", UnionId, CompanyId, MemberKey, Token, Created;
    public int Ver = 1, GroupVer = 1, FriendVer = 1, FileVer = 1;
    public Dictionary<string, string> Friends = new(); // friend id -> remark
}

class Room { public string Id, OwnerId, Name, Scale, Type, LossDate; }

class Meeting
{
    public string Id, OwnerId, Name, RoomId, IsOpen, IsRecord, Remarks, SceneId, Seats, Key, Created, Updated;
    public string Final; // null while planned/running, "2" cancelled, "3" stopped
    public DateTime Start;
    public int Length, Ver = 1;
    public List<string> Members = new(), Docs = new();
}

class Group { public string Id, OwnerId, Name, Created; public List<string> Members = new(); }

class Company { public string Id, Name, Logo = "", AdminId; public int Ver = 1; public List<string> Members = new(); }

class StoredFile { public string Id, OwnerId, Name, Path, Kind, Created; public long Size; }

class Scene { public string Id, Name; public List<List<string>> Seat; public int Count; }

class Store
{
    public const string Fmt = "yyyy-MM-dd HH:mm:ss";
    public const string Salt = "SIGN_SALT_PLACEHOLDER"; // the salt NornalFunc signs with
    public readonly Dictionary<string, Account> Accounts = new();
    public readonly Dictionary<string, (string Code, DateTime At)> Codes = new(); // area|mobile -> last code
    public readonly Dictionary<string, Room> Rooms = new();
    public readonly Dictionary<string, Meeting> Meetings = new();
    public readonly Dictionary<string, Group> Groups = new();
    public readonly Dictionary<string, Company> Companies = new();
    public readonly Dictionary<string, StoredFile> Files = new();
    public readonly Dictionary<string, Account> QrSessions = new(); // QR session -> the account that confirmed it
    public readonly List<Scene> Scenes = new();
    public readonly string FileDir = Path.Combine(Path.GetTempPath(), "MeetingServer-" + Environment.ProcessId);
    int next = 1000;

    public Store()
    {
        Directory.CreateDirectory(FileDir);
        AddScene("小型圆桌", 2, 3, -1);
        AddScene("中型会议室", 3, 5, 2);
        AddScene("报告厅", 5, 7, 3);
        AddScene("大礼堂", 10, 21, 10);
    }

    // A rows x cols grid numbered "1".."n"; the column `aisle` is left empty ("k").
    void AddScene(string name, int rows, int cols, int aisle)
    {
        var s = new Scene { Id = NewId(), Name = name, Seat = new() };
        for (int i = 0; i < rows; i++)
        {
            var row = new List<string>();
            for (int j = 0; j < cols; j++) row.Add(j == aisle ? "k" : (++s.Count).ToString());
            s.Seat.Add(row);
        }
        Scenes.Add(s);
    }

    public string NewId() => (++next).ToString();
    public static string Now() => DateTime.Now.ToString(Fmt);
    public static string Hex() => Guid.NewGuid().ToString("N");
    public static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
    public static string Area(string a) => string.IsNullOrWhiteSpace(a) ? "86" : a.Trim().TrimStart('+');

    public Account ByMobile(string area, string mobile) =>
        Accounts.Values.FirstOrDefault(a => a.AreaCode == Area(area) && a.Mobile == mobile?.Trim());
    public Account ById(string id) => id != null && Accounts.TryGetValue(id, out var a) ? a : null;
    public Account ByToken(string token) =>
        string.IsNullOrEmpty(token) ? null : Accounts.Values.FirstOrDefault(a => a.Token == token);

    /// <summary>Makes a 6-digit code for area|mobile and prints it on the console (nothing is sent).</summary>
    public void SendCode(string area, string mobile, string type)
    {
        var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
        Codes[Area(area) + "|" + mobile.Trim()] = (code, DateTime.Now);
        Console.WriteLine($"[verification code] +{Area(area)} {mobile.Trim()} ({type}): {code}");
    }

    /// <summary>Checks and uses up the last code sent to area|mobile (150002 wrong, 150001 expired).</summary>
    public void UseCode(string area, string mobile, string code)
    {
        var key = Area(area) + "|" + mobile?.Trim();
        if (!Codes.TryGetValue(key, out var c) || c.Code != code?.Trim()) throw new Err(150002);
        if (DateTime.Now - c.At > TimeSpan.FromMinutes(10)) { Codes.Remove(key); throw new Err(150001); }
        Codes.Remove(key);
    }

    public Account Register(string area, string mobile, string pwd)
    {
        var a = new Account
        {
            Id = NewId(), AreaCode = Area(area), Mobile = mobile.Trim(), Pwd = pwd.ToLowerInvariant(),
            RealName = mobile.Trim(), MemberKey = Hex(), Created = Now()
        };
        Accounts[a.Id] = a;
        // Seed data: every new account owns a free 5-seat room and a 20-seat room valid for a year.
        foreach (var r in new[] {
            new Room { Name = "体验会议室", Scale = "5", Type = "1", LossDate = DateTime.Now.AddYears(100).ToString(Fmt) },
            new Room { Name = "我的会议室", Scale = "20", Type = "0", LossDate = DateTime.Now.AddYears(1).ToString(Fmt) } })
        {
            r.Id = NewId(); r.OwnerId = a.Id; Rooms[r.Id] = r;
        }
        return a;
    }

    public string SignIn(Account a) { a.Token = Hex(); return a.Token; }

    /// <summary>A profile change: the account's own version and the phone-book version of everyone who lists it.</summary>
    public void TouchProfile(Account a)
    {
        a.Ver++;
        foreach (var o in Accounts.Values.Where(o => o.Friends.ContainsKey(a.Id))) o.FriendVer++;
    }

    public void TouchCompany(Company c)
    {
        c.Ver++;
        foreach (var id in c.Members) if (ById(id) is { } m) m.GroupVer++;
    }

    public PhoneBookDetailInfo Detail(Account a) => new()
    {
        id = a.Id, areaCode = a.AreaCode, mobile = a.Mobile, realName = a.RealName, headImg = a.HeadImg,
        position = a.Position, userType = "1", versionNo = a.Ver.ToString(), bindWx = a.UnionId != null ? "1" : "0",
        companyGroupId = a.CompanyId ?? ""
    };

    public PersonDetail Person(Account a) => new()
    {
        id = a.Id, versionNo = a.Ver.ToString(), version = a.Ver.ToString(), createDate = a.Created, updateDate = a.Created,
        delFlag = "0", areaCode = a.AreaCode, mobile = a.Mobile, realName = a.RealName, position = a.Position,
        headImg = a.HeadImg, userType = "1", platformCode = "pc", bindWx = a.UnionId != null ? "1" : "0",
        unionId = a.UnionId, companyGroupId = a.CompanyId ?? ""
    };

    /// <summary>"0" not begun, "1" running, "2" cancelled, "3" over (stopped or its time is up).</summary>
    public static string Status(Meeting m) =>
        m.Final ?? (DateTime.Now < m.Start ? "0" : DateTime.Now < m.Start.AddMinutes(m.Length) ? "1" : "3");

    public MeetingDetailInfo MeetingDetail(Meeting m)
    {
        Rooms.TryGetValue(m.RoomId, out var r);
        return new MeetingDetailInfo
        {
            id = m.Id, name = m.Name, roomId = m.RoomId, roomScale = r?.Scale, roomName = r?.Name, roomType = r?.Type,
            startTime = m.Start.ToString(Fmt), timeLength = m.Length.ToString(), isOpen = m.IsOpen, status = Status(m),
            remarks = m.Remarks, sceneId = m.SceneId, seats = m.Seats, memberId = m.OwnerId, versionNo = m.Ver.ToString(),
            createDate = m.Created, updateDate = m.Updated,
            participants = m.Members.Select(ById).Where(a => a != null).Select(a => new MeetingParticipant
            { meetingId = m.Id, memberId = a.Id, memberRealName = a.RealName, memberHeadImg = a.HeadImg }).ToList(),
            documents = m.Docs.Where(Files.ContainsKey).Select(id => new MeetingDocument
            { meetingId = m.Id, fileId = id, fileName = Files[id].Name, fileSize = Files[id].Size.ToString() }).ToList()
        };
    }

    public void Touch(Meeting m) { m.Ver++; m.Updated = Now(); }

    /// <summary>How many may take part in a room: its scale (a number of seats).</summary>
    public static void CheckScale(Room r, int count)
    {
        if (int.TryParse(r.Scale, out var max) && count > max) throw new Err(r.Type == "1" ? 350006 : 350005);
    }
}
