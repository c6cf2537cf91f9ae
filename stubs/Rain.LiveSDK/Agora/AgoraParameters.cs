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
}
