/*
 * Manages a single 3D window and the background thread that runs the engine in it. Open3dWindow
 * starts the thread the first time and shows a MeetingRoomWindow. The thread waits on
 * TdThreadResetEvent, creates the engine from TdWindowPtr, the size and the stored keys, then
 * polls every 20 ms until a close is requested, shuts the engine down and posts CloseTdWindow to
 * the UI thread. Opening while a window exists saves the request in m_PendingOpen, which runs
 * after that window closes. State is read and written from both threads.
 */
using System;
using System.Threading;
using System.Windows;
using _3DMeetingBar.Services;
using _3DMeetingBar.UI.Windows.Views.MeetingBar;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI
{
    /// <summary>
    /// 3D窗口和3D引擎线程的管理: 同一时间只有一个3D窗口, 引擎在自己的线程上运行
    /// </summary>
    internal class UiManager
    {
        private static UiManager m_Instance;
        internal static UiManager Instance
        {
            get
            {
                // Created on first access and reused after that.
                if (m_Instance == null)
                {
                    m_Instance = new UiManager();
                }
                return m_Instance;
            }
        }

        internal delegate void CloseTdWindowEventHandler();

        /// <summary>
        /// 引擎停下后关闭3D窗口(3D窗口订阅)
        /// </summary>
        internal CloseTdWindowEventHandler CloseTdWindowEvent;

        /// <summary>
        /// 3D引擎
        /// </summary>
        internal Engine3D.I3dInterface m_3dInterface = new Engine3D.StandInEngine();

        /// <summary>
        /// 当前的3D窗口
        /// </summary>
        internal Window Current3dWindow { get; set; }

        /// <summary>
        /// 引擎状态, 窗口关闭时设为 StartCloseWindow
        /// </summary>
        internal TdState State { get; set; } = TdState.Stop;

        /// <summary>
        /// 引擎绘制的窗口和大小(像素), 窗口加载后设置
        /// </summary>
        internal IntPtr TdWindowPtr { get; set; }
        internal uint TdWindowWidth { get; set; }
        internal uint TdWindowHeight { get; set; }

        /// <summary>
        /// 窗口准备好后通知引擎线程启动引擎
        /// </summary>
        internal EventWaitHandle TdThreadResetEvent { get; private set; } = new AutoResetEvent(false);

        private Thread m_TdThread;
        /// <summary>
        /// volatile so the engine thread sees a stop set from another thread.
        /// </summary>
        private volatile bool m_StopThread;
        private string m_MemberKey;
        private string m_RoomKey;
        /// <summary>
        /// 关闭当前3D窗口后再打开的窗口
        /// </summary>
        private Action m_PendingOpen;

        private UiManager()
        {
        }

        /// <summary>
        /// 打开3D窗口: 会议室(key 为会议室key)、设置3D形象(key 为成员key)、3D体验(key 为场景ID)。已有3D窗口时先关闭它
        /// </summary>
        internal void Open3dWindow(TdWindowType type, string key, string p3 = null, string p4 = null)
        {
            // m_TdThread is null at first and again after Stop3dThread, so a new background thread
            // is started in both cases.
            if (m_TdThread == null)
            {
                m_StopThread = false;
                m_TdThread = new Thread(TdThreadProc) { IsBackground = true, Name = "3D" };
                m_TdThread.Start();
            }
            // With State Stop there is no engine to wait for. The window is closed at once with
            // CloseTdWindowEvent cleared, so its subscriber does not run, and the pending open is
            // tried straight away. With Running, the state change makes the engine thread shut
            // down and later call CloseTdWindow. In any other state the request just waits for the
            // next CloseTdWindow.
            if (Current3dWindow != null)
            {
                m_PendingOpen = () => Open3dWindow(type, key, p3, p4);
                if (State == TdState.Stop)
                {
                    // 引擎未运行, 直接关闭
                    CloseTdWindowEvent = null;
                    Current3dWindow.Close();
                    RunPendingOpen();
                }
                else if (State == TdState.Running)
                {
                    State = TdState.StartCloseWindow;
                }
                return;
            }
            // For SetTdImage, key is the member key and there is no room key. For other types the
            // member key comes from ServicesManagers.memberKey and key is the room key.
            m_MemberKey = type == TdWindowType.SetTdImage ? key : ServicesManagers.memberKey;
            m_RoomKey = type == TdWindowType.SetTdImage ? null : key;
            var window = new MeetingRoomWindow(type, key, false);
            window.Show();
        }

        private void RunPendingOpen()
        {
            // The field is cleared before the call, so a new pending request saved by the reopened
            // Open3dWindow is not wiped afterwards.
            var open = m_PendingOpen;
            m_PendingOpen = null;
            // If a 3D window still exists at this point, the saved request is dropped.
            if (open != null && Current3dWindow == null)
                open();
        }

        /// <summary>
        /// 引擎线程: 等窗口准备好 → 创建引擎 → 运行到窗口要求关闭 → 关闭引擎 → 关闭窗口
        /// </summary>
        private void TdThreadProc()
        {
            while (!m_StopThread)
            {
                // Wakes once per Set: either the window's readiness signal or Stop3dThread.
                TdThreadResetEvent.WaitOne();
                if (m_StopThread) break;
                State = TdState.Init;
                // On failure the thread does not wait for a close. The window is closed on the UI
                // thread, a message is shown, and the loop goes back to waiting.
                if (!m_3dInterface.Create(TdWindowPtr, TdWindowWidth, TdWindowHeight, m_MemberKey, m_RoomKey))
                {
                    State = TdState.CreateFail;
                    InvokeOnUi(() =>
                    {
                        State = TdState.Stop;
                        CloseTdWindow();
                        MessageBox.Show("3D场景加载失败", "提示");
                    });
                    continue;
                }
                State = TdState.Running;
                // 窗口在引擎启动前已关闭时也停下
                while (!m_StopThread && State != TdState.StartCloseWindow && Current3dWindow != null)
                {
                    Thread.Sleep(20);
                }
                State = TdState.ClosingWindow;
                m_3dInterface.Shutdown();
                State = TdState.Stop;
                // BeginInvoke is asynchronous, so the engine thread goes back to waiting without
                // waiting for the window to close.
                InvokeOnUi(CloseTdWindow);
            }
        }

        /// <summary>
        /// 关闭3D窗口(引擎已停), 然后打开等待中的窗口
        /// </summary>
        private void CloseTdWindow()
        {
            var close = CloseTdWindowEvent;
            CloseTdWindowEvent = null;
            close?.Invoke();
            RunPendingOpen();
        }

        private static void InvokeOnUi(Action action)
        {
            var app = Application.Current;
            // Once the application is gone or shutting down, the action is dropped: the window is
            // not closed here and no pending open runs.
            if (app != null && !app.Dispatcher.HasShutdownStarted)
                app.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// 程序退出时结束引擎线程
        /// </summary>
        internal void Stop3dThread()
        {
            // Setting the flag before Set lets the woken thread see it and leave. A thread still
            // in the polling loop exits at its next 20 ms check, shuts the engine down and posts
            // the close. The field is cleared without waiting for the thread to end.
            m_StopThread = true;
            TdThreadResetEvent.Set();
            m_TdThread = null;
        }
    }
}
