using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services;
using Xunit;

namespace _3DMeetingBar.Tests
{
    [Collection("local")]
    public class DbCacheTests
    {
        [Fact]
        public void SettingsAreSavedPerAccountAndReadBack()
        {
            LocalDb.Fresh("13800000001");
            Assert.Null(SettingHelper.Instance.GetSettingInfo("13800000001"));
            var saved = ServicesManagers.settingInfo;
            saved.Sound = false;
            saved.LastRoomId = "room-7";
            Assert.True(SettingHelper.Instance.ModifySettingInfo(saved));

            var read = SettingHelper.Instance.GetSettingInfo("13800000001");
            Assert.False(read.Sound);
            Assert.Equal("room-7", read.LastRoomId);
            Assert.Null(SettingHelper.Instance.GetSettingInfo("13800000002"));
            Assert.True(ServicesManagers.settingInfo.Sound);
        }
    }
}
