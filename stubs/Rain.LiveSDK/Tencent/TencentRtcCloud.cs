// Stand-in for the vendor SDK wrapper: Tencent TRTC's cloud (ITRTCCloud), as Rain.Tencent.TencentRtcCloud wraps it.
using System;

namespace Rain.Tencent
{
    public sealed class TencentRtcCloud
    {
        private TencentRtcCloudCallback _callback;

        private TencentRtcCloud()
        {
        }

        /// <summary>
        /// TRTC hands every caller the one cloud of the process. The stand-in hands each caller a cloud of its own,
        /// so that two RainTencentRtcCloud objects of one process can be two users in one room; Dispose releases it.
        /// </summary>
        public static TencentRtcCloud GetTRTCShareInstance()
        {
            return new TencentRtcCloud();
        }

        #region State
        public bool Disposed { get; private set; }
        /// <summary>TRTCRoleType: 20 anchor, 21 audience.</summary>
        public int Role { get; private set; } = 20;
        public uint VolumeEvaluationInterval { get; private set; }
        public bool LocalAudioStarted { get; private set; }
        public bool LocalAudioMuted { get; private set; }
        public bool LocalVideoMuted { get; private set; }
        /// <summary>The window the camera is shown in while it runs (Zero: running, not shown); null when stopped.</summary>
        public IntPtr? LocalPreview { get; private set; }
        public TencentRTCVideoEncParam VideoEncParam { get; private set; } = new TencentRTCVideoEncParam();
        public TencentRTCVideoEncParam SubStreamEncParam { get; private set; } = new TencentRTCVideoEncParam();
        #endregion

        public void Initialize(TencentRtcCloudCallback callback)
        {
            _callback = callback;
        }

        public void Dispose()
        {
            _callback = null;
            Disposed = true;
        }

        public void SwitchRole(int role)
        {
            Role = role;
        }

        public void EnableAudioVolumeEvaluation(uint interval)
        {
            VolumeEvaluationInterval = interval;
        }

        public void StartLocalAudio()
        {
            LocalAudioStarted = true;
        }

        public void MuteLocalAudio(bool mute)
        {
            LocalAudioMuted = mute;
        }

        public void MuteLocalVideo(bool mute)
        {
            LocalVideoMuted = mute;
        }

        public void StopLocalPreview()
        {
            LocalPreview = null;
        }

        public void SetVideoEncoderParam(TencentRTCVideoEncParam param)
        {
            if (param != null)
            {
                VideoEncParam = param.Copy();
            }
        }

        public void SetSubStreamEncoderParam(TencentRTCVideoEncParam param)
        {
            if (param != null)
            {
                SubStreamEncParam = param.Copy();
            }
        }
    }
}
