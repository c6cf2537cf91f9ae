// Stand-in for the vendor SDK wrapper: Agora's audio device manager (Rain.Agora.AgoraAudioDeviceManager),
// over the virtual microphones and speakers; its device tests report volumes as Agora does.
using System;
using System.Collections.Generic;
using Rain.LiveSDK;

namespace Rain.Agora
{
    public class AgoraAudioDeviceManager : IDisposable
    {
        // MEDIA_DEVICE_TYPE
        internal const int AUDIO_PLAYOUT_DEVICE = 0;
        internal const int AUDIO_RECORDING_DEVICE = 1;
        // The uids the device tests report the microphone and the speaker with; the playback test's interval.
        internal const uint RECORDING_UID = 0;
        internal const uint PLAYBACK_UID = 1;
        internal const int PLAYBACK_TEST_INTERVAL = 100;
        internal const int MAX_VOLUME = 255;

        private readonly AgoraRtcEngine _engine;
        private readonly Ticker _recordingTest = new Ticker();
        private readonly Ticker _playbackTest = new Ticker();
        private readonly Ticker _loopbackTest = new Ticker();

        internal AgoraAudioDeviceManager(AgoraRtcEngine engine)
        {
            _engine = engine;
            PlaybackDevice = VirtualDevices.Speakers[0].Id;
            RecordingDevice = VirtualDevices.Microphones[0].Id;
            PlaybackVolume = MAX_VOLUME;
            RecordingVolume = MAX_VOLUME;
        }

        public string PlaybackDevice { get; private set; }
        public int PlaybackVolume { get; private set; }
        public bool PlaybackMuted { get; private set; }
        public string RecordingDevice { get; private set; }
        public int RecordingVolume { get; private set; }
        public bool RecordingMuted { get; private set; }

        /// <summary>
        /// What the microphone and the speaker give, 0 to 255.
        /// </summary>
        internal uint RecordingLevel { get { return RecordingMuted ? 0 : (uint)RecordingVolume; } }
        internal uint PlaybackLevel { get { return PlaybackMuted ? 0 : (uint)PlaybackVolume; } }

        public void Dispose()
        {
            _recordingTest.Stop();
            _playbackTest.Stop();
            _loopbackTest.Stop();
        }

        #region Speakers
        public AgoraAudioDevices EnumeratePlaybackDevices()
        {
            return new AgoraAudioDevices(VirtualDevices.Speakers);
        }

        public int SetPlaybackDevice(string deviceId)
        {
            if (VirtualDevices.Find(VirtualDevices.Speakers, deviceId) == null)
            {
                return -AgoraRtcEngine.ERR_INVALID_ARGUMENT;
            }
            PlaybackDevice = deviceId;
            return 0;
        }

        public int GetPlaybackDevice(out string deviceId)
        {
            deviceId = PlaybackDevice;
            return 0;
        }

        public int GetPlaybackDeviceInfo(out string deviceId, out string deviceName)
        {
            deviceId = PlaybackDevice;
            deviceName = VirtualDevices.Find(VirtualDevices.Speakers, deviceId).Name;
            return 0;
        }

        public int SetPlaybackDeviceVolume(int volume)
        {
            if (volume < 0 || volume > MAX_VOLUME)
            {
                return -AgoraRtcEngine.ERR_INVALID_ARGUMENT;
            }
            PlaybackVolume = volume;
            _engine.Raise("OnAudioDeviceVolumeChanged", AUDIO_PLAYOUT_DEVICE, PlaybackVolume, PlaybackMuted);
            return 0;
        }

        public int GetPlaybackDeviceVolume(out int volume)
        {
            volume = PlaybackVolume;
            return 0;
        }

        public int SetPlaybackDeviceMute(bool mute)
        {
            PlaybackMuted = mute;
            _engine.Raise("OnAudioDeviceVolumeChanged", AUDIO_PLAYOUT_DEVICE, PlaybackVolume, PlaybackMuted);
            return 0;
        }

        public int GetPlaybackDeviceMute(out bool mute)
        {
            mute = PlaybackMuted;
            return 0;
        }

