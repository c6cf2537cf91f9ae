// Stand-in for the vendor SDK wrapper: Kwai's device managers (Rain.Kwai.KwaiAudioDeviceManager,
// Rain.Kwai.KwaiVideoDeviceManager) over the two virtual devices of each kind. As Kwai does, they answer
// the lists and the chosen device later, through the context's OnGetDevices, and a choice "with result"
// through OnSetDevice.
using System;
using Rain.LiveSDK;

namespace Rain.Kwai
{
    public class KwaiAudioDeviceManager : IDisposable
    {
        private readonly KwaiRtcEngine _engine;
        private readonly Ticker _test = new Ticker();

        internal KwaiAudioDeviceManager(KwaiRtcEngine engine)
        {
            _engine = engine;
            PlaybackDevice = VirtualDevices.Speakers[0].Id;
            RecordingDevice = VirtualDevices.Microphones[0].Id;
            SpeakerVolume = 100;
            MicrophoneVolume = 100;
        }

        #region State
        public bool Disposed { get; private set; }
        public string PlaybackDevice { get; private set; }
        public string RecordingDevice { get; private set; }
        public int SpeakerVolume { get; private set; }
        public int MicrophoneVolume { get; private set; }

        /// <summary>
        /// The file the playback test plays, or null.
        /// </summary>
        public string PlaybackTestFile { get; private set; }
        public bool RecordingTesting { get; private set; }
        public bool LoopbackTesting { get; private set; }
        #endregion

        public void Dispose()
        {
            _test.Stop();
            Disposed = true;
        }

        public int GetPlaybackDevices()
        {
            return KwaiDevices.List(_engine, VirtualDevices.Speakers, DeviceInfo.AUDIO_PLAYOUT_DEVICE);
        }

        public int GetRecordingDevices()
        {
            return KwaiDevices.List(_engine, VirtualDevices.Microphones, DeviceInfo.AUDIO_RECORDING_DEVICE);
        }

        public int GetPlaybackDevice()
        {
            return KwaiDevices.List(_engine, KwaiDevices.Only(VirtualDevices.Speakers, PlaybackDevice), DeviceInfo.AUDIO_PLAYOUT_DEVICE);
        }

        public int GetRecordingDevice()
        {
            return KwaiDevices.List(_engine, KwaiDevices.Only(VirtualDevices.Microphones, RecordingDevice), DeviceInfo.AUDIO_RECORDING_DEVICE);
        }

        public int SetPlaybackDevice(string deviceId)
        {
            return KwaiDevices.Choose(_engine, VirtualDevices.Speakers, deviceId, false, id => PlaybackDevice = id);
        }

        public int SetPlaybackDeviceWithResult(string deviceId)
        {
            return KwaiDevices.Choose(_engine, VirtualDevices.Speakers, deviceId, true, id => PlaybackDevice = id);
        }

        public int SetRecordingDevice(string deviceId)
        {
            return KwaiDevices.Choose(_engine, VirtualDevices.Microphones, deviceId, false, id => RecordingDevice = id);
        }

        public int SetRecordingDeviceWithResult(string deviceId)
        {
            return KwaiDevices.Choose(_engine, VirtualDevices.Microphones, deviceId, true, id => RecordingDevice = id);
        }

        public int AdjustSpeakerVolume(int volume_percent)
        {
            return Volume(volume_percent, () => SpeakerVolume = volume_percent);
        }

        public int AdjustMicrophoneVolume(int volume_percent)
        {
            return Volume(volume_percent, () => MicrophoneVolume = volume_percent);
        }

        /// <summary>
        /// The volume, 0 to 100 (a negative code on failure).
        /// </summary>
        public int GetSpeakerVolume()
        {
            return SpeakerVolume;
        }

        public int GetMicrophoneVolume()
        {
            return MicrophoneVolume;
        }

        public int StartPlaybackDeviceTest(string testAudioFilePath)
        {
            if (string.IsNullOrEmpty(testAudioFilePath))
            {
                return -KwaiRtcEngine.ERR_INVALID_ARGUMENT;
            }
            PlaybackTestFile = testAudioFilePath;
            return 0;
        }

        public int StopPlaybackDeviceTest()
        {
            if (PlaybackTestFile == null)
            {
                return -KwaiRtcEngine.ERR_NOT_READY;
            }
            PlaybackTestFile = null;
            return 0;
        }

        /// <summary>
        /// Tests the microphone: its information (OnMicrophoneInfo) every indicationInterval ms.
        /// </summary>
        public int StartRecordingDeviceTest(int indicationInterval)
        {
            return StartTest(indicationInterval, () => RecordingTesting = true);
        }

        public int StopRecordingDeviceTest()
        {
            return StopTest(RecordingTesting, () => RecordingTesting = false);
        }

