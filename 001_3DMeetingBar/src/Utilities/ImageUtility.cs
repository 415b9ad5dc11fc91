using System;
using System.Net;
using System.Net.Cache;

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
                request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.Reload);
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
    }
}
