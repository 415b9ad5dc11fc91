/*
 * String helpers for hashing and symmetric encryption. GetMd5HashStr turns a string into a
 * lowercase hex MD5 digest. Encrypt and Decrypt convert between plain text and Base64 Triple DES
 * cipher text, using UTF-8 key and IV strings. Hashing failures are caught and reported through a
 * message box, while the encryption methods let exceptions through.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using _3DMeetingBar.Styles.CustomControl.MessageBox;

namespace _3DMeetingBar.Services.Functions
{
    static class SecurityUtility
    {
        /// <summary>
        /// Returns an empty string when hashing fails; a null str throws inside the try and ends
        /// the same way.
        /// </summary>
        internal static String GetMd5HashStr(this string str)
        {
            string rs = "";
            try
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                var originalBytes = Encoding.UTF8.GetBytes(str);
                var encryptedBytes = md5.ComputeHash(originalBytes);
                md5.Clear();
                // Each byte becomes two hex digits, padded so 0x0A gives "0a" rather than "a"; the
                // 16 digest bytes give 32 characters.
                for (int i = 0; i < encryptedBytes.Length; i++)
                {
                    rs += Convert.ToString(encryptedBytes[i], 16).PadLeft(2, '0');
                }
                rs = rs.PadLeft(32, '0');
            }
            catch
            {
                // The MD5 provider throws when Windows enforces FIPS-compliant algorithms, and the
                // tip tells the user how to turn that policy off.
                ShowFipsTip();
            }
            return rs;
        }

        /// <summary>
        /// The tip has a method of its own, so the hash itself needs no WPF type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ShowFipsTip()
        {
            MessageBox.Show("启动组策略编辑器（按WIN+R，并输入gpedit.msc），点击计算机配置 - Windows设置 - 安全设置 - 本地策略 - 安全选项，并在右侧找到“系统加密：将FIPS兼容算法用于加密、哈希和签名”），将状态改为已禁用", "提示");
        }

        /// <summary>
        /// Once UTF-8 encoded, the key must be 16 or 24 bytes and the IV 8 bytes, or
        /// CreateEncryptor throws; nothing here catches it.
        /// </summary>
        internal static string Encrypt(this String sourceString, String key, String iv)
        {
            var byteArray = Encoding.UTF8.GetBytes(sourceString);
            var keyArray = Encoding.UTF8.GetBytes(key);
            var ivArray = Encoding.UTF8.GetBytes(iv);
            var tdes = new TripleDESCryptoServiceProvider();
            string rs = "";
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, tdes.CreateEncryptor(keyArray, ivArray), CryptoStreamMode.Write))
                {
                    cs.Write(byteArray, 0, byteArray.Length);
                    // Writes the final padded block; without it the last partial block would be
                    // missing from ms.
                    cs.FlushFinalBlock();
                }
                // Read after the CryptoStream is disposed, which MemoryStream.ToArray allows.
                rs = Convert.ToBase64String(ms.ToArray());
            }
            return rs;
        }

        internal static string Decrypt(this string encryptedString, string key, String iv)
        {
            // The input must be valid Base64, and the key and IV must match those given to
            // Encrypt; otherwise this line or the final block can throw.
            var byteArray = Convert.FromBase64String(encryptedString);
            var keyArray = Encoding.UTF8.GetBytes(key);
            var ivArray = Encoding.UTF8.GetBytes(iv);
            var tdes = new TripleDESCryptoServiceProvider();
            string rs = "";
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, tdes.CreateDecryptor(keyArray, ivArray), CryptoStreamMode.Write))
                {
                    cs.Write(byteArray, 0, byteArray.Length);
                    cs.FlushFinalBlock();
                }
                rs = Encoding.UTF8.GetString(ms.ToArray());
            }
            return rs;
        }
    }
}
