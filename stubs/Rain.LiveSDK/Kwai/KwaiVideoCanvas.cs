// Stand-in for the vendor SDK wrapper: Kwai's video canvas (Rain.Kwai.KwaiVideoCanvas), the window a local
// or remote user's video is drawn on, and how.
using System;

namespace Rain.Kwai
{
    public class KwaiVideoCanvas : IDisposable
    {
        public KwaiVideoCanvas()
        {
        }

        public KwaiVideoCanvas(IntPtr? hwnd, int renderMode, bool mirror, string channelId, ulong userId)
        {
            View = hwnd;
            RenderScaleMode = renderMode;
            Mirror = mirror;
            ChannelId = channelId;
            UserId = userId;
        }

        public KwaiVideoCanvas(IntPtr? hwnd, string channelId, ulong userId)
            : this(hwnd, 0, false, channelId, userId)
        {
        }

        public IntPtr? View { get; set; }
        public int RenderScaleMode { get; set; }
        public bool Mirror { get; set; }
        public string ChannelId { get; set; }
        public ulong UserId { get; set; }
        public void Dispose() { }
    }
}
