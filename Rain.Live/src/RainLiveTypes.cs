/*
 * Plain value types passed between engines and callers: device id/name pairs, rectangles, sizes,
 * screen capture sources, per-user volumes, and shared enums. None of their constructors or
 * setters validates the input.
 */
using System;
using System.Drawing;

namespace Rain.Live
{
    /// <summary>
    /// A device: its id and its name.
    /// </summary>
    public class DeviceInfo
    {
        public DeviceInfo(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
    }

    /// <summary>
    /// This is a mutable struct. Writing Bounds.X = 5 on a property does not compile, because the
    /// getter returns a copy. Read the value, change it, and assign it back.
    /// </summary>
    public struct RainRectangle
    {
        public RainRectangle(int x, int y, int width, int height)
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
    }

    public struct RainSize
    {
        public RainSize(int cx, int cy)
        {
            CX = cx;
            CY = cy;
        }

        /// <summary>
        /// GetScreenCaptureSources takes two of these by ref.
        /// </summary>
        public int CX { get; set; }
        public int CY { get; set; }
    }

    /// <summary>
    /// A screen or a window that can be shared.
    /// </summary>
    public class RainRtcScreenCaptureSourceInfo
    {
        public static class _TypeSource
        {
            /// <summary>
            /// These are plain int constants, not an enum, so Type accepts any int, not only 0 and
            /// 1.
            /// </summary>
            public const int Window = 0;
            public const int Screen = 1;
        }

        /// <summary>
        /// _TypeSource.Window or _TypeSource.Screen.
        /// </summary>
        public int Type { get; set; }
        public IntPtr SourceId { get; set; }
        public string Title { get; set; }
        public RainRectangle Bounds { get; set; }
        /// <summary>
        /// Both bitmaps are IDisposable. Nothing here disposes them, so whoever holds a source must
        /// do so.
        /// </summary>
        public Bitmap ThumbPic { get; set; }
        public Bitmap IconPic { get; set; }
    }

    /// <summary>
    /// A speaker's volume, 0 to 100; the local user's id is null.
    /// </summary>
    public class RainRtcVolumeInfo
    {
        public RainRtcVolumeInfo(string userId, uint volume)
        {
            UserId = userId;
            Volume = volume;
        }

        public string UserId { get; private set; }
        public uint Volume { get; private set; }
    }

    public enum MediaDeviceType
    {
        /// <summary>
        /// The two values are 0 and 1.
        /// </summary>
        AUDIO_PLAYOUT_DEVICE = 0,
        AUDIO_RECORDING_DEVICE = 1
    }

    public enum RtmpStreamPublishState
    {
    }

    public enum RtmpStreamPublishError
    {
    }

    public enum AudioSampleRateType
    {
    }

    public enum AudioChannels
    {
    }
}
