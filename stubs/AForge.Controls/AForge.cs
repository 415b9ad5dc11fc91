// Stand-in for the AForge.NET camera libraries (AForge.Video, AForge.Video.DirectShow,
// AForge.Controls), which cannot be had here. The device list finds no camera, so no video
// source ever delivers a frame.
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

    /// <summary>The devices of a category. The stand-in finds none.</summary>
    public class FilterInfoCollection : ReadOnlyCollection<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
            : base(new List<FilterInfo>())
        {
        }
    }

    /// <summary>A capture device named by its moniker. No device answers to a moniker here, so it never runs.</summary>
    public class VideoCaptureDevice : IVideoSource
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
            Source = deviceMoniker;
        }

        public string Source { get; private set; }

        public bool IsRunning { get; private set; }

        public void Start()
        {
            // No camera can be opened under this moniker.
            IsRunning = false;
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

    public class VideoSourcePlayer : System.Windows.Forms.Control
    {
        public IVideoSource VideoSource { get; set; }

        public void Start()
        {
            if (VideoSource != null)
            {
                VideoSource.Start();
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

        /// <summary>A copy of the last frame, or null when no frame has arrived (always, here).</summary>
        public Bitmap GetCurrentVideoFrame()
        {
            return null;
        }
    }
}
