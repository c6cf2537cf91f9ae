// Stand-in for the vendor SDK wrapper: Tencent TRTC's screen capture records (SIZE, RECT,
// TRTCScreenCaptureProperty, TRTCScreenCaptureSourceInfo and its list, TRTCImageBuffer) as Rain.Tencent wraps them.
using System.Collections.Generic;

namespace Rain.Tencent
{
    public sealed class TencentSIZE
    {
        public TencentSIZE()
        {
        }

        public TencentSIZE(int cx, int cy)
        {
            CX = cx;
            CY = cy;
        }

        public int CX { get; set; }
        public int CY { get; set; }

        public void Dispose() { }
    }

    public sealed class TencentRECT
    {
        public TencentRECT()
        {
        }

        public TencentRECT(int l, int t, int r, int b)
        {
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public void Dispose() { }
    }

    public sealed class TencentRTCScreenCaptureProperty
    {
        public TencentRTCScreenCaptureProperty()
        {
        }

        public TencentRTCScreenCaptureProperty(bool enableCaptureMouse, bool enableHighLight, bool enableHighPerformance, int highLightColor, int highLightWidth)
        {
            EnableCaptureMouse = enableCaptureMouse;
            EnableHighLight = enableHighLight;
            EnableHighPerformance = enableHighPerformance;
            HighLightColor = highLightColor;
            HighLightWidth = highLightWidth;
        }

        public bool EnableCaptureMouse { get; set; } = true;
        public bool EnableHighLight { get; set; } = true;
        public bool EnableHighPerformance { get; set; } = true;
        /// <summary>RGB; 0 for TRTC's default colour.</summary>
        public int HighLightColor { get; set; }
        public int HighLightWidth { get; set; }

        public void Dispose() { }
    }

    /// <summary>
    /// A picture as 32-bit BGRA rows.
    /// </summary>
    public sealed class TencentRTCImageBuffer
    {
        public byte[] Buffer { get; set; }
        public uint Length { get; set; }
        public uint Width { get; set; }
        public uint Height { get; set; }

        public void Dispose() { }
    }

    public sealed class TencentRTCScreenCaptureSourceInfo
    {
        /// <summary>TRTCScreenCaptureSourceType: 0 window, 1 screen.</summary>
        public int Type { get; set; } = -1;
        public System.IntPtr SourceId { get; set; }
        public string SourceName { get; set; }
        public TencentRTCImageBuffer ThumbBGRA { get; set; }
        public TencentRTCImageBuffer IconBGRA { get; set; }

        public void Dispose() { }
    }

    public sealed class TencentRTCScreenCaptureSourceList
    {
        private readonly List<TencentRTCScreenCaptureSourceInfo> _sources;

        internal TencentRTCScreenCaptureSourceList(List<TencentRTCScreenCaptureSourceInfo> sources)
        {
            _sources = sources;
        }

        public uint GetCount()
        {
            return (uint)_sources.Count;
        }

        public TencentRTCScreenCaptureSourceInfo GetSourceInfo(uint index)
        {
            return index < _sources.Count ? _sources[(int)index] : null;
        }

        public void Dispose() { }
    }
}
