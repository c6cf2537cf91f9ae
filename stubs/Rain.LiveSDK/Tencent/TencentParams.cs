// Stand-in for the vendor SDK wrapper: Tencent TRTC's parameter records (TRTCParams, TRTCVideoEncParam, ...)
// as Rain.Tencent wraps them: they hold what is set on them.
namespace Rain.Tencent
{
    public sealed class TencentRTCParams
    {
        public uint SDKAppId { get; set; }
        public string UserId { get; set; }
        public string UserSig { get; set; }
        public uint RoomId { get; set; }
        /// <summary>TRTCRoleType: 20 anchor (the default), 21 audience.</summary>
        public int Role { get; set; } = 20;
        public string StreamId { get; set; }
        public string UserDefineRecordId { get; set; }
        public string PrivateMapKey { get; set; }
        public string BusinessInfo { get; set; }

        public void Dispose() { }

        internal TencentRTCParams Copy()
        {
            return (TencentRTCParams)MemberwiseClone();
        }
    }

    public sealed class TencentRTCVideoEncParam
    {
        /// <summary>TRTCVideoResolution, TRTC's default 640 x 360.</summary>
        public int VideoResolution { get; set; } = 108;
        /// <summary>TRTCVideoResolutionMode: 0 landscape, 1 portrait.</summary>
        public int ResMode { get; set; }
        public uint VideoFps { get; set; } = 15;
        public uint VideoBitrate { get; set; } = 550;
        public uint MinVideoBitrate { get; set; }
        public bool EnableAdjustRes { get; set; }

        public void Dispose() { }

        internal TencentRTCVideoEncParam Copy()
        {
            return (TencentRTCVideoEncParam)MemberwiseClone();
        }
    }
}
