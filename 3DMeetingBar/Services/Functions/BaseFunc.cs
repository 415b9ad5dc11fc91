/*
 * Sends HTTP requests to one configured server and deserializes each JSON reply into a
 * RestRequest<T>. A static constructor reads the server address and builds a shared RestSharp
 * client, but only when the machine reports a network connection. Every request method first
 * rechecks connectivity. When offline or without a client, it retries that setup and returns null,
 * a null handle or false instead of sending. BuildHead supplies the timestamp and token headers,
 * and the GET, POST and upload methods differ in how they attach parameters and whether they block
 * or report through a RequestEventHandler callback.
 */
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Configuration;
using RestSharp;

namespace _3DMeetingBar.Services.Functions
{
    /// <summary>
    /// The request methods are protected instance methods, but the client, the address and the
    /// connectivity check are static, so every instance and subclass shares them.
    /// </summary>
    class BaseFunc
    {
        /// <summary>
        /// Stays null if the machine was offline when setup last ran; only CreateConnected assigns
        /// it.
        /// </summary>
        protected static RestClient m_Client;

        /// <summary>
        /// Null until CreateConnected has run while connected; the upload methods build their URLs
        /// from it directly.
        /// </summary>
        internal static String ServerUrl;

        /// <summary>
        /// Receives a RestRequest&lt;T&gt; or null as a plain object, so the handler has to cast
        /// it.
        /// </summary>
        internal delegate void RequestEventHandler(object obj);

        /// <summary>
        /// 是否连接网络
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int connectionDescription, int reservedValue);

        /// <summary>
        /// Runs once, on first use of the type; if the machine is offline then, both ServerUrl and
        /// m_Client stay null until a later request retries.
        /// </summary>
        static BaseFunc()
        {
            CreateConnected();
        }
        /// <summary>
        /// Each successful run re-reads the setting and replaces m_Client with a new client; while
        /// offline it changes nothing.
        /// </summary>
        private static void CreateConnected()
        {
            if (IsConnected())
            {
                ServerUrl = ConfigurationManager.AppSettings["ServerUrl"];
                // A missing or blank ServerUrl setting falls back to the built-in address.
                if (String.IsNullOrWhiteSpace(ServerUrl))
                {
                    ServerUrl = "http://api.meetingbar.example";
                }
                m_Client = new RestClient(ServerUrl);
            }
        }

        /// <summary>
        /// Every request calls this, so ServicesManagers.IsConnected always reflects the latest
        /// check; the connection-description flags are discarded.
        /// </summary>
        private static Boolean IsConnected()
        {
            Int32 desc = 0;
            bool isConnect = InternetGetConnectedState(out desc, 0);
            ServicesManagers.IsConnected = isConnect;
            return isConnect;
        }

        /// <summary>
        /// 建立网络请求头
        /// </summary>
        private void BuildHead(RestRequest request, Boolean isLogin = true)
        {
            // Headers are added on every call, and the timestamp comes from local time.
            String timestamp = Utilities.TimeUtility.ToAllTicks(DateTime.Now).ToString();
            request.AddHeader("timestamp", timestamp);
            // The token header is always present: it is empty when isLogin is false or nobody is
            // logged in.
            if (isLogin && ServicesManagers.loginInfo != null)
                request.AddHeader("token", ServicesManagers.loginInfo.token);
            else
                request.AddHeader("token", "");
            request.AddHeader("versionid", "1.0.0");
        }

        #region "Get"

        /// <summary>
        /// 请求Get接口
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="map">参数值</param>
        protected RestRequest<T> DoGetJson<T>(String url, Dictionary<String, String> map, Boolean makeHead = true)
        {
            RestRequest<T> returnValue = null;

            // Example: the program starts offline, so m_Client is null; the network returns, and
            // the first call takes the else branch, builds the client and still returns null; only
            // the next call is sent.
            if (IsConnected() && m_Client != null)
            {
                var request = new RestRequest(url, Method.GET);
                // With makeHead false no headers are sent at all, unlike DoPostJson(url, bean),
                // where false still sends them with an empty token.
                if (makeHead)
                    BuildHead(request);
                // map is enumerated without a null check, so callers pass an empty dictionary when
                // there are no parameters.
                foreach (String key in map.Keys)
                {
                    request.AddQueryParameter(key, map[key]);
                }
                IRestResponse restResponse = m_Client.Execute(request);
                returnValue = JsonConvert.DeserializeObject<RestRequest<T>>(restResponse.Content);
            }
            else
            {
                CreateConnected();
            }

            return returnValue;
        }

