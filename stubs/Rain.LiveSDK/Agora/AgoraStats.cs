// Stand-in for the vendor SDK wrapper: Agora's statistics and volume classes (Rain.Agora.AgoraRtcStats,
// AgoraLocalVideoStats, AgoraRemoteVideoStats, AgoraAudioVolumeInfo, AgoraAudioVolumeInfos) that its callbacks carry.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rain.Agora
{
    public class AgoraRtcStats : IDisposable
    {
        public uint Duration { get; internal set; }
        public uint TxBytes { get; internal set; }
        public uint RxBytes { get; internal set; }
        public uint TxAudioBytes { get; internal set; }
        public uint TxVideoBytes { get; internal set; }
        public uint RxAudioBytes { get; internal set; }
        public uint RxVideoBytes { get; internal set; }
        public ushort TxKBitRate { get; internal set; }
        public ushort RxKBitRate { get; internal set; }
        public ushort RxAudioKBitRate { get; internal set; }
        public ushort TxAudioKBitRate { get; internal set; }
        public ushort RxVideoKBitRate { get; internal set; }
        public ushort TxVideoKBitRate { get; internal set; }
        public ushort LastmileDelay { get; internal set; }
        public ushort TxPacketLossRate { get; internal set; }
        public ushort RxPacketLossRate { get; internal set; }
        public uint UserCount { get; internal set; }
        public double CPUAppUsage { get; internal set; }
        public double CPUTotalUsage { get; internal set; }
        public int GatewayRtt { get; internal set; }
        public double MemoryAppUsageRatio { get; internal set; }
        public double MemoryTotalUsageRatio { get; internal set; }
        public int MemoryAppUsageInKbytes { get; internal set; }

        public void Dispose() { }
    }

    public class AgoraLocalVideoStats : IDisposable
    {
        public int SentBitrate { get; internal set; }
        public int SentFrameRate { get; internal set; }
        public int EncoderOutputFrameRate { get; internal set; }
        public int RendererOutputFrameRate { get; internal set; }
        public int TargetBitrate { get; internal set; }
        public int TargetFrameRate { get; internal set; }
        public int QualityAdaptIndication { get; internal set; }
        public int EncodedBitrate { get; internal set; }
        public int EncodedFrameWidth { get; internal set; }
        public int EncodedFrameHeight { get; internal set; }
        public int EncodedFrameCount { get; internal set; }
        public int CodecType { get; internal set; }
        public ushort TxPacketLossRate { get; internal set; }
        public int CaptureFrameRate { get; internal set; }

        public void Dispose() { }
    }

    public class AgoraRemoteVideoStats : IDisposable
    {
        public uint UId { get; internal set; }
        public int Delay { get; internal set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public int ReceivedBitrate { get; internal set; }
        public int DecoderOutputFrameRate { get; internal set; }
        public int RendererOutputFrameRate { get; internal set; }
        public int PacketLossRate { get; internal set; }
        public int RxStreamType { get; internal set; }
        public int TotalFrozenTime { get; internal set; }
        public int FrozenRate { get; internal set; }
        public int TotalActiveTime { get; internal set; }
        public int PublishDuration { get; internal set; }

        public void Dispose() { }
    }

    public class AgoraAudioVolumeInfo : IDisposable
    {
        internal AgoraAudioVolumeInfo(uint uid, uint volume, uint vad, string channelId)
        {
            UId = uid;
            Volume = volume;
            Vad = vad;
            ChannelId = channelId;
        }

        public uint UId { get; private set; }
        public uint Volume { get; private set; }
        public uint Vad { get; private set; }
        public string ChannelId { get; private set; }

        public void Dispose() { }
    }

    public class AgoraAudioVolumeInfos : IDisposable
    {
        private readonly List<AgoraAudioVolumeInfo> _infos;

        internal AgoraAudioVolumeInfos(List<AgoraAudioVolumeInfo> infos)
        {
            _infos = infos;
        }

        public uint Count { get { return (uint)_infos.Count; } }

        [IndexerName("item")]
        public AgoraAudioVolumeInfo this[uint index] { get { return _infos[(int)index]; } }

        public void Dispose() { }
    }
}