        /// <summary>
        /// Tests the microphone into the speaker: the microphone's information every indicationInterval ms.
        /// </summary>
        public int StartAudioDeviceLoopbackTest(int indicationInterval)
        {
            return StartTest(indicationInterval, () => LoopbackTesting = true);
        }

        public int StopAudioDeviceLoopbackTest()
        {
            return StopTest(LoopbackTesting, () => LoopbackTesting = false);
        }

        private static int Volume(int volume, Action set)
        {
            if (volume < 0 || volume > 100)
            {
                return -KwaiRtcEngine.ERR_INVALID_ARGUMENT;
            }
            set();
            return 0;
        }

        private int StartTest(int interval, Action set)
        {
            if (RecordingTesting || LoopbackTesting)
            {
                return -KwaiRtcEngine.ERR_NOT_READY;
            }
            set();
            _test.Start(interval, () => _engine.RaiseMicrophoneInfo(false));
            return 0;
        }

        private int StopTest(bool testing, Action set)
        {
            if (!testing)
            {
                return -KwaiRtcEngine.ERR_NOT_READY;
            }
            _test.Stop();
            set();
            return 0;
        }
    }

    public class KwaiVideoDeviceManager : IDisposable
    {
        private readonly KwaiRtcEngine _engine;

        internal KwaiVideoDeviceManager(KwaiRtcEngine engine)
        {
            _engine = engine;
            Device = VirtualDevices.Cameras[0].Id;
        }

        #region State
        public bool Disposed { get; private set; }
        public string Device { get; private set; }

        /// <summary>
        /// The window the device test shows the camera on, or null.
        /// </summary>
        public IntPtr? TestView { get; private set; }
        #endregion

        public void Dispose()
        {
            Disposed = true;
        }

        public int GetVideoDevices()
        {
            return KwaiDevices.List(_engine, VirtualDevices.Cameras, DeviceInfo.VIDEO_CAPTURE_DEVICE);
        }

        public int GetDevice()
        {
            return KwaiDevices.List(_engine, KwaiDevices.Only(VirtualDevices.Cameras, Device), DeviceInfo.VIDEO_CAPTURE_DEVICE);
        }

        public int SetDevice(string deviceId)
        {
            return KwaiDevices.Choose(_engine, VirtualDevices.Cameras, deviceId, false, id => Device = id);
        }

        public int SetDeviceWithResult(string deviceId)
        {
            return KwaiDevices.Choose(_engine, VirtualDevices.Cameras, deviceId, true, id => Device = id);
        }

        public int StartDeviceTest(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero)
            {
                return -KwaiRtcEngine.ERR_INVALID_ARGUMENT;
            }
            TestView = hwnd;
            return 0;
        }

        public int StopDeviceTest()
        {
            if (TestView == null)
            {
                return -KwaiRtcEngine.ERR_NOT_READY;
            }
            TestView = null;
            return 0;
        }
    }

    /// <summary>
    /// How both managers answer.
    /// </summary>
    internal static class KwaiDevices
    {
        /// <summary>
        /// The device of that id among devices, alone; none when there is no such device.
        /// </summary>
        internal static VirtualDevice[] Only(VirtualDevice[] devices, string id)
        {
            return Array.FindAll(devices, d => d.Id == id);
        }

        /// <summary>
        /// Answers devices, of that type, through OnGetDevices later.
        /// </summary>
        internal static int List(KwaiRtcEngine engine, VirtualDevice[] devices, int type)
        {
            KwaiRtcEngineContext context = engine.Context;
            if (context == null)
            {
                return -KwaiRtcEngine.ERR_NOT_INITIALIZED;
            }
            context.Post("OnGetDevices", () => new object[]
            {
                Array.ConvertAll(devices, d => new DeviceInfo { Id = d.Id, Name = d.Name, Type = type, State = DeviceInfo.MEDIA_DEVICE_STATE_ACTIVE })
            });
            return 0;
        }

        /// <summary>
        /// Chooses the device of that id among devices; with result, answers through OnSetDevice later.
        /// </summary>
        internal static int Choose(KwaiRtcEngine engine, VirtualDevice[] devices, string id, bool withResult, Action<string> choose)
        {
            KwaiRtcEngineContext context = engine.Context;
            if (VirtualDevices.Find(devices, id) == null)
            {
                return -KwaiRtcEngine.ERR_INVALID_ARGUMENT;
            }
            if (withResult && context == null)
            {
                return -KwaiRtcEngine.ERR_NOT_INITIALIZED;
            }
            choose(id);
            if (withResult)
            {
                context.Post("OnSetDevice", () => new object[] { id, true, 0 });
            }
            return 0;
        }
    }
}
