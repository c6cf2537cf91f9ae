// Stand-in for the vendor SDK wrapper: Agora's CDN mixing classes (Rain.Agora.AgoraLiveTranscoding,
// AgoraTranscodingUser, AgoraRtcImage), plain holders of what is set on them, with Agora's defaults.
using System;
using System.Collections.Generic;

namespace Rain.Agora
{
    public class AgoraLiveTranscoding : IDisposable
    {
        private List<AgoraTranscodingUser> _users = new List<AgoraTranscodingUser>();
        private AgoraRtcImage _watermark;
        private AgoraRtcImage _backgroundImage;

        public int Width { get; set; } = 360;
        public int Height { get; set; } = 640;
        public int VideoBitrate { get; set; } = 400;
        public int VideoFrameRate { get; set; } = 15;
        public int VideoGop { get; set; } = 30;
        public int VideoCodecProfile { get; set; } = 100;
        public uint BackgroundColor { get; set; }
        public string TranscodingExtraInfo { get; set; }
        public int AudioSampleRate { get; set; } = 48000;
        public int AudioBitrate { get; set; } = 48;
        public int AudioChannels { get; set; } = 1;
        public int AudioCodecProfile { get; set; }

        public void SetTranscodingUsers(List<AgoraTranscodingUser> users)
        {
            _users = users == null ? new List<AgoraTranscodingUser>() : new List<AgoraTranscodingUser>(users);
        }

        public List<AgoraTranscodingUser> GetTranscodingUsers()
        {
            return new List<AgoraTranscodingUser>(_users);
        }

        public void SetWatermark(AgoraRtcImage watermark)
        {
            _watermark = watermark;
        }

        public AgoraRtcImage GetWatermark()
        {
            return _watermark;
        }

        public void SetBackgroundImage(AgoraRtcImage image)
        {
            _backgroundImage = image;
        }

        public AgoraRtcImage GetBackgroundImage()
        {
            return _backgroundImage;
        }

        public void Dispose() { }
    }

    public class AgoraTranscodingUser : IDisposable
    {
        public uint UId { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int ZOrder { get; set; }
        public double Alpha { get; set; } = 1.0;
        public int AudioChannel { get; set; }

        public void Dispose() { }
    }

    public class AgoraRtcImage : IDisposable
    {
        public AgoraRtcImage() { }

        public AgoraRtcImage(string url, int x, int y, int width, int height)
        {
            Url = url;
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public string Url { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public void Dispose() { }
    }
}