        /// <summary>
        /// 请求Get接口
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="map">参数值</param>
        /// <param name="callBack">回调函数</param>
        protected RestRequestAsyncHandle DoGetJsonAsync<T>(String url, Dictionary<String, String> map, RequestEventHandler callBack, Boolean makeHead = true)
        {
            if (IsConnected() && m_Client != null)
            {
                var request = new RestRequest(url, Method.GET);
                if (makeHead)
                    BuildHead(request);
                foreach (String key in map.Keys)
                {
                    request.AddQueryParameter(key, map[key]);
                }
                // The request is given up after 3000 milliseconds.
                request.Timeout = 3000;
                return m_Client.ExecuteAsync(request, (ar) =>
                {
                    // The callback runs only when the reply has content, so after a timeout or
                    // failed connection it is never called and the caller only holds the handle.
                    if (ar != null && !String.IsNullOrWhiteSpace(ar.Content))
                    {
                        RestRequest<T> result = JsonConvert.DeserializeObject<RestRequest<T>>(ar.Content);
                        callBack.Invoke(result);
                    }

                });
            }
            else
            {
                CreateConnected();
            }

            // Null here means nothing was sent, as distinct from a handle for a request in flight.
            return null;
        }

        /// <summary>
        /// 请求Get接口(不需要对请求报文中转JSON)
        /// </summary>
        /// <param name="url">地址</param>
        protected RestRequest<T> DoGetJson<T>(String url)
        {
            RestRequest<T> returnValue = null;

            if (IsConnected() && m_Client != null)
            {
                var request = new RestRequest(url, Method.GET);
                // Headers are always added, including the login token when one exists.
                BuildHead(request);
                IRestResponse restResponse = m_Client.Execute(request);
                returnValue = JsonConvert.DeserializeObject<RestRequest<T>>(restResponse.Content);
            }
            else
            {
                CreateConnected();
            }

            return returnValue;
        }

        /// <summary>
        /// 请求Get接口(不需要对请求报文中转JSON)
        /// </summary>
        /// <param name="url">地址</param>
        protected RestRequestAsyncHandle DoGetJsonAsync<T>(String url, RequestEventHandler callBack)
        {
            if (IsConnected() && m_Client != null)
            {
                var request = new RestRequest(url, Method.GET);
                BuildHead(request);
                request.Timeout = 3000;
                // Unlike the overload above, this one checks no content before deserializing and
                // invoking the callback.
                return m_Client.ExecuteAsync(request, (ar) =>
                {
                    RestRequest<T> result = JsonConvert.DeserializeObject<RestRequest<T>>(ar.Content);

                    callBack.Invoke(result);
                });
            }
            else
            {
                CreateConnected();
            }

            return null;
        }

        /// <summary>
        /// 请求Get接口
        /// </summary>
        /// <param name="url">地址</param>
        protected RestRequest<T> DoGetJson<T>(String url, Object bean,Boolean isLogin=true)
        {
            RestRequest<T> returnValue = null;

            if (IsConnected() && m_Client != null)
            {
                // Example: a bean with Page = 2 and Name = null gives the query parameters Page=2
                // and Name= with an empty value, because Convert.ToString turns null into an empty
                // string.
                var request = new RestRequest(url, Method.GET);
                // With isLogin false the token header is still sent, but empty.
                BuildHead(request,isLogin);
                // HttpWebRequest refuses a body on GET, so the object's values are sent as the query.
                foreach (var property in bean.GetType().GetProperties())
                    request.AddQueryParameter(property.Name, Convert.ToString(property.GetValue(bean, null)));
                IRestResponse restResponse = m_Client.Execute(request);
                returnValue = JsonConvert.DeserializeObject<RestRequest<T>>(restResponse.Content);
            }
            else
            {
                CreateConnected();
            }

            return returnValue;
        }

