// Stand-in for the in-process 3D engine behind UiManager.m_3dInterface, which cannot be had here.
// StandInEngine renders nothing: it keeps the window, the size, the keys and the last input it was given.
using System;

namespace Engine3D
{
    public interface I3dInterface
    {
        /// <summary>Starts the engine on the window hwnd with the given client size. roomKey is null outside a meeting room.</summary>
        bool Create(IntPtr hwnd, uint width, uint height, string memberKey, string roomKey);
        void Shutdown();

        void OnMouseLeftDown(int x, int y);
        void OnMouseLeftUp(int x, int y);
        void OnMouseRightDown(int x, int y);
        void OnMouseRightUp(int x, int y);
        void OnMouseMove(int x, int y);
        void OnWheel(int x, int y, int notches);
        void OnCharacter(sbyte c);
        void OnKeyDown(int key);
        void OnKeyUp(int key);
        void ResizeView(uint width, uint height);
        void Resume();
    }

    public class StandInEngine : I3dInterface
    {
        public IntPtr Handle { get; private set; }
        public uint Width { get; private set; }
        public uint Height { get; private set; }
        public string MemberKey { get; private set; }
        public string RoomKey { get; private set; }
        public bool IsRunning { get; private set; }
        public int LastX { get; private set; }
        public int LastY { get; private set; }
        public int LastKey { get; private set; }

        public bool Create(IntPtr hwnd, uint width, uint height, string memberKey, string roomKey)
        {
            if (hwnd == IntPtr.Zero)
            {
                return false;
            }
            Handle = hwnd;
            Width = width;
            Height = height;
            MemberKey = memberKey;
            RoomKey = roomKey;
            IsRunning = true;
            return true;
        }

        public void Shutdown()
        {
            IsRunning = false;
            Handle = IntPtr.Zero;
        }

        public void OnMouseLeftDown(int x, int y) { SetPoint(x, y); }
        public void OnMouseLeftUp(int x, int y) { SetPoint(x, y); }
        public void OnMouseRightDown(int x, int y) { SetPoint(x, y); }
        public void OnMouseRightUp(int x, int y) { SetPoint(x, y); }
        public void OnMouseMove(int x, int y) { SetPoint(x, y); }
        public void OnWheel(int x, int y, int notches) { SetPoint(x, y); }
        public void OnCharacter(sbyte c) { LastKey = c; }
        public void OnKeyDown(int key) { LastKey = key; }
        public void OnKeyUp(int key) { LastKey = key; }

        public void ResizeView(uint width, uint height)
        {
            Width = width;
            Height = height;
        }

        public void Resume()
        {
            IsRunning = Handle != IntPtr.Zero;
        }

        private void SetPoint(int x, int y)
        {
            LastX = x;
            LastY = y;
        }
    }
}
