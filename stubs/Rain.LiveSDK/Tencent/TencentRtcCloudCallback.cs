// Stand-in for the vendor SDK wrapper: Tencent TRTC's callback (ITRTCCloudCallback), as
// Rain.Tencent.TencentRtcCloudCallback hands it on in .NET events; the cloud it is given to raises them.
using System;
using System.Reflection;
using Rain.LiveSDK;

namespace Rain.Tencent
{
    public sealed class TencentRtcCloudCallback : IDisposable
    {
#pragma warning disable 67 // bound by the wrapper; those the stand-in fires are raised by name, through Raise
        public event Action<int, int> OnAudioEffectFinished;
        public event Action OnCameraDidReady;
        public event Action OnConnectionLost;
        public event Action OnConnectionRecovery;
        public event Action<string, int, string> OnConnectOtherRoom;
        public event Action<string, int, int> OnDeviceChange;
        public event Action<int, string> OnDisconnectOtherRoom;
        public event Action<int> OnEnterRoom;
        public event Action<int, string, IntPtr> OnError;
        public event Action<int> OnExitRoom;
        public event Action<string> OnFirstAudioFrame;
        public event Action<string, int, int, int> OnFirstVideoFrame;
        public event Action OnMicDidReady;
        public event Action<string, int, int, int> OnMissCustomCmdMsg;
        public event Action<TencentRTCQualityInfo, TencentRTCQualityInfo[], uint> OnNetworkQuality;
        public event Action<int> OnPlayBGMBegin;
        public event Action<int> OnPlayBGMComplete;
        public event Action<uint, uint> OnPlayBGMProgress;
        public event Action<string, int, uint, byte[], uint> OnRecvCustomCmdMsg;
        public event Action<string, byte[], uint> OnRecvSEIMsg;
        public event Action<string> OnRemoteUserEnterRoom;
        public event Action<string, int> OnRemoteUserLeaveRoom;
        public event Action OnScreenCaptureCovered;
        public event Action<int> OnScreenCapturePaused;
        public event Action<int> OnScreenCaptureResumed;
        public event Action OnScreenCaptureStarted;
        public event Action<int> OnScreenCaptureStoped;
        public event Action OnSendFirstLocalAudioFrame;
        public event Action<int> OnSendFirstLocalVideoFrame;
        public event Action<int, string> OnSetMixTranscodingConfig;
        public event Action<TencentRTCSpeedTestResult, uint, uint> OnSpeedTest;
        public event Action<int, string> OnStartPublishCDNStream;
        public event Action<int, string> OnStartPublishing;
        public event Action<TencentRTCStatistics> OnStatistics;
        public event Action<int, string> OnStopPublishCDNStream;
        public event Action<int, string> OnStopPublishing;
        public event Action<int, string> OnSwitchRole;
        public event Action<uint> OnTestMicVolume;
        public event Action<uint> OnTestSpeakerVolume;
        public event Action OnTryToReconnect;
        public event Action<string, bool> OnUserAudioAvailable;
        public event Action<string, bool> OnUserSubStreamAvailable;
        public event Action<string, bool> OnUserVideoAvailable;
        public event Action<TencentRTCVolumeInfo[], uint, uint> OnUserVoiceVolume;
        public event Action<int, string, IntPtr> OnWarning;
        public event Action<int, string> OnSwitchRoom;
        public event Action<uint, bool> OnAudioDeviceCaptureVolumeChanged;
        public event Action<uint, bool> OnAudioDevicePlayoutVolumeChanged;
#pragma warning restore 67

        /// <summary>
        /// Drops every handler.
        /// </summary>
        public void Dispose()
        {
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(this, null);
                }
            }
        }

        /// <summary>
        /// Fires the callback of that name.
        /// </summary>
        internal void Raise(string name, params object[] args)
        {
            Callbacks.Raise(this, name, args);
        }
    }
}