        #endregion "Get"

        #region "Post"

        protected RestRequest<T> DoPostJson<T>(String url, Object bean, Boolean makeHead = true)
        {
            RestRequest<T> returnValue = null;

            if (IsConnected() && m_Client != null)
            {
                var request = new RestRequest(url, Method.POST);
                // makeHead is passed as isLogin, so headers are always added and false only
                // empties the token.
                BuildHead(request, makeHead);
                // RestSharp serializes the object into the JSON request body.
                request.AddJsonBody(bean);
                request.Timeout = 3000;
                IRestResponse restResponse = m_Client.Execute(request);
                String content = restResponse.Content;
                try
                {
                    // A reply that is not valid JSON for RestRequest<T> gives null, just as when
                    // offline.
                    returnValue = JsonConvert.DeserializeObject<RestRequest<T>>(content);
                }
                catch
                {
                    returnValue = null;
                }
            }
            else
            {
                CreateConnected();
            }

            return returnValue;
        }

        #endregion "Post"

        /// <summary>
        /// 上传文件
        /// </summary>
        protected RestRequest<T> UpdateFile<T>(String url, String filePath)
        {
            RestRequest<T> returnValue = null;
            // Unlike the RestSharp methods, this one does not need m_Client; it only needs
            // ServerUrl.
            if (IsConnected())
            {
                // Started offline, the address is read once the network is back.
                if (ServerUrl == null) CreateConnected();
                Byte[] fileValue;
                // The whole file is read into memory before sending, and a missing or locked file
                // throws to the caller because this code sits outside the try.
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    fileValue = new Byte[fs.Length];
                    fs.Read(fileValue, 0, fileValue.Length);
                }

                var formData = new Dictionary<String, Object>();
                formData.Add("file", new FormUpload.FileParameter(fileValue, Path.GetFileName(filePath), "application/octet-stream"));

                // The URL is joined by plain concatenation, so ServerUrl with no trailing slash
                // and url "file/upload" give ServerUrl/file/upload; a leading slash on url would
                // double it.
                var uri = ServerUrl + "/" + url;
                var contentType = "pc";

                // An error status or a failed connection throws: the caller then gets null, as for
                // no reply.
                try
                {
                    // BuildHead is not called on this path, so no timestamp or token header is
                    // added here.
                    HttpWebRequest request = FormUpload.MultipartFormDataPost(uri, contentType, formData);

                    WebResponse response = request.GetResponse();
                    String responseJson;
                    using (Stream stream = response.GetResponseStream())
                    {
                        var streamReader = new StreamReader(response.GetResponseStream());
                        responseJson = streamReader.ReadToEnd();
                        streamReader.Close();
                        streamReader.Dispose();
                    }

                    // The response is closed only after deserializing succeeds.
                    returnValue = JsonConvert.DeserializeObject<RestRequest<T>>(responseJson);
                    response.Close();
                }
                catch (WebException ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            else
            {
                CreateConnected();
            }

            return returnValue;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        protected Boolean UpdateFileAsync<T>(String url, String filePath, RequestEventHandler callBack)
        {
            // The return value says only whether the upload was started; the result arrives later
            // through callBack.
            if (IsConnected())
            {
                // Started offline, the address is read once the network is back.
                if (ServerUrl == null) CreateConnected();
                Byte[] fileValue;
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    fileValue = new Byte[fs.Length];
                    fs.Read(fileValue, 0, fileValue.Length);
                }

                var formData = new Dictionary<String, Object>();
                formData.Add("file", new FormUpload.FileParameter(fileValue, Path.GetFileName(filePath), "application/octet-stream"));

                var uri = ServerUrl + "/" + url;
                var contentType = "pc";

                // The request and its body are prepared synchronously, so errors while preparing
                // them reach the caller, not the callback.
                HttpWebRequest request = FormUpload.MultipartFormDataPost(uri, contentType, formData);

                // Runs when the response arrives, not on the calling thread.
                request.BeginGetResponse((ar) =>
                {
                    // An error status or a failed connection throws here, on a pool thread: the
                    // callback then gets null, as for no reply.
                    RestRequest<T> returnValue = null;
                    try
                    {
                        WebResponse response = request.EndGetResponse(ar);
                        String responseJson;
                        using (Stream stream = response.GetResponseStream())
                        {
                            var streamReader = new StreamReader(response.GetResponseStream());
                            responseJson = streamReader.ReadToEnd();
                            streamReader.Close();
                            streamReader.Dispose();
                        }

                        returnValue = JsonConvert.DeserializeObject<RestRequest<T>>(responseJson);
                        response.Close();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }

                    // The callback is called exactly once per started upload, with null on any
                    // failure.
                    callBack.Invoke(returnValue);
                }, null);
                // True means the request was started, not that the server accepted it.
                return true;
            }
            else
            {
                CreateConnected();
                return false;
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        protected RestRequestAsyncHandle UpdateAsync<T>(String url, String filePath, RequestEventHandler callBack, Boolean makeHead = true)
        {
            // A missing file or a null ServerUrl is not checked here.
            if (IsConnected())
            {
                // Started offline, the address is read once the network is back.
                if (ServerUrl == null) CreateConnected();
                var request = new RestRequest(url, Method.POST);
                if (makeHead)
                    BuildHead(request);
                // The form part is named after the file's name, and RestSharp reads the content
                // from the path.
                request.AddFile(System.IO.Path.GetFileName(filePath), filePath);
                // The timeout is 300000 milliseconds (five minutes), against 3000 for the short
                // JSON calls.
                request.Timeout = 300000;

                // A separate client per call is used instead of m_Client, so the upload does not
                // depend on the shared client existing.
                var restClient = new RestClient(ServerUrl);
                try
                {
                    return restClient.ExecuteAsync(request, (ar) =>
                    {
                        // Empty content, as after a timeout, still reaches the callback as null,
                        // so the callback always runs once.
                        if (ar != null && !String.IsNullOrWhiteSpace(ar.Content))
                        {
                            RestRequest<T> result = JsonConvert.DeserializeObject<RestRequest<T>>(ar.Content);
                            callBack.Invoke(result);
                        }
                        else
                            callBack.Invoke(null);
                    });
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return null;
                }
            }
            else
            {
                CreateConnected();
                return null;
            }
        }

        /// <summary>
        /// A null param is allowed and sends a POST with no fields.
        /// </summary>
        protected RestRequest<T> DoPostJson<T>(String url, Dictionary<String, String> param, Boolean makeHead = true)
        {
            RestRequest<T> returnValue = null;

            if (IsConnected() && m_Client != null)
            {
                RestRequest request = new RestRequest(url, Method.POST);
                if (param != null)
                {
                    foreach (var item in param)
                    {
                        // On a POST without a JSON body, RestSharp sends these as form-encoded
                        // fields.
                        request.AddParameter(item.Key, item.Value);
                    }
                }
                // Headers are added after the fields; the order does not matter because they go in
                // different parts of the request.
                BuildHead(request, makeHead);
                IRestResponse restResponse = m_Client.Execute(request);
                returnValue = JsonConvert.DeserializeObject<RestRequest<T>>(restResponse.Content);
            }
            else
            {
                CreateConnected();
            }

            return returnValue;
        }

        /// <summary>
        /// 请求Post接口(不需要对请求报文中转JSON)
        /// </summary>
        /// <param name="url">地址</param>
        protected RestRequest<T> DoPostJsonNoParame<T>(String url)
        {
            RestRequest<T> returnValue = null;

            if (IsConnected() && m_Client != null)
            {
                // Only the headers are sent; the body is empty.
                var request = new RestRequest(url, Method.POST);
                BuildHead(request);
                IRestResponse restResponse = m_Client.Execute(request);
                returnValue = JsonConvert.DeserializeObject<RestRequest<T>>(restResponse.Content);
            }
            else
            {
                CreateConnected();
            }

            return returnValue;
        }
    }
}
