// Stand-in for the vendor SDK wrapper: Agora's parameter classes (Rain.Agora.AgoraVideoCanvas, ...),
// plain holders of what is set on them.
using System;

namespace Rain.Agora
{
    public class AgoraVideoCanvas : IDisposable
    {
        public AgoraVideoCanvas(IntPtr? view, int renderMode, string channelId, uint uid, int mirrorMode)
        {
            View = view;
            RenderMode = renderMode;
            ChannelId = channelId;
            UId = uid;
            MirrorMode = mirrorMode;
        }

        public IntPtr? View { get; set; }
        public int RenderMode { get; private set; }
        public string ChannelId { get; private set; }
        public uint UId { get; private set; }
        public int MirrorMode { get; private set; }

        /// <summary>
        /// What the engine keeps of a canvas it is given.
        /// </summary>
        internal AgoraVideoCanvas Copy()
        {
            return new AgoraVideoCanvas(View, RenderMode, ChannelId, UId, MirrorMode);
        }

        public void Dispose() { }
    }

    public class AgoraRectangle : IDisposable
    {
        public AgoraRectangle() { }

        public AgoraRectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public void Dispose() { }
    }

    public class AgoraVideoDimensions : IDisposable
    {
        public AgoraVideoDimensions() { }

        public AgoraVideoDimensions(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }

        public void Dispose() { }
    }

    public class AgoraScreenCaptureParameters : IDisposable
    {
        private IntPtr[] _excludeWindowList = new IntPtr[0];

        /// <summary>
        /// Agora's defaults: 1920 x 1080 at 5 fps, standard bitrate (0), with the cursor, without focusing the window.
        /// </summary>
        public AgoraScreenCaptureParameters()
            : this(1920, 1080, 5, 0, true, false, null)
        {
        }

        public AgoraScreenCaptureParameters(int width, int height, int frameRate, int bitrate, bool captureMouseCursor, bool windowFocus, IntPtr[] excludeWindowList)
        {
            Dimensions = new AgoraVideoDimensions(width, height);
            FrameRate = frameRate;
            Bitrate = bitrate;
            CaptureMouseCursor = captureMouseCursor;
            WindowFocus = windowFocus;
            SetExcludeWindowList(excludeWindowList);
        }

        public AgoraVideoDimensions Dimensions { get; private set; }
        public int FrameRate { get; set; }
        public int Bitrate { get; set; }
        public bool CaptureMouseCursor { get; set; }
        public bool WindowFocus { get; set; }

        public IntPtr[] GetExcludeWindowList()
        {
            return (IntPtr[])_excludeWindowList.Clone();
        }

        public void SetExcludeWindowList(IntPtr[] value)
        {
            _excludeWindowList = value == null ? new IntPtr[0] : (IntPtr[])value.Clone();
        }

        /// <summary>
        /// What the engine keeps of the parameters it is given.
        /// </summary>
        internal AgoraScreenCaptureParameters Copy()
        {
            return new AgoraScreenCaptureParameters(Dimensions.Width, Dimensions.Height, FrameRate, Bitrate, CaptureMouseCursor, WindowFocus, _excludeWindowList);
        }

        public void Dispose() { }
    }
}
