/*
 * Wraps a reflected video device manager and forwards enumeration, device selection and the device
 * test to it by method name, in the same way as the audio manager. The test override does not call
 * the reflected StartDeviceTest; it drives the owning engine instead. On start it remembers the
 * engine's current local view, points local video at the given window and starts preview. On stop
 * it restores that view and stops preview. _TestingVideoDevice records a successful start, so a
 * second start returns false until a successful stop.
 */
using System;
using System.Collections.Generic;

namespace Rain.Live.Agora
{
    /// <summary>
    /// 视频设备管理类。
    /// </summary>
    public class RainAgoraVideoDeviceManager : RainVideoDeviceManager
    {
        #region Dispose
        /// <summary>
        /// Releases the reflected manager only when owned. A swallowed exception from the reflected
        /// Dispose leaves _instance set.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    if (_needRelease)
                    {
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
        private const string CLASSNAME = "Rain.Agora.AgoraVideoDeviceManager";
        internal static Type ReflectedType { get { return RainLiveUtils.GetReflectedType(CLASSNAME); } }
        #endregion

        #region Property
        /// <summary>
        /// When false, Dispose only drops the reference to the reflected manager.
        /// </summary>
        private bool _needRelease = true;
        /// <summary>
        /// Engine whose local video canvas and preview the test overrides manipulate; without it
        /// both test overrides return false.
        /// </summary>
        private RainAgoraRtcEngine _engine = null;
        /// <summary>
        /// Nullable so that "no view captured" is distinct from a zero handle. It is set only when
        /// the engine had a local canvas when the test started.
        /// </summary>
        private IntPtr? _lastLocalView = null;
        /// <summary>
        /// Resets every field explicitly and binds no engine or instance.
        /// </summary>
        private RainAgoraVideoDeviceManager()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            _instance = null;
            _engine = null;
            CurReflectedType = ReflectedType;
            _needRelease = true;
        }
        /// <summary>
        /// Both engine and instance must be non-null; needRelease decides whether Dispose also
        /// disposes the reflected manager.
        /// </summary>
        internal RainAgoraVideoDeviceManager(RainAgoraRtcEngine engine, object instance, bool needRelease)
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
        /// The returned collection wrapper owns its reflected object, so the caller must Dispose
        /// it. Returns null when the reflected call yields null.
        /// </summary>
        public RainAgoraVideoDevices EnumerateVideoDevices()
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraVideoDeviceManager", "Object is disposed."); }
            object instance = CurReflectedType.InvokeMember("EnumerateVideoDevices",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               null);
            if (instance != null)
            {
                return new RainAgoraVideoDevices(instance, true);
            }
            return null;
        }

        public int SetDevice(string deviceId)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraVideoDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("SetDevice",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               new object[] { deviceId });
        }

        /// <summary>
        /// One-slot array so that InvokeMember can write the out parameter back into args[0].
        /// </summary>
        public int GetDevice(out string deviceId)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraVideoDeviceManager", "Object is disposed."); }
            object[] args = new object[1];
            int res = (int)CurReflectedType.InvokeMember("GetDevice",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               args);
            deviceId = (string)args[0];
            return res;
        }

        /// <summary>
        /// Forwarded directly to the reflected manager; StartVideoDeviceTest uses the engine's
        /// preview instead of this method.
        /// </summary>
        public int StartDeviceTest(System.IntPtr hwnd)
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraVideoDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("StartDeviceTest",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               new object[] { hwnd });
        }

        public int StopDeviceTest()
        {
            if (_instance == null) { throw new ObjectDisposedException("RainAgoraVideoDeviceManager", "Object is disposed."); }
            return (int)CurReflectedType.InvokeMember("StopDeviceTest",
               System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
               null,
               _instance,
               null);
        }

        #region RainVideoDeviceManager
        /// <summary>
        /// Copies Id and Name out before disposing the collection. Returns null, not an empty list,
        /// when there are no devices.
        /// </summary>
        public override System.Collections.Generic.List<DeviceInfo> GetVideoDevices()
        {
            RainAgoraVideoDevices videoDevices = EnumerateVideoDevices();
            List<DeviceInfo> devices = null;
            if (videoDevices != null && videoDevices.Count > 0)
            {
                devices = new List<DeviceInfo>();
                for (int i = 0; i < videoDevices.Count; i++)
                {
                    devices.Add(new DeviceInfo(videoDevices[i].Id, videoDevices[i].Name));
                }
            }
            if (videoDevices != null)
            {
                videoDevices.Dispose();
            }
            return devices;
        }
        /// <summary>
        /// True only when the reflected call returns 0.
        /// </summary>
        public override bool SetVideoDevice(string deviceId)
        {
            return (SetDevice(deviceId) == 0);
        }
        /// <summary>
        /// The result code is ignored, so a failed call returns whatever was written to the out
        /// slot.
        /// </summary>
        public override string GetVideoDevice()
        {
            string deviceId = null;
            GetDevice(out deviceId);
            return deviceId;
        }
        /// <summary>
        /// Returns false when no engine is attached or a test is already running, whereas the audio
        /// start overrides return true in that case.
        /// </summary>
        public override bool StartVideoDeviceTest(System.IntPtr hwnd)
        {
            bool res = false;
            if (_engine != null
                && !_TestingVideoDevice)
            {
                // Saved so that StopVideoDeviceTest can return local video to the view it had
                // before the test.
                if (_engine._LocalVideoCanvas != null)
                {
                    _lastLocalView = _engine._LocalVideoCanvas.View;
                }
                // Enables local video, binds it to the test window, then starts preview. Only
                // StartPreview's result is checked.
                _engine.EnableLocalVideo(true);
                _engine.SetupLocalVideo(hwnd);
                res = _engine.StartPreview();
                if (res)
                {
                    _TestingVideoDevice = true;
                }
            }
            return res;
        }
        /// <summary>
        /// There is no check on _TestingVideoDevice, so this runs even without a prior start.
        /// </summary>
        public override bool StopVideoDeviceTest()
        {
            bool res = false;
            if (_engine != null)
            {
                // Restores the view only when one was captured and the engine still has a canvas.
                // _lastLocalView is not cleared afterwards, so a later stop restores the same view
                // again.
                if (_lastLocalView.HasValue
                    && _engine._LocalVideoCanvas != null)
                {
                    _engine.SetupLocalVideo(_lastLocalView.Value);
                }
                // The test flag clears only when StopPreview reports success.
                res = _engine.StopPreview();
                if (res)
                {
                    _TestingVideoDevice = false;
                }
            }
            return res;
        }
        #endregion
    }
}
