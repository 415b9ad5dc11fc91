/*
 * Shows a modal prompt and returns the clicked button, from any thread. A call made off the UI
 * thread is passed synchronously to the application's dispatcher. On the UI thread, a
 * MessageBoxWindow is owned by the active visible window, or else the visible main window, and
 * shown with ShowDialog, and its Result is returned. If there is no application, shutdown has
 * begun, the thread is not STA, or ShowDialog throws InvalidOperationException, the system message
 * box is shown instead with the same text, caption and buttons.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;

namespace _3DMeetingBar.Styles.CustomControl.MessageBox
{
    /// <summary>
    /// 提示框：在当前活动窗口之上显示模态提示框，返回所点的按钮；不点按钮直接关闭返回 Cancel。
    /// </summary>
    public static class MessageBox
    {
        /// <summary>
        /// Shorthand for an empty caption and a single OK button.
        /// </summary>
        public static MessageBoxResult Show(string text)
        {
            return Show(text, string.Empty, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button)
        {
            Application app = Application.Current;
            // Dispatcher.Invoke blocks the calling thread until the UI thread returns the result.
            // The nested call then passes CheckAccess and reaches the window path. Once shutdown
            // has started, no marshalling is done, and the next check sends the call to the system
            // box.
            if (app != null && !app.Dispatcher.HasShutdownStarted && !app.Dispatcher.CheckAccess())
            {
                return (MessageBoxResult)app.Dispatcher.Invoke(new Func<MessageBoxResult>(() => Show(text, caption, button)));
            }
            if (app == null || app.Dispatcher.HasShutdownStarted || Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                // 没有可用的界面线程（尚未创建应用程序、已退出或不是 STA 线程）时用系统提示框。
                return global::System.Windows.MessageBox.Show(text, caption, button);
            }
            MessageBoxWindow box = new MessageBoxWindow(text, caption, button);
            // When no window qualifies, Owner stays unset and the box keeps the CenterScreen
            // placement set in its constructor.
            Window owner = app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w.IsVisible)
                ?? (app.MainWindow != null && app.MainWindow.IsVisible ? app.MainWindow : null);
            if (owner != null)
            {
                box.Owner = owner;
                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            try
            {
                box.ShowDialog();
            }
            catch (InvalidOperationException)
            {
                // 应用程序正在退出时不能再显示新窗口，改用系统提示框。
                return global::System.Windows.MessageBox.Show(text, caption, button);
            }
            // Cancel unless one of the buttons was clicked.
            return box.Result;
        }
    }
}