        /// <summary>
        /// Plays the file on the speaker; its volume comes every 100 ms with uid 1.
        /// </summary>
        public int StartPlaybackDeviceTest(string testAudioFilePath)
        {
            // Only a null or empty path is refused, and the file is never opened or played. The
            // volume reported is the set playback volume (0 when muted), not a level measured from
            // sound. Agora plays the file through the speaker.
            if (string.IsNullOrEmpty(testAudioFilePath))
            {
                return -AgoraRtcEngine.ERR_INVALID_ARGUMENT;
            }
            _playbackTest.Start(PLAYBACK_TEST_INTERVAL, () => Indicate(PLAYBACK_UID, PlaybackLevel));
            return 0;
        }

        public int StopPlaybackDeviceTest()
        {
            _playbackTest.Stop();
            return 0;
        }
        #endregion

        #region Microphones
        public AgoraAudioDevices EnumerateRecordingDevices()
        {
            return new AgoraAudioDevices(VirtualDevices.Microphones);
        }

        public int SetRecordingDevice(string deviceId)
        {
            if (VirtualDevices.Find(VirtualDevices.Microphones, deviceId) == null)
            {
                return -AgoraRtcEngine.ERR_INVALID_ARGUMENT;
            }
            RecordingDevice = deviceId;
            return 0;
        }

        public int GetRecordingDevice(out string deviceId)
        {
            deviceId = RecordingDevice;
            return 0;
        }

        public int GetRecordingDeviceInfo(out string deviceId, out string deviceName)
        {
            deviceId = RecordingDevice;
            deviceName = VirtualDevices.Find(VirtualDevices.Microphones, deviceId).Name;
            return 0;
        }

        public int SetRecordingDeviceVolume(int volume)
        {
            if (volume < 0 || volume > MAX_VOLUME)
            {
                return -AgoraRtcEngine.ERR_INVALID_ARGUMENT;
            }
            RecordingVolume = volume;
            _engine.Raise("OnAudioDeviceVolumeChanged", AUDIO_RECORDING_DEVICE, RecordingVolume, RecordingMuted);
            return 0;
        }

        public int GetRecordingDeviceVolume(out int volume)
        {
            volume = RecordingVolume;
            return 0;
        }

        public int SetRecordingDeviceMute(bool mute)
        {
            RecordingMuted = mute;
            _engine.Raise("OnAudioDeviceVolumeChanged", AUDIO_RECORDING_DEVICE, RecordingVolume, RecordingMuted);
            return 0;
        }

        public int GetRecordingDeviceMute(out bool mute)
        {
            mute = RecordingMuted;
            return 0;
        }

        /// <summary>
        /// Records from the microphone; its volume comes at the interval with uid 0.
        /// </summary>
        public int StartRecordingDeviceTest(int indicationInterval)
        {
            // Nothing is recorded. The volume reported is the set recording volume, 0 when muted,
            // while Agora measures what the microphone picks up.
            return StartTest(_recordingTest, indicationInterval, () => Indicate(RECORDING_UID, RecordingLevel));
        }

        public int StopRecordingDeviceTest()
        {
            _recordingTest.Stop();
            return 0;
        }

        /// <summary>
        /// Plays the microphone on the speaker; both volumes come at the interval, uid 0 and uid 1, one callback each.
        /// </summary>
        public int StartAudioDeviceLoopbackTest(int indicationInterval)
        {
            return StartTest(_loopbackTest, indicationInterval, () =>
            {
                Indicate(RECORDING_UID, RecordingLevel);
                Indicate(PLAYBACK_UID, Math.Min(RecordingLevel, PlaybackLevel));
            });
        }

        public int StopAudioDeviceLoopbackTest()
        {
            _loopbackTest.Stop();
            return 0;
        }
        #endregion

        /// <summary>
        /// Starts a device test reporting at interval ms; Agora takes no less than 10.
        /// </summary>
        private static int StartTest(Ticker test, int interval, Action tick)
        {
            if (interval < 10)
            {
                return -AgoraRtcEngine.ERR_INVALID_ARGUMENT;
            }
            test.Start(interval, tick);
            return 0;
        }

        private void Indicate(uint uid, uint level)
        {
            var speaker = new AgoraAudioVolumeInfo(uid, level, uid == RECORDING_UID && level > 0 ? 1u : 0u, string.Empty);
            _engine.IndicateVolumes(new List<AgoraAudioVolumeInfo> { speaker });
        }
    }
}
