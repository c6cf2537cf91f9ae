// Stand-in for the vendor SDK wrapper: Kwai's device and screen capture descriptions (Rain.Kwai.DeviceInfo,
// Rain.Kwai.KwaiScreenCaptureInfo), which the context's OnGetDevices and OnGetScreenCaptureInfo carry.
using System;
using System.Drawing;

namespace Rain.Kwai
{
    public class DeviceInfo : IDisposable
    {
        // Device types and states, numbered as the neutral MediaDeviceType and Agora's documented ones.
        internal const int AUDIO_PLAYOUT_DEVICE = 0;
        internal const int AUDIO_RECORDING_DEVICE = 1;
        internal const int VIDEO_CAPTURE_DEVICE = 3;
        internal const int MEDIA_DEVICE_STATE_ACTIVE = 1;

        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public int Type { get; internal set; }
        public int State { get; internal set; }
        public void Dispose() { }
    }

    public class KwaiScreenCaptureInfo : IDisposable
    {
        /// <summary>
        /// A display's number (from 1) or a window's handle.
        /// </summary>
        public long CaptureId { get; internal set; }
        public string WindowName { get; internal set; }
        public string AppName { get; internal set; }

        /// <summary>
        /// The thumbnail as 32-bit BGRA rows.
        /// </summary>
        public byte[] ThumbnailData { get; internal set; }
        public void Dispose() { }

        /// <summary>
        /// Where the display or window is on the screen.
        /// </summary>
        internal Rectangle Area { get; set; }
    }
}
