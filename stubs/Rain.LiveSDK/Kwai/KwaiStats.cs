// Stand-in for the vendor SDK wrapper: Kwai's statistics and information classes (Rain.Kwai.KwaiNetworkStats,
// KwaiMicrophoneInfo, KwaiRtcStats, KwaiLocalAudioStats, KwaiLocalVideoStats, KwaiRemoteAudioStats,
// KwaiRemoteVideoStats), the values the engine's callbacks carry; the engine fills them from its state.
using System;

namespace Rain.Kwai
{
    public class KwaiNetworkStats : IDisposable
    {
        // The channel table is in-process: no round trip, no loss.
        public int RTT { get; internal set; }
        public int UplinkLostRate { get; internal set; }
        public int DownlinkLostRate { get; internal set; }
        public int UplinkBandWidth { get; internal set; }
        public int DownlinkBandWidth { get; internal set; }
        public bool UplinkIsGood { get; internal set; }
        public bool DownlinkIsGood { get; internal set; }
        public bool HasConnected { get; internal set; }
        public bool ViaProxy { get; internal set; }
        public void Dispose() { }
    }

    public class KwaiMicrophoneInfo : IDisposable
    {
        public bool Mute { get; internal set; }
        public int Energy { get; internal set; }
        public int Vad { get; internal set; }
        public int CurrentVolume { get; internal set; }
        public int SuggestedVolume { get; internal set; }
        public void Dispose() { }
    }

    public class KwaiRtcStats : IDisposable
    {
        public uint TxKBitrate { get { return TxAudioKBitrate + TxVideoKBitrate; } }
        public uint RxKBitrate { get { return RxAudioKBitrate + RxVideoKBitrate; } }
        public uint TxAudioKBitrate { get; internal set; }
        public uint RxAudioKBitrate { get; internal set; }
        public uint TxVideoKBitrate { get; internal set; }
        public uint RxVideoKBitrate { get; internal set; }
        public uint CPUAppUsage { get; internal set; }
        public uint CPUTotalUsage { get; internal set; }
        public uint MemoryAppUsageKBytes { get; internal set; }
        public void Dispose() { }
    }

    public class KwaiLocalAudioStats : IDisposable
    {
        public uint NumChannels { get; internal set; }
        public uint SentSampleRate { get; internal set; }
        public uint SentBitrate { get; internal set; }
        public void Dispose() { }
    }

    public class KwaiLocalVideoStats : IDisposable
    {
        public uint EncodedBitrate { get; internal set; }
        public uint SentBitrate { get; internal set; }
        public uint CaptureFrameRate { get; internal set; }
        public uint EncodedFrameRate { get; internal set; }
        public uint EncodedFrameWidth { get; internal set; }
        public uint EncodedFrameHeight { get; internal set; }
        public void Dispose() { }
    }

    public class KwaiRemoteAudioStats : IDisposable
    {
        public ulong UserId { get; internal set; }
        public uint NetworkTransportDelay { get; internal set; }
        public uint NumChannels { get; internal set; }
        public uint ReceivedSampleRate { get; internal set; }
        public uint ReceivedBitrate { get; internal set; }
        public void Dispose() { }
    }

    public class KwaiRemoteVideoStats : IDisposable
    {
        public ulong UserId { get; internal set; }
        public uint NetworkTransportDelay { get; internal set; }
        public uint Width { get; internal set; }
        public uint Height { get; internal set; }
        public uint ReceivedBitrate { get; internal set; }
        public uint DecodedFrameRate { get; internal set; }
        public uint RendererOutputFrameRate { get; internal set; }
        public void Dispose() { }
    }
}
