// Stand-in for the vendor SDK wrapper: Tencent TRTC's statistics, network quality, volume and speed test
// records (TRTCStatistics, TRTCQualityInfo, TRTCVolumeInfo, TRTCSpeedTestResult) as Rain.Tencent wraps them.
namespace Rain.Tencent
{
    public sealed class TencentRTCStatistics
    {
        public void Dispose() { }
    }

    public sealed class TencentRTCQualityInfo
    {
        public void Dispose() { }
    }

    public sealed class TencentRTCVolumeInfo
    {
        public void Dispose() { }
    }

    public sealed class TencentRTCSpeedTestResult
    {
        public void Dispose() { }
    }
}
