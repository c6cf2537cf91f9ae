/*
 * TRTC enums with the SDK's values, limited to the members this library uses. The numbers have
 * gaps, such as 0 and 2 here, so always cast by value and never by position. An empty enum still
 * accepts any cast integer.
 */
namespace Rain.Live.Tencent
{
    // TRTC's documented values; only the members this library names.

    public enum TXLiteAVError
    {
    }

    public enum TXLiteAVWarning
    {
    }

    public enum TRTCVideoStreamType
    {
        TRTCVideoStreamTypeBig = 0,
        /// <summary>
        /// Value 1 has no name here, so a stream type of 1 cast to this enum has no member name.
        /// </summary>
        TRTCVideoStreamTypeSub = 2
    }

    public enum TRTCRoleType
    {
        /// <summary>
        /// The value is 20, not 0, so default(TRTCRoleType) is not TRTCRoleAnchor.
        /// </summary>
        TRTCRoleAnchor = 20
    }

    public enum TRTCQuality
    {
    }

    public enum TRTCAppScene
    {
        TRTCAppSceneVideoCall = 0
    }

    public enum TRTCVideoResolutionMode
    {
        TRTCVideoResolutionModeLandscape = 0
    }

    public enum TRTCVideoResolution
    {
        TRTCVideoResolution_640_360 = 108,
        TRTCVideoResolution_1280_720 = 112
    }

    public enum TRTCTranscodingConfigMode
    {
    }

    public enum TRTCScreenCaptureSourceType
    {
        TRTCScreenCaptureSourceTypeScreen = 1
    }

    public enum TRTCDeviceType
    {
    }

    public enum TRTCDeviceState
    {
    }

    public enum TRTCAudioSampleRate
    {
    }
}
