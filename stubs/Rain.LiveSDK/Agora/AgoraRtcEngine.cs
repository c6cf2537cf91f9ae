// Stand-in for the vendor SDK wrapper: Agora's engine class (Rain.Agora.AgoraRtcEngine). It keeps the
// state the calls set and fires the callbacks through the context it was initialised with.
using System;

namespace Rain.Agora
{
    public class AgoraRtcEngine : IDisposable
    {
        // Agora's error codes; the calls return them negated.
        internal const int ERR_INVALID_ARGUMENT = 2;
        internal const int ERR_NOT_READY = 3;
        internal const int ERR_NOT_INITIALIZED = 7;
        internal const int ERR_INVALID_APP_ID = 101;

        public static AgoraRtcEngine CreateAgoraRtcEngine()
        {
            return new AgoraRtcEngine();
        }

        private AgoraRtcEngine()
        {
            // Agora's defaults: the audio module and local capture on, the video module off.
            ClientRole = 2;
            AudioEnabled = true;
            LocalAudioEnabled = true;
            LocalVideoEnabled = true;
        }

        #region State
        public AgoraRtcEngineContext Context { get; private set; }
        public bool Disposed { get; private set; }
        public int ChannelProfile { get; private set; }
        public int ClientRole { get; private set; }
        public int VolumeIndicationInterval { get; private set; }
        public int VolumeIndicationSmooth { get; private set; }
        public bool VolumeIndicationVad { get; private set; }
        public bool AudioEnabled { get; private set; }
        public bool VideoEnabled { get; private set; }
        public bool LocalAudioEnabled { get; private set; }
        public bool LocalVideoEnabled { get; private set; }
        public bool LocalAudioMuted { get; private set; }
        public bool LocalVideoMuted { get; private set; }
        #endregion

        public void Dispose()
        {
            Context = null;
            Disposed = true;
        }

        public int Initialize(AgoraRtcEngineContext context)
        {
            if (context == null || string.IsNullOrEmpty(context.AppId))
            {
                return -ERR_INVALID_APP_ID;
            }
            Context = context;
            return 0;
        }

        public int SetChannelProfile(int profile)
        {
            return Call(() => ChannelProfile = profile);
        }

        public int SetClientRole(int role)
        {
            return Call(() => ClientRole = role);
        }

        public int EnableAudioVolumeIndication(int interval, int smooth, bool report_vad)
        {
            return Call(() =>
            {
                VolumeIndicationInterval = interval;
                VolumeIndicationSmooth = smooth;
                VolumeIndicationVad = report_vad;
            });
        }

        public int EnableAudio(bool enable)
        {
            return Call(() => AudioEnabled = enable);
        }

        public int EnableVideo(bool enable)
        {
            return Call(() => VideoEnabled = enable);
        }

        public int EnableLocalAudio(bool enable)
        {
            return Call(() => LocalAudioEnabled = enable);
        }

        public int EnableLocalVideo(bool enable)
        {
            return Call(() => LocalVideoEnabled = enable);
        }

        public int MuteLocalAudioStream(bool mute)
        {
            return Call(() => LocalAudioMuted = mute);
        }

        public int MuteLocalVideoStream(bool mute)
        {
            return Call(() => LocalVideoMuted = mute);
        }

        /// <summary>
        /// Runs call when the engine is initialised (0), else answers as Agora does before initialize.
        /// </summary>
        private int Call(Action call)
        {
            return Try(() => { call(); return 0; });
        }

        /// <summary>
        /// Call, for a call that answers a code of its own.
        /// </summary>
        private int Try(Func<int> call)
        {
            if (Context == null)
            {
                return -ERR_NOT_INITIALIZED;
            }
            return call();
        }
    }
}
