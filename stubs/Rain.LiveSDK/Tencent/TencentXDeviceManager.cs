// Stand-in for the vendor SDK wrapper: Tencent TRTC's device manager (ITXDeviceManager) and device record,
// as Rain.Tencent.TencentXDeviceManager and Rain.Tencent.TencentDeviceInfo wrap them, over the virtual devices.
using System;
using System.Collections.Generic;
using System.IO;
using Rain.LiveSDK;

namespace Rain.Tencent
{
    public sealed class TencentDeviceInfo
    {
        public TencentDeviceInfo()
        {
        }

        public TencentDeviceInfo(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
    }

    public sealed class TencentXDeviceManager
    {
        // TXLiteAVCode ERR_FAILED; TRTCDeviceType microphone, speaker, camera; TRTCDeviceState active
        private const int ERR_FAILED = -1;
        private const int Mic = 0, Speaker = 1, Camera = 2;
        private const int DeviceActive = 2;

        private readonly TencentRtcCloud _cloud;
        private readonly Ticker _micTest = new Ticker();
        private readonly Ticker _speakerTest = new Ticker();

        /// <summary>
        /// The device manager of the cloud handed out last; its callbacks go to that cloud's callback.
        /// </summary>
        public TencentXDeviceManager()
        {
            _cloud = TencentRtcCloud.Latest;
            if (_cloud != null)
            {
                _cloud.DeviceManager = this;
            }
        }

        #region State
        public string CurrentCamera { get; private set; } = VirtualDevices.Cameras[0].Id;
        public string CurrentMic { get; private set; } = VirtualDevices.Microphones[0].Id;
        public string CurrentSpeaker { get; private set; } = VirtualDevices.Speakers[0].Id;
        /// <summary>Volumes, 0 to 100; the virtual microphone hears at its volume.</summary>
        public uint MicVolume { get; private set; } = 100;
        public uint SpeakerVolume { get; private set; } = 100;
        /// <summary>The window of the camera test; null when none runs.</summary>
        public IntPtr? CameraTestView { get; private set; }
        #endregion

        public void Dispose()
        {
            _micTest.Stop();
            _speakerTest.Stop();
        }

        private void Raise(string name, params object[] args)
        {
            if (_cloud != null)
            {
                _cloud.Raise(name, args);
            }
        }

        private static List<TencentDeviceInfo> List(VirtualDevice[] devices)
        {
            return new List<TencentDeviceInfo>(Array.ConvertAll(devices, d => new TencentDeviceInfo(d.Id, d.Name)));
        }

        /// <summary>
        /// Makes deviceId of devices current (OnDeviceChange, state active): 0, or ERR_FAILED for an unknown id.
        /// </summary>
        private int Choose(VirtualDevice[] devices, string deviceId, int type, Action<string> choose)
        {
            if (VirtualDevices.Find(devices, deviceId) == null)
            {
                return ERR_FAILED;
            }
            choose(deviceId);
            Raise("OnDeviceChange", deviceId, type, DeviceActive);
            return 0;
        }

        public List<TencentDeviceInfo> GetCameraDevicesList() { return List(VirtualDevices.Cameras); }
        public List<TencentDeviceInfo> GetMicDevicesList() { return List(VirtualDevices.Microphones); }
        public List<TencentDeviceInfo> GetSpeakerDevicesList() { return List(VirtualDevices.Speakers); }
        public string GetCurrentCameraDevice() { return CurrentCamera; }
        public string GetCurrentMicDevice() { return CurrentMic; }
        public string GetCurrentSpeakerDevice() { return CurrentSpeaker; }
        public uint GetCurrentMicDeviceVolume() { return MicVolume; }
        public uint GetCurrentSpeakerVolume() { return SpeakerVolume; }

        public int SetCurrentCameraDevice(string deviceId)
        {
            return Choose(VirtualDevices.Cameras, deviceId, Camera, id => CurrentCamera = id);
        }

        public int SetCurrentMicDevice(string micId)
        {
            return Choose(VirtualDevices.Microphones, micId, Mic, id => CurrentMic = id);
        }

        public int SetCurrentSpeakerDevice(string speakerId)
        {
            return Choose(VirtualDevices.Speakers, speakerId, Speaker, id => CurrentSpeaker = id);
        }

        /// <summary>
        /// Sets the microphone volume (0 to 100; else ERR_FAILED): OnAudioDeviceCaptureVolumeChanged.
        /// </summary>
        public int SetCurrentMicDeviceVolume(uint volume)
        {
            if (volume > 100)
            {
                return ERR_FAILED;
            }
            MicVolume = volume;
            Raise("OnAudioDeviceCaptureVolumeChanged", volume, false);
            return 0;
        }

        /// <summary>
        /// Sets the speaker volume (0 to 100; else ERR_FAILED): OnAudioDevicePlayoutVolumeChanged.
        /// </summary>
        public int SetCurrentSpeakerVolume(uint volume)
        {
            if (volume > 100)
            {
                return ERR_FAILED;
            }
            SpeakerVolume = volume;
            Raise("OnAudioDevicePlayoutVolumeChanged", volume, false);
            return 0;
        }

        /// <summary>
        /// Tests the microphone: OnTestMicVolume with what it hears now and every interval ms.
        /// </summary>
        public int StartMicDeviceTest(uint interval)
        {
            Action tick = () => Raise("OnTestMicVolume", MicVolume);
            tick();
            _micTest.Start((int)interval, tick);
            return 0;
        }

        public int StopMicDeviceTest()
        {
            _micTest.Stop();
            return 0;
        }

        /// <summary>
        /// Plays the file testAudioFilePath on the speaker: OnTestSpeakerVolume now and every 2 s;
        /// ERR_FAILED when there is no such file.
        /// </summary>
        public int StartSpeakerDeviceTest(string testAudioFilePath)
        {
            if (string.IsNullOrEmpty(testAudioFilePath) || !File.Exists(testAudioFilePath))
            {
                return ERR_FAILED;
            }
            Action tick = () => Raise("OnTestSpeakerVolume", SpeakerVolume);
            tick();
            _speakerTest.Start(Ticker.DefaultInterval, tick);
            return 0;
        }

        public int StopSpeakerDeviceTest()
        {
            _speakerTest.Stop();
            return 0;
        }

        /// <summary>
        /// Shows the current camera in rendHwnd; ERR_FAILED without a window.
        /// </summary>
        public int StartCameraDeviceTest(IntPtr rendHwnd)
        {
            if (rendHwnd == IntPtr.Zero)
            {
                return ERR_FAILED;
            }
            CameraTestView = rendHwnd;
            return 0;
        }

        public int StopCameraDeviceTest()
        {
            CameraTestView = null;
            return 0;
        }
    }
}
