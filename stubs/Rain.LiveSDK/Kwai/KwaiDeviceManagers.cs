// Stand-in for the vendor SDK wrapper: Kwai's device managers (Rain.Kwai.KwaiAudioDeviceManager,
// Rain.Kwai.KwaiVideoDeviceManager) over the two virtual devices of each kind.
using System;

namespace Rain.Kwai
{
    public class KwaiAudioDeviceManager : IDisposable
    {
        private readonly KwaiRtcEngine _engine;

        internal KwaiAudioDeviceManager(KwaiRtcEngine engine)
        {
            _engine = engine;
        }

        public bool Disposed { get; private set; }

        public void Dispose()
        {
            Disposed = true;
        }
    }

    public class KwaiVideoDeviceManager : IDisposable
    {
        private readonly KwaiRtcEngine _engine;

        internal KwaiVideoDeviceManager(KwaiRtcEngine engine)
        {
            _engine = engine;
        }

        public bool Disposed { get; private set; }

        public void Dispose()
        {
            Disposed = true;
        }
    }
}
