// Stand-in for the vendor SDK wrapper: Agora's engine context (Rain.Agora.AgoraRtcEngineContext),
// the app id, window context and area code an engine is initialised with, and the callbacks it fires.
using System;
using Rain.LiveSDK;

namespace Rain.Agora
{
    public class AgoraRtcEngineContext : IDisposable
    {
        public AgoraRtcEngineContext(string appId, IntPtr context, uint areaCode)
        {
            AppId = appId;
            Context = context;
            AreaCode = areaCode;
        }

        public string AppId { get; set; }
        public IntPtr Context { get; set; }
        public uint AreaCode { get; set; }
        public bool Disposed { get; private set; }

        public void Dispose()
        {
            Disposed = true;
        }

        #region Callbacks (parameters as Agora gives them: uids as uint, enums as int)
#pragma warning disable 67 // raised by name, through Raise
        public event Action<string, uint, int> OnJoinChannelSuccess;
        public event Action<string, uint, int> OnRejoinChannelSuccess;
        public event Action<int, string> OnWarning;
        public event Action<int, string> OnError;
        public event Action<uint, int, ushort, ushort> OnAudioQuality;
        public event Action<AgoraAudioVolumeInfos, uint, int> OnAudioVolumeIndication;
        public event Action<AgoraRtcStats> OnLeaveChannel;
        public event Action<AgoraRtcStats> OnRtcStats;
        public event Action<string, int, int> OnAudioDeviceStateChanged;
        public event Action<string, int, int> OnVideoDeviceStateChanged;
        public event Action<uint, int, int> OnNetworkQuality;
        public event Action<int, int, int> OnFirstLocalVideoFrame;
        public event Action<uint, int, int, int> OnFirstRemoteVideoFrame;
        public event Action<int> OnFirstLocalVideoFramePublished;
        public event Action<int> OnFirstLocalAudioFramePublished;
        public event Action<uint, int> OnUserJoined;
        public event Action<uint, int> OnUserOffline;
        public event Action<uint, bool> OnUserMuteVideo;
        public event Action<int, string, string> OnApiCallExecuted;
        public event Action<AgoraLocalVideoStats> OnLocalVideoStats;
        public event Action<AgoraRemoteVideoStats> OnRemoteVideoStats;
        public event Action OnConnectionLost;
        public event Action<int> OnLastmileQuality;
        public event Action<string, int, int> OnRtmpStreamingStateChanged;
        public event Action OnTranscodingUpdated;
        public event Action<int, int> OnLocalAudioStateChanged;
        public event Action<int, int> OnLocalVideoStateChanged;
        public event Action<uint, int, int, int> OnRemoteAudioStateChanged;
        public event Action<uint, int, int, int> OnRemoteVideoStateChanged;
        public event Action<uint> OnActiveSpeaker;
        public event Action<int, int, bool> OnAudioDeviceVolumeChanged;
#pragma warning restore 67

        /// <summary>
        /// Fires the callback of that name.
        /// </summary>
        internal void Raise(string name, params object[] args)
        {
            Callbacks.Raise(this, name, args);
        }
        #endregion
    }
}
