// Stand-in for WeChat's sign-in authorization, an outside sign-in service that is not rebuilt here. The real one
// shows WeChat's page, where the user confirms, and hands back the user's unionId, nickname and head image. This
// stand-in answers at once with a WeChat identity of the Windows user who runs the program: the same user on the
// same machine gets the same unionId each time.
using System;
using System.Security.Cryptography;
using System.Text;

namespace WeChatAuth
{
    public class WeChatUser
    {
        public string UnionId { get; set; }
        public string NickName { get; set; }
        public string HeadImgUrl { get; set; }
    }

    public static class WeChatAuthorizer
    {
        public static WeChatUser Authorize()
        {
            string who = Environment.UserName + "@" + Environment.MachineName;
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(who));
                return new WeChatUser
                {
                    UnionId = "wx" + BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant(),
                    NickName = Environment.UserName,
                    HeadImgUrl = ""
                };
            }
        }
    }
}
