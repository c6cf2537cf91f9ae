// Stand-in for the vendor SDK wrapper: Tencent TRTC's parameter records (TRTCParams, TRTCVideoEncParam,
// TRTCTranscodingConfig, TRTCMixUser) as Rain.Tencent wraps them: they hold what is set on them.
using System.Collections.Generic;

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

    public sealed class TencentRTCTranscodingConfig
    {
        private List<TencentRTCMixUser> _mixUsers;

        /// <summary>TRTCTranscodingConfigMode.</summary>
        public int Mode { get; set; }
        public uint AppId { get; set; }
        public uint BizId { get; set; }
        public uint VideoWidth { get; set; }
        public uint VideoHeight { get; set; }
        public uint VideoBitrate { get; set; }
        public uint VideoFramerate { get; set; }
        public uint VideoGOP { get; set; }
        public uint BackgroundColor { get; set; }
        public string BackgroundImage { get; set; }
        public uint AudioSampleRate { get; set; } = 48000;
        public uint AudioBitrate { get; set; } = 64;
        public uint AudioChannels { get; set; } = 1;

        public List<TencentRTCMixUser> GetMixUsersArray()
        {
            return _mixUsers;
        }

        public void SetMixUsersArray(List<TencentRTCMixUser> mixUsers)
        {
            _mixUsers = mixUsers;
        }

        public void Dispose() { }

        internal TencentRTCTranscodingConfig Copy()
        {
            var copy = (TencentRTCTranscodingConfig)MemberwiseClone();
            copy._mixUsers = _mixUsers == null ? null : new List<TencentRTCMixUser>(_mixUsers);
            return copy;
        }
    }

    public sealed class TencentRTCMixUser
    {
        public string UserId { get; set; }
        public string RoomId { get; set; }
        public TencentRECT Rect { get; set; } = new TencentRECT();
        public int ZOrder { get; set; }
        public bool PureAudio { get; set; }
        /// <summary>TRTCVideoStreamType.</summary>
        public int StreamType { get; set; }

        public void Dispose() { }
    }
}
