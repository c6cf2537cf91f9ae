// Stand-in for the vendor SDK wrapper: Kwai's mixed-stream settings (Rain.Kwai.KwaiLiveTranscoding) and the
// place of one user in the mix (Rain.Kwai.KwaiVideoLayout); enums as int.
using System;
using System.Collections.Generic;

namespace Rain.Kwai
{
    public class KwaiLiveTranscoding : IDisposable
    {
        private List<KwaiVideoLayout> _users;

        public KwaiLiveTranscoding()
        {
            // Until the caller sets them, the usual defaults of a mixed stream (Agora's documented ones).
            Width = 360;
            Height = 640;
            VideoBitrate = 400;
            VideoFrameRate = 15;
            VideoGop = 30;
            AudioSampleRate = 48000;
            AudioBitrate = 48;
            AudioChannels = 1;
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public int VideoBitrate { get; set; }
        public int VideoFrameRate { get; set; }
        public int VideoGop { get; set; }
        public int VideoCodecProfile { get; set; }
        public int AudioSampleRate { get; set; }
        public int AudioBitrate { get; set; }
        public int AudioChannels { get; set; }
        public int AudioCodecProfile { get; set; }

        public void SetTranscodingUsers(List<KwaiVideoLayout> users)
        {
            _users = users == null ? null : new List<KwaiVideoLayout>(users);
        }

        public List<KwaiVideoLayout> GetTranscodingUsers()
        {
            return _users == null ? null : new List<KwaiVideoLayout>(_users);
        }

        public void Dispose() { }
    }

    public class KwaiVideoLayout : IDisposable
    {
        public ulong UserId { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int W { get; set; }
        public int H { get; set; }
        public bool IsScreenSharing { get; set; }
        public bool IsMuted { get; set; }
        public void Dispose() { }
    }
}
