/*
 * These Agora enums carry the SDK's own numbers, so casting them to int passes the SDK the value
 * it expects; RainAgoraVideoCanvas does this for render and mirror modes. Members are listed only
 * where this library names them. An enum with no members still accepts any cast integer, which
 * then has no name here.
 */
namespace Rain.Live.Agora
{
    // Agora's documented values; only the members this library names.

    public enum AreaCode : uint
    {
        /// <summary>
        /// All 32 bits are set, which does not fit in int. That is why AreaCode is based on uint.
        /// </summary>
        Global = 0xFFFFFFFF
    }

    public enum ChannelProfileType
    {
        Communication = 0
    }

    public enum ClientRoleType
    {
        Broadcaster = 1
    }

    public enum ErroeCodeType
    {
    }

    public enum WarnCodeType
    {
    }

    public enum MediaDeviceStateType
    {
    }

    public enum RenderModeType
    {
        Hidden = 1
    }

    public enum VideoMirrorModeType
    {
        Auto = 0
    }

    public enum VideoContentHint
    {
    }

    public enum VideoCodecType
    {
    }

    public enum VideoCodecProfileType
    {
    }

    public enum AudioCodecProfileType
    {
    }

    public enum UserOfflineReasonType
    {
    }

    public enum RemoteVideoStreamType
    {
    }

    /// <summary>
    /// Only these three states have names. Any other value the SDK reports still casts to this
    /// enum, and ToString gives its number.
    /// </summary>
    public enum RemoteVideoState
    {
        Stopped = 0,
        Starting = 1,
        Decoding = 2
    }

    public enum RemoteVideoStateReason
    {
    }

    public enum RemoteAudioState
    {
        Stopped = 0,
        Starting = 1,
        Decoding = 2
    }

    public enum RemoteAudioStateReason
    {
    }

    public enum QualityAdaptIndication
    {
    }

    /// <summary>
    /// Failed is 3. Any value above that casts through unnamed.
    /// </summary>
    public enum LocalVideoStreamState
    {
        Stopped = 0,
        Capturing = 1,
        Encoding = 2,
        Failed = 3
    }

    public enum LocalVideoStreamError
    {
    }

    public enum LocalAudioStreamState
    {
        Stopped = 0,
        Recording = 1,
        Encoding = 2,
        Failed = 3
    }

    public enum LocalAudioStreamError
    {
    }
}
