/*
 * Builds and sends a multipart/form-data POST. GetMultipartFormData turns the parameters into one
 * body, and MultipartFormDataPost creates the request, adds the timestamp, token and versionid
 * headers and writes the body. The request is returned unread, so the caller must call GetResponse
 * to finish the upload and get the reply.
 */
using _3DMeetingBar.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace _3DMeetingBar.Utilities
{
    /// <summary>
    /// multipart/form-data 上传; 返回已写好请求体的请求, 由调用方取响应
    /// </summary>
    internal static class FormUpload
    {
        /// <summary>
        /// A file part: its raw bytes, the file name sent in the part header, and an optional
        /// content type.
        /// </summary>
        public class FileParameter
        {
            public byte[] File { get; set; }
            public string FileName { get; set; }
            public string ContentType { get; set; }

            public FileParameter(byte[] file, string fileName, string contentType)
            {
                File = file;
                FileName = fileName;
                ContentType = contentType;
            }
        }

        public static HttpWebRequest MultipartFormDataPost(string postUrl, string userAgent, Dictionary<string, object> postParameters)
        {
            // A fresh GUID boundary makes it unlikely that the boundary appears inside the
            // uploaded data.
            string boundary = "----------" + Guid.NewGuid().ToString("N");
            // The body is built first so its exact length can be set as ContentLength before
            // anything is written.
            byte[] formData = GetMultipartFormData(postParameters, boundary);

            var request = (HttpWebRequest)WebRequest.Create(postUrl);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.UserAgent = userAgent;
            request.ContentLength = formData.Length;
            // 与其他接口相同的请求头, 服务器据此识别上传者
            request.Headers["timestamp"] = TimeUtility.ToAllTicks(DateTime.Now).ToString();
            // Without a login, an empty token is sent.
            request.Headers["token"] = ServicesManagers.loginInfo != null ? ServicesManagers.loginInfo.token : "";
            request.Headers["versionid"] = "1.0.0";

            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(formData, 0, formData.Length);
            }
            return request;
        }

        private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
        {
            var encoding = Encoding.UTF8;
            using (var stream = new MemoryStream())
            {
                foreach (var param in postParameters)
                {
                    string header;
                    var file = param.Value as FileParameter;
                    if (file != null)
                    {
                        // A missing content type is sent as application/octet-stream.
                        header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n",
                            boundary, param.Key, file.FileName, file.ContentType ?? "application/octet-stream");
                        // GetByteCount is used because names with Chinese characters take more
                        // bytes than characters in UTF-8.
                        stream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));
                        stream.Write(file.File, 0, file.File.Length);
                    }
                    else
                    {
                        // Other values go through string.Format, so a null value becomes an empty
                        // string; e.g. key name and value abc give --B, the disposition line, a
                        // blank line, then abc.
                        header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
                            boundary, param.Key, param.Value);
                        stream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));
                    }
                    stream.Write(encoding.GetBytes("\r\n"), 0, 2);
                }
                // The closing boundary carries two trailing dashes to end the body.
                string footer = "--" + boundary + "--\r\n";
                stream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));
                return stream.ToArray();
            }
        }
    }
}
