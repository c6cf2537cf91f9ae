// Stand-in for the vendor SDK wrapper: Tencent TRTC's statistics, network quality, volume and speed test
// records (TRTCStatistics, TRTCLocalStatistics, TRTCRemoteStatistics, TRTCQualityInfo, TRTCVolumeInfo,
// TRTCSpeedTestResult) as Rain.Tencent wraps them.
using System.Collections.Generic;

namespace Rain.Tencent
{
    /// <summary>
    /// Records as the wrapper reads them: Length and an Item indexer (which a .NET array does not have).
    /// </summary>
    public sealed class TencentRTCArray<T>
    {
        private readonly T[] _items;

        internal TencentRTCArray(List<T> items)
        {
            _items = items.ToArray();
        }

        public int Length
        {
            get { return _items.Length; }
        }

        public T this[int index]
        {
            get { return _items[index]; }
        }
    }

    public sealed class TencentRTCStatistics
    {
        internal TencentRTCArray<TencentRTCLocalStatistics> Local;
        internal TencentRTCArray<TencentRTCRemoteStatistics> Remote;

        public uint UpLoss { get; internal set; }
        public uint DownLoss { get; internal set; }
        public uint AppCpu { get; internal set; }
        public uint SystemCpu { get; internal set; }
        public uint RTT { get; internal set; }
        public uint ReceivedBytes { get; internal set; }
        public uint SentBytes { get; internal set; }

        public TencentRTCArray<TencentRTCLocalStatistics> GetLocalStatisticsArray()
        {
            return Local;
        }

        public TencentRTCArray<TencentRTCRemoteStatistics> GetRemoteStatisticsArray()
        {
            return Remote;
        }

        public void Dispose() { }
    }

    /// <summary>
    /// One stream a user sends.
    /// </summary>
    public class TencentRTCLocalStatistics
    {
        public uint Width { get; internal set; }
        public uint Height { get; internal set; }
        public uint FrameRate { get; internal set; }
        public uint VideoBitrate { get; internal set; }
        public uint AudioSampleRate { get; internal set; }
        public uint AudioBitrate { get; internal set; }
        /// <summary>TRTCVideoStreamType.</summary>
        public int StreamType { get; internal set; }

        public void Dispose() { }
    }

    /// <summary>
    /// One stream received from a remote user.
    /// </summary>
    public sealed class TencentRTCRemoteStatistics : TencentRTCLocalStatistics
    {
        public string UserId { get; internal set; }
        public uint FinalLoss { get; internal set; }
    }

    public sealed class TencentRTCQualityInfo
    {
        /// <summary>Null for the local user.</summary>
        public string UserId { get; internal set; }
        /// <summary>TRTCQuality: 1 excellent ... 6 down.</summary>
        public int Quality { get; internal set; }

        public void Dispose() { }
    }

    public sealed class TencentRTCVolumeInfo
    {
        /// <summary>Null for the local user.</summary>
        public string UserId { get; internal set; }
        /// <summary>0 to 100.</summary>
        public uint Volume { get; internal set; }

        public void Dispose() { }
    }

    /// <summary>
    /// Bound by the wrapper; no call of the stand-in starts a speed test.
    /// </summary>
    public sealed class TencentRTCSpeedTestResult
    {
        public string IP { get; internal set; }
        public int Quality { get; internal set; }
        public float UpLostRate { get; internal set; }
        public float DownLostRate { get; internal set; }
        public int RTT { get; internal set; }

        public void Dispose() { }
    }
}
