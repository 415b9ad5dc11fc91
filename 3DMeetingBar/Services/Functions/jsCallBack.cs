/*
 * Moves each setSize(height, width) call onto the WPF UI thread with
 * Application.Current.Dispatcher.Invoke, then raises SetSizeEvent there for subscribers.
 */
using System.Windows;

namespace _3DMeetingBar.Services.Functions
{
    public class jsCallBack
    {
        internal delegate void SetSizeEventHandler(double height, double width);
        internal event SetSizeEventHandler SetSizeEvent;

        public void setSize(double height,double width)
        {
            Application.Current.Dispatcher.Invoke(() => { SetSizeFunc(height, width); });
        }
        void SetSizeFunc(double height, double width)
        {
            SetSizeEvent?.Invoke(height, width);
        }
    }
}
