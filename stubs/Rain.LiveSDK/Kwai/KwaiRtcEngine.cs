// Stand-in for the vendor SDK wrapper: Kwai's engine class (Rain.Kwai.KwaiRtcEngine). It keeps the state the
// calls set and fires the callbacks through the context it was initialised with.
using System;

namespace Rain.Kwai
{
    public class KwaiRtcEngine : IDisposable
    {
        // Kwai documents no error codes that could be looked up; the calls return these (Agora's numbers) negated.
        internal const int ERR_INVALID_ARGUMENT = 2;
        internal const int ERR_NOT_READY = 3;
        internal const int ERR_NOT_INITIALIZED = 7;

        public static KwaiRtcEngine CreateKwaiRtcEngine()
        {
            return new KwaiRtcEngine();
        }

        private KwaiRtcEngine()
        {
            // Until the caller sets them: the audio module and local capture on, the video module off.
            AudioEnabled = true;
            LocalVideoEnabled = true;
            AudioDeviceManager = new KwaiAudioDeviceManager(this);
            VideoDeviceManager = new KwaiVideoDeviceManager(this);
        }

        #region State
        public KwaiRtcEngineContext Context { get; private set; }
        public bool Disposed { get; private set; }
        public KwaiAudioDeviceManager AudioDeviceManager { get; private set; }
        public KwaiVideoDeviceManager VideoDeviceManager { get; private set; }
        public bool AudioEnabled { get; private set; }
        public bool VideoEnabled { get; private set; }
        public bool LocalVideoEnabled { get; private set; }
        public bool LocalAudioMuted { get; private set; }
        #endregion

        /// <summary>
        /// Releases the engine and its device managers.
        /// </summary>
        public void Dispose()
        {
            AudioDeviceManager.Dispose();
            VideoDeviceManager.Dispose();
            Context = null;
            Disposed = true;
        }

        public int Initialize(KwaiRtcEngineContext context)
        {
            if (context == null)
            {
                return -ERR_INVALID_ARGUMENT;
            }
            Context = context;
            return 0;
        }

        public int EnableAudio(bool enable)
        {
            return Call(() => AudioEnabled = enable);
        }

        public int EnableVideo(bool enable)
        {
            return Call(() => VideoEnabled = enable);
        }

        public int EnableLocalVideo(bool enable)
        {
            return Call(() => LocalVideoEnabled = enable);
        }

        public int MuteLocalAudioStream(bool mute)
        {
            return Call(() => LocalAudioMuted = mute);
        }

        /// <summary>
        /// Sets what set sets, once initialised.
        /// </summary>
        private int Call(Action set)
        {
            if (Context == null)
            {
                return -ERR_NOT_INITIALIZED;
            }
            set();
            return 0;
        }
    }
}
