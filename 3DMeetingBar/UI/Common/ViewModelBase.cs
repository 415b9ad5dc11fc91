/*
 * Base of the view models and list items. It raises PropertyChanged by name, runs actions on a
 * given synchronization context, and maps a server reply to null on success or to a message to
 * show.
 */
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services.Entities.Common;
using System;
using System.ComponentModel;
using System.Threading;

namespace _3DMeetingBar.UI.Common
{
    /// <summary>
    /// 视图模型基类
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Safe with no subscribers; the name must match the property exactly for bindings to
            // update.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 在界面线程(context, 创建视图模型时的同步上下文)上执行; 没有 context 时(测试)直接执行
        /// </summary>
        protected static void RunOnUi(SynchronizationContext context, Action action)
        {
            // Send blocks until the action has run on the context's thread. A null context, or the
            // context already current on this thread, runs the action directly on the caller.
            if (context != null && context != SynchronizationContext.Current)
                context.Send(it => action(), null);
            else
                action();
        }

        /// <summary>
        /// 服务器返回的提示: 成功为 null, 无返回为断线, 否则为错误码的说明
        /// </summary>
        internal static string ReplyError<T>(RestRequest<T> reply)
        {
            // A null reply reads as a lost connection. Any Head.Code other than 200 is described
            // by Common_Return_ErrorHelper.
            if (reply == null)
                return "与服务器失去连接。";
            if (reply.Head.Code != 200)
                return Common_Return_ErrorHelper.GetErrorMessage(reply.Head);
            return null;
        }
    }
}
