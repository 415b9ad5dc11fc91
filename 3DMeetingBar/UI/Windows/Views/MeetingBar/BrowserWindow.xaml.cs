/*
 * Shows a URL in a single reused window in one of three ways: as an image inside a generated HTML
 * page, as a web page in the embedded Chromium browser, or as a video in a media element with a
 * position slider. Init passes the URL and a type code to Addimage, which picks the view. For
 * images, it writes a page to an EphemeralData folder beside the executable and points the browser
 * at that file. The constructor exposes a script object so the loaded page can call back and set
 * the browser's height. Once a video opens, a one-second timer keeps the slider in step, and user
 * moves of the slider seek the player.
 */
using _3DMeetingBar.UI.Windows.ViewModels.MeetingBar;
using _3DMeetingBar.Utilities;
using CefSharp;
using CefSharp.Wpf;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.Styles.CustomControl.MessageBox;
using _3DMeetingBar.UI.Windows.Models;

namespace _3DMeetingBar.UI.Windows.Views.MeetingBar
{
    using System.Web;

    /// <summary>
    /// BrowserWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BrowserWindow : _3DMeetingBar.Styles.CustomControl.WindowBase
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static BrowserWindow m_Instance;

        /// <summary>
        /// Null until the first video opens; mediaElement_MediaOpened replaces it on each open.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// 实例化
        /// </summary>
        internal static BrowserWindow Instance
        {
            get
            {
                // Created on first access and handed to every later caller; there is no locking
                // around the check.
                if (m_Instance == null)
                {
                    m_Instance = new BrowserWindow();
                }
                return m_Instance;
            }
        }

        public BrowserWindow()
        {
            InitializeComponent();
            //设置为支持从页面调用JS构造函数创建对象
            CefSharpSettings.LegacyJavascriptBindingEnabled = true;
            // The page reaches this object under the script name "jsCallBack", and its
            // SetSizeEvent is routed to SetSizeFunc.
            jsCallBack jsCallBacks = new jsCallBack();

            // Removing before adding leaves exactly one SetSizeFunc subscription on this object.
            jsCallBacks.SetSizeEvent -= new jsCallBack.SetSizeEventHandler(this.SetSizeFunc);
            jsCallBacks.SetSizeEvent += new jsCallBack.SetSizeEventHandler(this.SetSizeFunc);
            // Registration relies on the legacy binding flag set just above.
            FileWebBrowser.RegisterJsObject("jsCallBack", jsCallBacks);
            
        }


        /// <summary>
        /// Always returns true; type defaults to 0, so a bare URL is shown as an image.
        /// </summary>
        internal bool Init(string url, int type = 0)
        {
            Addimage(url, type);

            return true;
        }

        /// <summary>
        /// 处理图片
        /// </summary>
        /// <param name="url">图片url</param>
        /// <param name="type">0图片 1网页 2视频</param>
        void Addimage(string url, int type)
        {
            // The URL is HTML-encoded before going into the img src attribute, e.g. a "&" in a
            // query string becomes "&amp;" so the generated page stays well formed.
            if (type == 0)
            {
                string body;
                string head = "<head><style>body{overflow: visible;}</style></head>";
                string src = System.Net.WebUtility.HtmlEncode(url);
                body = "<html>" + head + $"<body  style=\"width= 100% ;height= 400\">" + $"<img width= 98%; alt=\"img\" src=\"{src}\" />" + "</body></html>";
            
                // 存储图片到本地
                
                var folder = AppDomain.CurrentDomain.BaseDirectory + System.IO.Path.DirectorySeparatorChar + @"EphemeralData" + System.IO.Path.DirectorySeparatorChar;
                FileUtility.CheckPath(folder);
                // The file name is fixed and the writer does not append, so each image call
                // overwrites the previous page.
                string path = folder  + "Image.html";
                using (StreamWriter writer = new StreamWriter(path,false,Encoding.UTF8))
                {
                    writer.Write(body);
                }
                gdMediaPlayer.Visibility = Visibility.Collapsed;
                FileWebBrowser.Visibility = Visibility.Visible;
                FileWebBrowser.Address = @"file:///"+path;
            }
            else if(type == 1)
            {
                FileWebBrowser.Visibility = Visibility.Visible;
                gdMediaPlayer.Visibility = Visibility.Collapsed;
                // Type 1 hands the URL straight to the browser with no local file.
                FileWebBrowser.Address = url;
                
            }else if (type == 2)
            {
               // Type 2 swaps the browser for the player grid; any type other than 0, 1 or 2
               // leaves the window unchanged.
               FileWebBrowser.Visibility = Visibility.Collapsed;
               gdMediaPlayer.Visibility = Visibility.Visible;
               // new Uri throws for a string that is not an absolute URI.
               MediaPlayer.Source = new Uri(url);
               MediaPlayer.Play();
            }
        }

        /// <summary>
        /// Only the height from the page is applied; the width argument is ignored.
        /// </summary>
        private void SetSizeFunc(double height, double width)
        {
            FileWebBrowser.Height = height;
        }

        private void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            // The slider range is in seconds, e.g. a 90-second clip gives a range of 0 to 90.
            sliderPosition.Maximum = MediaPlayer.NaturalDuration.TimeSpan.TotalSeconds;
            // A new timer is made every time media opens; the earlier one is stopped first.
            timer?.Stop();
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += new EventHandler(timer_tick);
            // Each tick copies the player position onto the slider.
            timer.Start();
        }

        private void timer_tick(object sender, EventArgs e)
        {
            // The slider follows the player without raising ValueChanged, which would seek the
            // player to where it already is once a second.
            sliderPosition.ValueChanged -= sliderPosition_ValueChanged;
            sliderPosition.Value = MediaPlayer.Position.TotalSeconds;
            sliderPosition.ValueChanged += sliderPosition_ValueChanged;
        }
        /// <summary>
        /// Moves the player to the slider value, read as seconds.
        /// </summary>
        private void sliderPosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Runs for user drags; the timer's updates do not raise it.
            MediaPlayer.Position = TimeSpan.FromSeconds(sliderPosition.Value);
        }
    }
}
