/*
 * Wraps an audio device manager object of a type loaded by reflection, and forwards each playback,
 * recording and loopback call to it by method name through Type.InvokeMember on the held instance.
 * The low-level methods return the raw integer result. They unpack out parameters from the
 * argument array, which reflection writes back into. The overrides in the lower region give these
 * calls the generic manager's shape: they treat a result of 0 as success, copy device lists into
 * DeviceInfo objects and map a 0–100 volume scale onto 0–255. They also keep test-state flags in
 * step, both here and on the owning engine. Every forwarding method checks _instance first, so
 * after Dispose has cleared it each one throws ObjectDisposedException.
 */
using System;
using System.Collections.Generic;

namespace Rain.Live.Agora
{
    /// <summary>
    /// 音频设备管理类。
    /// </summary>
    public class RainAgoraAudioDeviceManager : RainAudioDeviceManager
    {
        #region Dispose
        /// <summary>
        /// Releases the wrapped object only when this wrapper owns it, then drops the reference so
        /// later calls fail as disposed and a second Dispose does nothing. If the reflected Dispose
        /// throws, the empty catch swallows it before _instance is cleared, so the reference stays
        /// set and a later Dispose tries again.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    if (_needRelease)
                    {
                        // An empty argument array binds to the parameterless Dispose on the
                        // reflected type.
                        CurReflectedType.InvokeMember("Dispose",
                           System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
                           null,
                           _instance,
                           new object[] { });
                    }
                    _instance = null;
                }
            }
            catch { }
        }
        #endregion

        #region Object
        /// <summary>
        /// Type name resolved through RainLiveUtils.GetReflectedType; the ReflectedType property
        /// calls that lookup on every read, since it has no backing field.
        /// </summary>
        private const string CLASSNAME = "Rain.Agora.AgoraAudioDeviceManager";
        internal static Type ReflectedType { get { return RainLiveUtils.GetReflectedType(CLASSNAME); } }
        #endregion

        #region Property
        /// <summary>
        /// When false, Dispose only drops the reference and leaves the wrapped object alive,
        /// because its lifetime is owned elsewhere.
        /// </summary>
        private bool _needRelease = true;
        /// <summary>
        /// Owning engine, whose _TestingSpeaker and _TestingMic flags the test overrides set and
        /// clear.
        /// </summary>
        private RainAgoraRtcEngine _engine = null;
        /// <summary>
        /// Applies the same availability guard as the main constructor but binds no engine or
        /// instance.
        /// </summary>
        private RainAgoraAudioDeviceManager()
        {
            // Throws when either the assembly or the named type cannot be resolved, so no wrapper
            // exists without a type to invoke against.
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            CurReflectedType = ReflectedType;
        }
        /// <summary>
        /// Wraps an existing reflected object; both engine and instance must be non-null.
        /// needRelease decides whether Dispose also disposes that object.
        /// </summary>
        internal RainAgoraAudioDeviceManager(RainAgoraRtcEngine engine, object instance, bool needRelease)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            if (engine == null) { throw new ArgumentNullException("engine", "Argument is null."); }
            if (instance == null) { throw new ArgumentNullException("instance", "Argument is null."); }
            _engine = engine;
            _instance = instance;
            CurReflectedType = ReflectedType;
            _needRelease = needRelease;
        }
        #endregion

        /// <summary>
        /// The returned collection wrapper owns its reflected object (needRelease is true), so the
        /// caller must Dispose it. Returns null when the reflected call yields null.
        /// </summary>
        public RainAgoraAudioDevices EnumeratePlaybackDevices()
        {
            // Disposal is detected only through the null _instance that Dispose leaves behind.
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            object instance = CurReflectedType.InvokeMember("EnumeratePlaybackDevices",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               null);
            if (instance != null)
            {
                return new RainAgoraAudioDevices(instance, true);
            }
            return null;
        }

        /// <summary>
        /// Recording-side counterpart of EnumeratePlaybackDevices, with the same ownership rule and
        /// null result.
        /// </summary>
        public RainAgoraAudioDevices EnumerateRecordingDevices()
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            object instance = CurReflectedType.InvokeMember("EnumerateRecordingDevices",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               null);
            if (instance != null)
            {
                return new RainAgoraAudioDevices(instance, true);
            }
            return null;
        }

        /// <summary>
        /// Returns the reflected method's integer result unchanged; the overrides below treat only
        /// 0 as success.
        /// </summary>
        public int SetPlaybackDevice(string deviceId)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("SetPlaybackDevice",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               new object[] { deviceId });
        }

        /// <summary>
        /// The reflected method takes an out parameter, so a one-slot array is passed and
        /// InvokeMember writes the value back into args[0].
        /// </summary>
        public int GetPlaybackDevice(out string deviceId)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            object[] args = new object[1];
            int res = (int)CurReflectedType.InvokeMember("GetPlaybackDevice",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               args);
            // The cast is a plain reference cast, so a null written back gives a null deviceId.
            deviceId = (string)args[0];
            return res;
        }

        /// <summary>
        /// The two-slot array receives both out values in the reflected method's parameter order:
        /// args[0] holds the id and args[1] the name.
        /// </summary>
        public int GetPlaybackDeviceInfo(out string deviceId, out string deviceName)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            object[] args = new object[2];
            int res = (int)CurReflectedType.InvokeMember("GetPlaybackDeviceInfo",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               args);
            deviceId = (string)args[0];
            deviceName = (string)args[1];
            return res;
        }

        /// <summary>
        /// The path is not checked here; the reflected method alone decides the result for it.
        /// </summary>
        public int StartPlaybackDeviceTest(string testAudioFilePath)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("StartPlaybackDeviceTest",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               new object[] { testAudioFilePath });
        }

        public int StopPlaybackDeviceTest()
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("StopPlaybackDeviceTest",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               null);
        }

        public int SetPlaybackDeviceVolume(int volume)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("SetPlaybackDeviceVolume",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               new object[] { volume });
        }

        /// <summary>
        /// args[0] is unboxed as int, so the reflected out parameter must be exactly int. The value
        /// is on the 0–255 scale that GetSpeakerDeviceVolume converts back from.
        /// </summary>
        public int GetPlaybackDeviceVolume(out int volume)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            object[] args = new object[1];
            int res = (int)CurReflectedType.InvokeMember("GetPlaybackDeviceVolume",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               args);
            volume = (int)args[0];
            return res;
        }

        public int SetPlaybackDeviceMute(bool mute)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("SetPlaybackDeviceMute",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               new object[] { mute });
        }

        /// <summary>
        /// Same write-back pattern, with the value unboxed as bool.
        /// </summary>
        public int GetPlaybackDeviceMute(out bool mute)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            object[] args = new object[1];
            int res = (int)CurReflectedType.InvokeMember("GetPlaybackDeviceMute",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               args);
            mute = (bool)args[0];
            return res;
        }

        public int SetRecordingDevice(string deviceId)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("SetRecordingDevice",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               new object[] { deviceId });
        }

        public int GetRecordingDevice(out string deviceId)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            object[] args = new object[1];
            int res = (int)CurReflectedType.InvokeMember("GetRecordingDevice",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               args);
            deviceId = (string)args[0];
            return res;
        }

        public int GetRecordingDeviceInfo(out string deviceId, out string deviceName)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            object[] args = new object[2];
            int res = (int)CurReflectedType.InvokeMember("GetRecordingDeviceInfo",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               args);
            deviceId = (string)args[0];
            deviceName = (string)args[1];
            return res;
        }

        /// <summary>
        /// indicationInterval is forwarded unchanged. StartMicDeviceTest does not use this method;
        /// it calls the loopback test instead.
        /// </summary>
        public int StartRecordingDeviceTest(int indicationInterval)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("StartRecordingDeviceTest",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
                _instance, new object[] { indicationInterval });
        }

        public int StopRecordingDeviceTest()
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("StopRecordingDeviceTest",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               null);
        }

        public int SetRecordingDeviceVolume(int volume)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("SetRecordingDeviceVolume",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               new object[] { volume });
        }

        /// <summary>
        /// Same int write-back as GetPlaybackDeviceVolume, read back to 0–100 by
        /// GetMicDeviceVolume.
        /// </summary>
        public int GetRecordingDeviceVolume(out int volume)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            object[] args = new object[1];
            int res = (int)CurReflectedType.InvokeMember("GetRecordingDeviceVolume",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               args);
            volume = (int)args[0];
            return res;
        }

        public int SetRecordingDeviceMute(bool mute)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("SetRecordingDeviceMute",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               new object[] { mute });
        }

        public int GetRecordingDeviceMute(out bool mute)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            object[] args = new object[1];
            int res = (int)CurReflectedType.InvokeMember("GetRecordingDeviceMute",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               args);
            mute = (bool)args[0];
            return res;
        }

        /// <summary>
        /// This is the test that StartMicDeviceTest runs, which is why that override also marks the
        /// speaker as under test.
        /// </summary>
        public int StartAudioDeviceLoopbackTest(int indicationInterval)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("StartAudioDeviceLoopbackTest",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
                new object[] { indicationInterval });
        }

        public int StopAudioDeviceLoopbackTest()
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("StopAudioDeviceLoopbackTest",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               null);
        }

        #region RainAudioDeviceManager
        /// <summary>
        /// Copies each entry's Id and Name into a DeviceInfo so the result stays valid after the
        /// collection is disposed. Returns null, not an empty list, when enumeration yields null or
        /// no devices.
        /// </summary>
        public override System.Collections.Generic.List<DeviceInfo> GetSpeakerDevices()
        {
            RainAgoraAudioDevices audioDevices = EnumeratePlaybackDevices();
            List<DeviceInfo> devices = null;
            if (audioDevices != null && audioDevices.Count > 0)
            {
                devices = new List<DeviceInfo>();
                for (int i = 0; i < audioDevices.Count; i++)
                {
                    devices.Add(new DeviceInfo(audioDevices[i].Id, audioDevices[i].Name));
                }
            }
            // The collection is disposed whether or not any devices were copied, which releases
            // the reflected object that EnumeratePlaybackDevices handed over.
            if (audioDevices != null)
            {
                audioDevices.Dispose();
            }
            return devices;
        }
        /// <summary>
        /// Same copy-then-dispose flow as GetSpeakerDevices, over recording devices, with the same
        /// null result for none.
        /// </summary>
        public override System.Collections.Generic.List<DeviceInfo> GetMicDevices()
        {
            RainAgoraAudioDevices audioDevices = EnumerateRecordingDevices();
            List<DeviceInfo> devices = null;
            if (audioDevices != null && audioDevices.Count > 0)
            {
                devices = new List<DeviceInfo>();
                for (int i = 0; i < audioDevices.Count; i++)
                {
                    devices.Add(new DeviceInfo(audioDevices[i].Id, audioDevices[i].Name));
                }
            }
            if (audioDevices != null)
            {
                audioDevices.Dispose();
            }
            return devices;
        }

        /// <summary>
        /// True only when the reflected call returns 0.
        /// </summary>
        public override bool SetSpeakerDevice(string speakerId)
        {
            return (SetPlaybackDevice(speakerId) == 0);
        }
        /// <summary>
        /// The result code is ignored; on failure the caller gets whatever was written to the out
        /// slot, which may be null.
        /// </summary>
        public override string GetSpeakerDevice()
        {
            string deviceId = null;
            GetPlaybackDevice(out deviceId);
            return deviceId;
        }
        /// <summary>
        /// A second call while the test runs returns true without restarting it. Both flags are set
        /// only when the start returned 0 and an engine is attached.
        /// </summary>
        public override bool StartSpeakerDeviceTest(string testAudioFilePath)
        {
            if (!_TestingSpeakerDevice)
            {
                int ret = StartPlaybackDeviceTest(testAudioFilePath);
                if (_engine != null && ret == 0)
                {
                    _engine._TestingSpeaker = true;
                    _TestingSpeakerDevice = true;
                }
                return ret == 0;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// There is no check on _TestingSpeakerDevice here, so the stop is always forwarded, and
        /// the flags are cleared only on a 0 result.
        /// </summary>
        public override bool StopSpeakerDeviceTest()
        {
            int ret = StopPlaybackDeviceTest();
            if (_engine != null && ret == 0)
            {
                _engine._TestingSpeaker = false;
                _TestingSpeakerDevice = false;
            }
            return ret == 0;
        }

        /// <summary>
        /// Clamps to 0–100, then rescales to 0–255 with integer division. For example, 50 becomes
        /// 50*255/100 = 127 and 100 becomes 255, while -5 clamps to 0 and 150 clamps to 100.
        /// </summary>
        public override bool SetSpeakerDeviceVolume(int volume)
        {
            if (volume < 0)
            {
                volume = 0;
            }
            else if (volume > 100)
            {
                volume = 100;
            }
            volume = volume * 255 / 100;
            return (SetPlaybackDeviceVolume(volume) == 0);
        }

        /// <summary>
        /// Reverses the set mapping with truncation, so a stored 127 reads back as 127*100/255 =
        /// 49: setting 50 then reading gives 49. When the call fails the conversion is skipped.
        /// </summary>
        public override int GetSpeakerDeviceVolume()
        {
            int volume = 0;
            if (GetPlaybackDeviceVolume(out volume) == 0)
            {
                volume = volume * 100 / 255;
            }
            return volume;
        }

        /// <summary>
        /// True only when the reflected call returns 0.
        /// </summary>
        public override bool SetMicDevice(string micId)
        {
            return (SetRecordingDevice(micId) == 0);
        }
        /// <summary>
        /// As with GetSpeakerDevice, the result code is ignored.
        /// </summary>
        public override string GetMicDevice()
        {
            string deviceId = null;
            GetRecordingDevice(out deviceId);
            return deviceId;
        }
        /// <summary>
        /// Starts the loopback test rather than the recording test. On success it marks both the
        /// engine's mic and speaker as under test. Repeated calls while the test is active return
        /// true without restarting it.
        /// </summary>
        public override bool StartMicDeviceTest(int interval)
        {
            if (!_TestingMicDevice)
            {
                int ret = StartAudioDeviceLoopbackTest(interval);
                if (_engine != null && ret == 0)
                {
                    _engine._TestingMic = true;
                    _engine._TestingSpeaker = true;
                    _TestingMicDevice = true;
                }
                return ret == 0;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Clears the three flags that StartMicDeviceTest set, but only when the stop returns 0.
        /// </summary>
        public override bool StopMicDeviceTest()
        {
            int ret = StopAudioDeviceLoopbackTest();
            if (_engine != null && ret == 0)
            {
                _engine._TestingMic = false;
                _engine._TestingSpeaker = false;
                _TestingMicDevice = false;
            }
            return ret == 0;
        }

        /// <summary>
        /// Same clamp and 0–255 mapping as SetSpeakerDeviceVolume: 80 becomes 80*255/100 = 204.
        /// </summary>
        public override bool SetMicDeviceVolume(int volume)
        {
            if (volume < 0)
            {
                volume = 0;
            }
            else if (volume > 100)
            {
                volume = 100;
            }
            volume = volume * 255 / 100;
            return (SetRecordingDeviceVolume(volume) == 0);
        }

        /// <summary>
        /// Same truncating mapping back to 0–100 as GetSpeakerDeviceVolume: 204 reads back as 80.
        /// </summary>
        public override int GetMicDeviceVolume()
        {
            int volume = 0;
            if (GetRecordingDeviceVolume(out volume) == 0)
            {
                volume = volume * 100 / 255;
            }
            return volume;
        }
        #endregion
    }
}
