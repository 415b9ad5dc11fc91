// Stand-in for the AForge.NET camera libraries (AForge.Video, AForge.Video.DirectShow,
// AForge.Controls), which cannot be had here. The device list offers one stand-in camera; no
// real camera is opened. Started, the stand-in camera draws its own frame (a plain picture: a
// 640x480 bitmap filled with one colour), which the player shows and hands out from
// GetCurrentVideoFrame.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace AForge.Video
{
    public interface IVideoSource
    {
        bool IsRunning { get; }
        void Start();
        void SignalToStop();
        void WaitForStop();
    }
}

namespace AForge.Video.DirectShow
{
    using AForge.Video;

    public static class FilterCategory
    {
        /// <summary>DirectShow category of video input devices (CLSID_VideoInputDeviceCategory).</summary>
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; private set; }
        public string MonikerString { get; private set; }
    }

    /// <summary>The devices of a category. The stand-in lists its one stand-in camera for video input.</summary>
    public class FilterInfoCollection : ReadOnlyCollection<FilterInfo>
    {
        /// <summary>Moniker of the stand-in camera.</summary>
        internal const string StandInMoniker = "stand-in-camera";

        public FilterInfoCollection(Guid category)
            : base(category == FilterCategory.VideoInputDevice
                ? new List<FilterInfo> { new FilterInfo("Stand-in camera", StandInMoniker) }
                : new List<FilterInfo>())
        {
        }
    }

    /// <summary>A capture device named by its moniker. Only the stand-in camera answers; it draws its frame when started.</summary>
    public class VideoCaptureDevice : IVideoSource
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
            Source = deviceMoniker;
        }

        public string Source { get; private set; }

        public bool IsRunning { get; private set; }

        /// <summary>The frame the stand-in camera drew; null until it is started.</summary>
        internal Bitmap Frame { get; private set; }

        public void Start()
        {
            IsRunning = Source == FilterInfoCollection.StandInMoniker;
            if (IsRunning && Frame == null)
            {
                Frame = new Bitmap(640, 480);
                using (var graphics = Graphics.FromImage(Frame))
                {
                    graphics.Clear(Color.SteelBlue);
                }
            }
        }

        public void SignalToStop()
        {
            IsRunning = false;
        }

        public void WaitForStop()
        {
            IsRunning = false;
        }
    }
}

namespace AForge.Controls
{
    using AForge.Video;

    /// <summary>Shows the frame of its video source and hands out copies of it.</summary>
    public class VideoSourcePlayer : System.Windows.Forms.Control
    {
        public IVideoSource VideoSource { get; set; }

        /// <summary>The frame the stand-in camera drew, or null when none was drawn.</summary>
        private Bitmap CurrentFrame
        {
            get
            {
                var device = VideoSource as AForge.Video.DirectShow.VideoCaptureDevice;
                return device == null ? null : device.Frame;
            }
        }

        public void Start()
        {
            if (VideoSource != null)
            {
                VideoSource.Start();
                Invalidate();
            }
        }

        public void SignalToStop()
        {
            if (VideoSource != null)
            {
                VideoSource.SignalToStop();
            }
        }

        public void WaitForStop()
        {
            if (VideoSource != null)
            {
                VideoSource.WaitForStop();
            }
        }

        /// <summary>A copy of the frame, or null when no frame was drawn.</summary>
        public Bitmap GetCurrentVideoFrame()
        {
            return CurrentFrame == null ? null : (Bitmap)CurrentFrame.Clone();
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            if (CurrentFrame != null)
            {
                e.Graphics.DrawImage(CurrentFrame, ClientRectangle);
            }
            base.OnPaint(e);
        }
    }
}
