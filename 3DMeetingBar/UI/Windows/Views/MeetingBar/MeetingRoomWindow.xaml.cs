/*
 * Hosts the native 3D view inside a WPF window and forwards keyboard, text, mouse and resize input
 * to UiManager.Instance.m_3dInterface only while UiManager reports the Running state. On load in
 * the Stop state it sizes the window to a fixed aspect ratio and publishes its handle and pixel
 * surface size to UiManager. Unless it replaces another window, it then signals
 * TdThreadResetEvent. Size changes and the end of a drag-resize keep width and height near that
 * ratio, and each accepted size reaches the renderer in device pixels. Closing while running is
 * cancelled and turned into a state change; Closed undoes every subscription.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using _3DMeetingBar.UI.Windows.ViewModels.MeetingBar;
using _3DMeetingBar.Utilities;
using System.ComponentModel;
using System.Text;

namespace _3DMeetingBar.UI.Windows.Views.MeetingBar
{
    /// <summary>
    /// MeetingRoomWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingRoomWindow : Window
    {
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", CharSet = CharSet.Auto,
            ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern int GetKeyboardState(byte[] pbKeyState);

        internal MeetingRoomWindowVm Vm { get; set; }

        /// <summary>
        /// When true, Loaded does not set TdThreadResetEvent; the value comes from the constructor.
        /// </summary>
        private bool m_IsChangingWindow;

        /// <summary>
        /// Windows message sent when the user finishes moving or resizing the window; WinProc
        /// reacts to it.
        /// </summary>
        public const int WM_EXITSIZEMOVE = 0x232;

        private bool IsRevolve { get; set; }

        /// <summary>
        /// Window size recorded at load and after each drag-resize adjustment. WinProc compares
        /// Height with it to tell whether the width or the height edge was dragged.
        /// </summary>
        private double m_LastHeight;

        private double m_LastWidth;

        /// <summary>
        /// Width divided by height to keep. It stays 0 until Loaded runs in the Stop state, which
        /// is why WinProc checks it before dividing.
        /// </summary>
        private double m_InnerAspectRatio;

        /// <summary>
        /// Size of MainGrid in device pixels, computed by GetSize and passed to UiManager and
        /// ResizeView.
        /// </summary>
        private int surfWidth;

        private int surfHeight;

        public MeetingRoomWindow(TdWindowType type, string meetingId, bool isChangingWindow)
        {
            this.InitializeComponent();

            this.Vm = new MeetingRoomWindowVm();
            this.DataContext = this.Vm;

            this.Vm.Type = type;
            this.Vm.MeetingId = meetingId;
            this.m_IsChangingWindow = isChangingWindow;

            // SourceInitialized fires before Loaded, so the message hook is in place before any
            // resize drag can end.
            this.SourceInitialized += this.MeetingRoomWindow_SourceInitialized;

            this.Loaded += this.MeetingRoomWindow_Loaded;
            this.Closing += this.MeetingRoomWindow_Closing;

            this.Activated += this.MeetingRoomWindow_Activated;
            this.Deactivated += this.MeetingRoomWindow_Deactivated;

            this.SizeChanged += this.MeetingRoomWindow_SizeChanged;

            //#鼠标滚轮控制视角远近
            this.PreviewKeyDown += this.MeetingRoomWindow_PreviewKeyDown;
            this.PreviewKeyUp += this.MeetingRoomWindow_PreviewKeyUp;
            //+鼠标左键控制镜头视角的左右上下移动
            this.PreviewMouseLeftButtonDown += this.MeetingRoomWindow_PreviewMouseLeftButtonDown;
            this.PreviewMouseLeftButtonUp += this.MeetingRoomWindow_PreviewMouseLeftButtonUp;
            //+鼠标右键控制镜头视角的旋转
            this.PreviewMouseRightButtonDown += this.MeetingRoomWindow_PreviewMouseRightButtonDown;
            this.PreviewMouseRightButtonUp += this.MeetingRoomWindow_PreviewMouseRightButtonUp;
            //滚轮事件
            this.PreviewMouseWheel += this.MeetingRoomWindow_PreviewMouseWheel;
            this.PreviewMouseMove += this.MeetingRoomWindow_PreviewMouseMove;
            this.PreviewTextInput += this.MeetingRoomWindow_PreviewTextInput;
            this.MouseLeave += this.MeetingRoomWindow_MouseLeave;
            this.MouseEnter += this.MeetingRoomWindow_MouseEnter;

            this.Closed += this.MeetingRoomWindow_Closed;

            // Unsubscribing first ensures that a repeated subscription cannot make CloseTdWindow
            // run twice.
            UiManager.Instance.CloseTdWindowEvent -= this.CloseTdWindow;
            UiManager.Instance.CloseTdWindowEvent += this.CloseTdWindow;

            // Registers this as the active 3D window; Closed resets it to null.
            UiManager.Instance.Current3dWindow = this;

            // Only MeetingRoom and SetTdImage set minimum sizes here. When the state is Stop,
            // Loaded later replaces them with the computed start size.
            switch (this.Vm.Type)
            {
                case TdWindowType.MeetingRoom:
                    this.Title = "会议室";
                    this.MinWidth = 960;
                    this.MinHeight = 540;
                    break;
                case TdWindowType.SetTdImage:
                    this.Title = "设置3D形象";
                    this.ResizeMode = ResizeMode.CanMinimize;
                    this.WindowState = WindowState.Normal;
                    this.MinWidth = 360;
                    this.MinHeight = 640;
                    break;
                case TdWindowType.ReceptionRoom:
                    this.Title = "会客室";
                    break;
            }
        }

        /// <summary>
        /// Entering sends both button-up events whatever the state, so a drag whose button was
        /// released outside the window does not stay active in the renderer.
        /// </summary>
        private void MeetingRoomWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(this.MainGrid);
            UiManager.Instance.m_3dInterface.OnMouseLeftUp((int)p.X, (int)p.Y);
            UiManager.Instance.m_3dInterface.OnMouseRightUp((int)p.X, (int)p.Y);
            this.IsRevolve = false;
        }

        private void MeetingRoomWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            // Only buttons still held when the pointer leaves get an up event, so the renderer
            // ends the drag at the exit point.
            if (UiManager.Instance.State == TdState.Running)
            {
                Point p = e.GetPosition(this.MainGrid);
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                    UiManager.Instance.m_3dInterface.OnMouseLeftUp((int)p.X, (int)p.Y);
                if (Mouse.RightButton == MouseButtonState.Pressed)
                    UiManager.Instance.m_3dInterface.OnMouseRightUp((int)p.X, (int)p.Y);
                this.IsRevolve = false;
            }
        }

        private void MeetingRoomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            double sw = SystemParameters.WorkArea.Width;
            double sh = SystemParameters.WorkArea.Height;
            double fsw = SystemParameters.PrimaryScreenWidth;
            double fsh = SystemParameters.PrimaryScreenHeight;
            // Sizing and handle publishing happen only when the renderer is stopped; in any other
            // state the window keeps its XAML size.
            if (UiManager.Instance.State == TdState.Stop)
            {
                double th;//绿幕3d图像的高度
                double tw; //绿幕3d图像的宽度
                var windowBorder = SystemParameters.CaptionHeight;
                if (this.Vm.Type == TdWindowType.SetTdImage)
                {
                    // SetTdImage uses a portrait ratio of 0.5625. Example: a work-area height of
                    // 768 gives th = 768 / 4 * 3 = 576 and tw = 576 * 0.5625 = 324.
                    this.m_InnerAspectRatio = 0.5625;
                    tw = 460;
                    th = 818;
                    if (th >= sh)
                    {
                        th = sh / 4 * 3;
                        tw = th * m_InnerAspectRatio;
                    }
                    if (tw >= sw)
                    {
                        tw = sw / 4 * 3;
                        th = tw / m_InnerAspectRatio;
                    }
                }
                else
                {
                    // Other types use 16:9. Example: a work-area width of 900 gives tw = 675 and
                    // th = 675 / 1.7778 ≈ 379.7; the height check applies only if that still
                    // reaches the work-area height.
                    this.m_InnerAspectRatio = 1.7777777777777777;
                    tw = 960;
                    th = 540;
                    if (tw >= sw)
                    {
                        tw = sw / 4 * 3;
                        th = tw / m_InnerAspectRatio;
                    }
                    if (th >= sh)
                    {
                        th = sh / 4 * 3;
                        tw = th * m_InnerAspectRatio;
                    }
                }
                this.Height = th;
                this.Width = tw;

                // The start size also becomes the minimum, so the window cannot be shrunk below
                // it.
                this.MinHeight = th;
                this.MinWidth = tw;

                m_LastHeight = this.Height;
                m_LastWidth = this.Width;
                // GetSize reads MainGrid's ActualWidth and ActualHeight, which hold real values
                // once layout has run before Loaded.
                this.GetSize();
                // The handle exists from SourceInitialized onward, so it is valid here.
                UiManager.Instance.TdWindowPtr = new WindowInteropHelper(this).Handle;
                UiManager.Instance.TdWindowWidth = Convert.ToUInt32(this.surfWidth);
                UiManager.Instance.TdWindowHeight = Convert.ToUInt32(this.surfHeight);
                // A window opened as a replacement skips the signal; otherwise setting
                // TdThreadResetEvent releases any thread waiting on it.
                if (!this.m_IsChangingWindow)
                {
                    UiManager.Instance.TdThreadResetEvent.Set();
                }
            }
        }

        private void MeetingRoomWindow_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WinProc);
            }
        }

        /// <summary>
        /// Reacts only to WM_EXITSIZEMOVE and never sets handled, so every message still gets
        /// default processing.
        /// </summary>
        private IntPtr WinProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_EXITSIZEMOVE:
                    // Sizes up to 960 by 540 are left alone. If Height still equals m_LastHeight,
                    // the width edge was dragged and the height follows it; for example, a width
                    // dragged to 1280 gives a height of 720. Otherwise the width follows the
                    // height.
                    if (this.Width > 960 || this.Height > 540)
                    {
                        if (this.Height == m_LastHeight)
                        {
                            if (m_InnerAspectRatio != 0)
                                this.Height = this.Width / m_InnerAspectRatio;
                        }
                        else
                        {
                            this.Width = this.Height * m_InnerAspectRatio;
                        }
                        // Stored as applied so the next comparison with Height matches the value
                        // just applied.
                        m_LastWidth = this.Width;
                        m_LastHeight = this.Height;
                    }
                    break;
            }

            return IntPtr.Zero;
        }
        /// <summary>
        /// Handler for UiManager's CloseTdWindowEvent; it passes through the same Closing logic as
        /// any other close.
        /// </summary>
        private void CloseTdWindow()
        {
            this.Close();
        }

        /// <summary>
        /// Detaches every handler and the UiManager event and clears Current3dWindow, so UiManager
        /// no longer reaches this closed window.
        /// </summary>
        private void MeetingRoomWindow_Closed(object sender, EventArgs e)
        {
            this.SourceInitialized -= this.MeetingRoomWindow_SourceInitialized;
            this.Loaded -= this.MeetingRoomWindow_Loaded;
            this.Closing -= this.MeetingRoomWindow_Closing;
            this.Activated -= this.MeetingRoomWindow_Activated;
            this.Deactivated -= this.MeetingRoomWindow_Deactivated;
            this.SizeChanged -= this.MeetingRoomWindow_SizeChanged;
            this.PreviewKeyDown -= this.MeetingRoomWindow_PreviewKeyDown;
            this.PreviewKeyUp -= this.MeetingRoomWindow_PreviewKeyUp;
            this.PreviewMouseLeftButtonDown -= this.MeetingRoomWindow_PreviewMouseLeftButtonDown;
            this.PreviewMouseLeftButtonUp -= this.MeetingRoomWindow_PreviewMouseLeftButtonUp;
            this.PreviewMouseRightButtonDown -= this.MeetingRoomWindow_PreviewMouseRightButtonDown;
            this.PreviewMouseRightButtonUp -= this.MeetingRoomWindow_PreviewMouseRightButtonUp;
            this.PreviewMouseWheel -= this.MeetingRoomWindow_PreviewMouseWheel;
            this.PreviewMouseMove -= this.MeetingRoomWindow_PreviewMouseMove;
            this.PreviewTextInput -= this.MeetingRoomWindow_PreviewTextInput;
            this.MouseLeave -= this.MeetingRoomWindow_MouseLeave;
            this.MouseEnter -= this.MeetingRoomWindow_MouseEnter;

            this.Closed -= this.MeetingRoomWindow_Closed;
            UiManager.Instance.CloseTdWindowEvent -= this.CloseTdWindow;
            UiManager.Instance.Current3dWindow = null;
        }

        private void MeetingRoomWindow_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (UiManager.Instance.State == TdState.Running)
            {
                // Text is sent as UTF-8 bytes, one call per byte. A Latin letter is one call and a
                // Chinese character is three calls; bytes at or above 0x80 arrive as negative
                // sbyte values.
                byte[] bytes = (Encoding.GetEncoding("utf-8")).GetBytes(e.Text);
                for (int i = 0; i < bytes.Length; i++)
                {
                    UiManager.Instance.m_3dInterface.OnCharacter((sbyte)bytes[i]);
                }
            }
        }

        private void MeetingRoomWindow_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (UiManager.Instance.State == TdState.Running)
            {
                // Coordinates are relative to MainGrid in device-independent units, truncated to
                // whole numbers.
                Point p = e.GetPosition(this.MainGrid);
                UiManager.Instance.m_3dInterface.OnMouseMove((int)p.X, (int)p.Y);
            }
        }

        private void MeetingRoomWindow_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (UiManager.Instance.State == TdState.Running)
            {
                Point p = e.GetPosition(this.MainGrid);
                // Dividing by MouseWheelDeltaForOneLine (120) turns one notch into ±1; smaller
                // deltas from fine-grained wheels divide to 0.
                UiManager.Instance.m_3dInterface.OnWheel((int)p.X, (int)p.Y, e.Delta / Mouse.MouseWheelDeltaForOneLine);
            }
        }

        private void MeetingRoomWindow_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (UiManager.Instance.State == TdState.Running)
            {
                this.IsRevolve = false;
                Point p = e.GetPosition(this.MainGrid);
                UiManager.Instance.m_3dInterface.OnMouseRightUp((int)p.X, (int)p.Y);
            }
        }

        private void MeetingRoomWindow_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (UiManager.Instance.State == TdState.Running)
            {
                // IsRevolve marks a right-button drag; right-button up, mouse enter and mouse
                // leave clear it.
                this.IsRevolve = true;
                Point p = e.GetPosition(this.MainGrid);
                UiManager.Instance.m_3dInterface.OnMouseRightDown((int)p.X, (int)p.Y);
            }
        }

        private void MeetingRoomWindow_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (UiManager.Instance.State == TdState.Running)
            {
                Point p = e.GetPosition(this.MainGrid);
                UiManager.Instance.m_3dInterface.OnMouseLeftUp((int)p.X, (int)p.Y);
            }
        }

        private void MeetingRoomWindow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (UiManager.Instance.State == TdState.Running)
            {
                Point p = e.GetPosition(this.MainGrid);
                UiManager.Instance.m_3dInterface.OnMouseLeftDown((int)p.X, (int)p.Y);
            }
        }

        private void MeetingRoomWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (UiManager.Instance.State == TdState.Running)
            {
                // KeyUtility.ChangeKeyCode combines the key, the modifiers and the Caps Lock state
                // into the code handed to the renderer.
                UiManager.Instance.m_3dInterface.OnKeyUp(KeyUtility.ChangeKeyCode(e.Key, e.KeyboardDevice.Modifiers, MeetingRoomWindow.IsCapsLockOn()));
            }
        }

        private void MeetingRoomWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (UiManager.Instance.State == TdState.Running)
            {
                UiManager.Instance.m_3dInterface.OnKeyDown(KeyUtility.ChangeKeyCode(e.Key, e.KeyboardDevice.Modifiers, MeetingRoomWindow.IsCapsLockOn()));
            }
        }

        private void MeetingRoomWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double sw = SystemParameters.WorkArea.Width;
            double sh = SystemParameters.WorkArea.Height;
            double fsw = SystemParameters.PrimaryScreenWidth;
            double fsh = SystemParameters.PrimaryScreenHeight;
            var windowBorder = SystemParameters.CaptionHeight;
            // Width takes precedence when both dimensions changed. A size that would exceed the
            // work area returns before GetSize, so the renderer keeps its previous surface size.
            if (e.WidthChanged)
            {
                if (this.Width > (sw) || (this.Width / this.m_InnerAspectRatio) > (sh))
                {
                    e.Handled = true;
                    return;
                }
                // Example: 1200 by 540 gives a ratio of 2.22 against 1.78, off by more than 0.1,
                // so Height becomes 1200 / 1.7778 = 675. Setting Height raises SizeChanged again,
                // and that pass meets the ratio.
                if (Math.Abs((this.Width / this.Height) - this.m_InnerAspectRatio) > 0.1)
                    this.Height = this.Width / this.m_InnerAspectRatio;
            }
            else if (e.HeightChanged)
            {
                if (this.Height > sh || (this.Height * m_InnerAspectRatio) > sw)
                {
                    e.Handled = true;
                    return;
                }
                if (Math.Abs((this.Width / this.Height) - this.m_InnerAspectRatio) > 0.1)
                    this.Width = this.Height * this.m_InnerAspectRatio;
            }
            
            this.GetSize();

            // ResizeView receives the surface in device pixels, and only while the renderer is
            // running.
            if (UiManager.Instance.State == TdState.Running)
            {
                UiManager.Instance.m_3dInterface.ResizeView((uint)this.surfWidth, (uint)this.surfHeight);
            }
        }

        /// <summary>
        /// Converts MainGrid's layout size to device pixels. Example: at 150% scaling M11 is 1.5,
        /// so an ActualWidth of 640.3 becomes Ceiling(960.45) = 961.
        /// </summary>
        private void GetSize()
        {
            double _dpiscale = 1.0;
            // The composition target gives the display scale, so sizes are in device pixels.
            HwndTarget hwdtgt = PresentationSource.FromVisual(this).CompositionTarget as HwndTarget;
            if (hwdtgt != null)
            {
                _dpiscale = hwdtgt.TransformToDevice.M11;
            }
            //宽度
            this.surfWidth = (int)((this.MainGrid.ActualWidth < 0) ? 10 : Math.Ceiling((this.MainGrid.ActualWidth * _dpiscale)));
            //高度
            this.surfHeight = (int)((this.MainGrid.ActualHeight < 0) ? 10 : Math.Ceiling((this.MainGrid.ActualHeight * _dpiscale)));
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        private void MeetingRoomWindow_Deactivated(object sender, EventArgs e)
        {
            if (UiManager.Instance.State == TdState.Running)
            {
            }
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        private void MeetingRoomWindow_Activated(object sender, EventArgs e)
        {
            // Reactivating the window resumes the renderer, but only while it is running.
            if (UiManager.Instance.State == TdState.Running)
            {
                //恢复
                UiManager.Instance.m_3dInterface.Resume();
            }
        }

        /// <summary>
        /// Because Running and ClosingWindow both cancel, Closed and its cleanup run only for a
        /// Close issued in some other state.
        /// </summary>
        private void MeetingRoomWindow_Closing(object sender, CancelEventArgs e)
        {
            switch (UiManager.Instance.State)
            {
                case TdState.Running:
                    UiManager.Instance.State = TdState.StartCloseWindow;
                    e.Cancel = true;
                    break;
                case TdState.ClosingWindow:
                    e.Cancel = true;
                    break;
            }
        }

        public static bool IsCapsLockOn()
        {
            // GetKeyboardState fills 256 virtual-key entries; 0x14 is VK_CAPITAL and its low bit
            // is the toggle state (the high bit is set while the key is held).
            var keyStates = new byte[256];
            GetKeyboardState(keyStates);
            return ((keyStates[0x14] & 1) == 1);
        }
    }
}
