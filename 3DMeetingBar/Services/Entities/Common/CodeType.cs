/*
 * Groups six named string codes as static fields, so callers can pick one by name instead of
 * repeating its literal text.
 */
namespace _3DMeetingBar.Services.Entities.Common
{
    public class CodeType
    {
        public static string REGISTER = "TYPE_REGIST";
        public static string CHANGE_MOBILE = "TYPE_UPDATE_MOBILE";
        public static string FORGET_PASSWORD_API = "TYPE_FORGET_PASSWORD";
        public static string UPDATA_PASSWORD_WX = "TYPE_RESET_PASSWORD";
        public static string BINDING_WECHAT = "TYPE_BIND_WEIXIN";
        public static string BINDING_MOBILE = "TYPE_BIND_MOBILE";
    }
}
