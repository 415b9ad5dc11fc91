/*
 * Image helpers: one refreshes a cached avatar by downloading it again, and one makes QR code PNGs
 * with QRCoder.
 */
using System;
using System.Net;
using System.Net.Cache;
using QRCoder;

namespace _3DMeetingBar.Utilities
{
    internal static class ImageUtility
    {
        /// <summary>
        /// 头像地址有变化时, 重新下载该图片, 刷新本地(系统 Internet)缓存, 以后显示的是新图
        /// </summary>
        public static void ModifyHeadImg(string url)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                // Reload makes the request skip the cache and store the fresh response in it.
                request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.Reload);
                // The download runs asynchronously and the method returns at once; all errors,
                // from a bad url to a failed download, are swallowed.
                request.BeginGetResponse(ar =>
                {
                    try
                    {
                        using (var response = request.EndGetResponse(ar))
                        using (var stream = response.GetResponseStream())
                            stream.CopyTo(System.IO.Stream.Null);
                    }
                    catch (Exception)
                    {
                    }
                }, null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 文字(地址)的二维码图片(PNG)
        /// </summary>
        public static byte[] QrCodePng(string text)
        {
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q))
                return new PngByteQRCode(data).GetGraphic(8);
        }
    }
}
