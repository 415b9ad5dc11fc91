/*
 * Turns a user close into a hide by cancelling Closing, so the same window instance can be shown
 * again later. The window is left to close normally when a Closing handler has already cancelled,
 * when Application.Current is null, or when dispatcher shutdown has started.
 */
using System.ComponentModel;
using System.Windows;

namespace _3DMeetingBar.Styles.CustomControl
{
    /// <summary>
    /// 窗口基类：关闭时隐藏窗口，以便同一个窗口之后可以再次显示。
    /// 应用程序退出时照常关闭（WPF 在应用程序退出和所有者窗口关闭时关闭窗口，不理会取消）。
    /// </summary>
    public class WindowBase : Window
    {
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base call runs first so that Closing subscribers can set Cancel before the hide
            // decision.
            base.OnClosing(e);
            if (e.Cancel)
            {
                return;
            }
            Application app = Application.Current;
            if (app == null || app.Dispatcher.HasShutdownStarted)
            {
                return;
            }
            Hide();
            e.Cancel = true;
        }
    }
}
