// Stand-in for the vendor SDK wrapper: Kwai's engine context (Rain.Kwai.KwaiRtcEngineContext), the app name,
// version and user id an engine is initialised with, and the callbacks the engine fires through it.
using System;
using System.Threading;
using Rain.LiveSDK;

namespace Rain.Kwai
{
    public class KwaiRtcEngineContext : IDisposable
    {
        public KwaiRtcEngineContext(string appName, string appVersion, ulong userId)
        {
            AppName = appName;
            AppVersion = appVersion;
            UserId = userId;
        }

        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public ulong UserId { get; set; }
        public bool Disposed { get; private set; }

        public void Dispose()
        {
            Disposed = true;
        }

        #region Callbacks (parameters as Kwai gives them: user ids as ulong, enums as int)
#pragma warning disable 67 // raised by name, through Raise
        public event Action<string, bool, int> OnJoinChannel;
        public event Action<string, bool, int> OnLeaveChannel;
        public event Action<bool, KwaiScreenCaptureInfo[]> OnGetScreenCaptureInfo;
        public event Action<DeviceInfo[]> OnGetDevices;
        public event Action<string, bool, int> OnSetDevice;
        public event Action<string, int, string> OnWarning;
        public event Action<string, int, string> OnError;
        public event Action<string, KwaiNetworkStats> OnNetworkQuality;
        public event Action<string, KwaiRtcStats> OnRtcStats;
        public event Action<string, ulong> OnUserJoined;
        public event Action<string, ulong> OnUserOffline;
        public event Action<string, ulong[]> OnActiveSpeakersChanged;
        public event Action<string, ulong> OnRemoteScreenCaptureStarted;
        public event Action<string, ulong> OnRemoteScreenCaptureStopped;
        public event Action<string> OnLocalScreenCaptureStopped;
        public event Action<string, ulong> OnRemoteMicMute;
        public event Action<string, ulong> OnRemoteMicUnmute;
        public event Action<string, ulong> OnRemoteVideoMute;
        public event Action<string, ulong> OnRemoteVideoUnmute;
        public event Action<string, KwaiMicrophoneInfo> OnMicrophoneInfo;
        public event Action<string, KwaiLocalVideoStats> OnLocalVideoStats;
        public event Action<string, KwaiRemoteVideoStats> OnRemoteVideoStats;
        public event Action<string, KwaiLocalAudioStats> OnLocalAudioStats;
        public event Action<string, KwaiRemoteAudioStats> OnRemoteAudioStats;
        public event Action<string, int, int> OnAudioDeviceStateChanged;
        public event Action<string, int, int> OnVideoDeviceStateChanged;
        public event Action<string> OnMediaConnected;
        public event Action<string> OnMediaDisconnected;
        public event Action<string, string, int, int> OnRtmpStreamingStateChanged;
#pragma warning restore 67

        /// <summary>
        /// Fires the callback of that name.
        /// </summary>
        internal void Raise(string name, params object[] args)
        {
            Callbacks.Raise(this, name, args);
        }

        /// <summary>
        /// Fires the callback of that name later, on a pool thread, with the arguments args gives there:
        /// the way Kwai answers its asynchronous calls (device and screen lists).
        /// </summary>
        internal void Post(string name, Func<object[]> args)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try { Raise(name, args()); }
                catch { }
            });
        }
        #endregion
    }
}
