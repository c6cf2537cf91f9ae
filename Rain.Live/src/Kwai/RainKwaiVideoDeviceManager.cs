/*
 * Adapts the reflected video device manager to the RainVideoDeviceManager base and turns its
 * callback-driven device queries into blocking calls. GetVideoDevices, SetVideoDevice and
 * GetVideoDevice each subscribe a handler to an event on the engine's EngineContext, reset a
 * result field and start the query through a k-prefixed reflective wrapper. They then poll every
 * 100 ms, for up to 3 s, until the handler fills the field, and unsubscribe in a finally block.
 * The result fields are instance state written by the event handlers and read by the polling
 * loops. Device testing goes through the engine's local preview rather than the target's own test
 * methods.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Rain;

#endregion

namespace Rain.Live.Kwai
{
    /// <summary>
    /// Rain.Kwai.KwaiVideoDeviceManager
    /// </summary>
    public class RainKwaiVideoDeviceManager : RainVideoDeviceManager
    {
        #region Constants

        /// <summary>
        /// Lookup key for RainLiveUtils.GetReflectedType; the constructors reject a null lookup
        /// with NotSupportedException.
        /// </summary>
        private const string CLASSNAME = "Rain.Kwai.KwaiVideoDeviceManager";

        #endregion

        #region Static Fiels

        /// <summary>
        /// 反射类型 Rain.Kwai.KwaiVideoDeviceManager 
        /// </summary>
        internal static Type ReflectedType
        {
            get
            {
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        #endregion

        #region Fiels

        /// <summary>
        /// The engine supplies the EngineContext events used by the blocking queries and the local
        /// preview used by device testing.
        /// </summary>
        private RainKwaiRtcEngine _engine;
        /// <summary>
        /// When false, Dispose only drops the reference and does not call the target's Dispose.
        /// </summary>
        private bool _needRelease = true;
        /// <summary>
        /// Filled by EngineContext_OnGetDevices; null means no non-empty list has arrived since
        /// GetVideoDevices reset it.
        /// </summary>
        private List<DeviceInfo> _deviceInfos;
        /// <summary>
        /// Three states: null while waiting, then the success flag reported by the OnSetDevice
        /// callback.
        /// </summary>
        private bool? _setDeviceSuccess;
        /// <summary>
        /// Filled by EngineContext_OnGetDevice with the first non-empty device id; null means still
        /// waiting.
        /// </summary>
        private string _curDeviceId;
        /// <summary>
        /// The local canvas view saved when a device test starts, so StopVideoDeviceTest can
        /// restore it; it is null if there was no canvas or the canvas had no view.
        /// </summary>
        private IntPtr? _lastLocalView;

        #endregion

        #region Properties

        /// <summary>
        /// IDisposable.Dispose()
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    if (_needRelease)
                    {
                        // Forwarded only for targets this wrapper owns; an exception is swallowed,
                        // and _instance then stays set.
                        CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new Object[] {});
                    }
                    _instance = null;
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// 内部构造函数
        /// </summary>
        private RainKwaiVideoDeviceManager()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }
            _instance = null;
            _engine = null;
            CurReflectedType = ReflectedType;
            _needRelease = true;
        }

        /// <summary>
        ///  内部构造函数
        /// </summary>
        /// <param name="engine">RainKwaiRtcEngine</param>
        /// <param name="instance">注入目标实例</param>
        /// <param name="needRelease">是否需要释放对象</param>
        internal RainKwaiVideoDeviceManager(RainKwaiRtcEngine engine, object instance, bool needRelease)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }
            // The engine is required here because the blocking queries and device tests depend on
            // it.
            if (engine == null)
            {
                throw new ArgumentNullException("engine", "Argument is null.");
            }
            if (instance == null)
            {
                throw new ArgumentNullException("instance", "Argument is null.");
            }
            _engine = engine;
            _instance = instance;
            CurReflectedType = ReflectedType;
            _needRelease = needRelease;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 目标类的注入函数 public int GetVideoDevices()
        /// </summary>
        /// <returns>int</returns>
        public Int32 kGetVideoDevices()
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainKwaiVideoDeviceManager", "Object is disposed.");
            }
            // Returns only the target's status code; the device list itself arrives later through
            // the OnGetDevices event, which GetVideoDevices waits for.
            return (int)CurReflectedType.InvokeMember("GetVideoDevices", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, null);
        }

        /// <summary>
        /// 目标类的注入函数 public int SetDevice(String deviceId)
        /// </summary>
        /// <param name="deviceId">传入参数</param>
        /// <returns>int</returns>
        public Int32 kSetDevice(String deviceId)
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainKwaiVideoDeviceManager", "Object is disposed.");
            }
            // SetVideoDevice uses this variant only when no EngineContext is available, and treats
            // a return code of 0 as success.
            return (int)CurReflectedType.InvokeMember("SetDevice", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { deviceId });
        }

        /// <summary>
        /// 目标类的注入函数 public int SetDeviceWithResult(String deviceId)
        /// </summary>
        /// <param name="deviceId">传入参数</param>
        /// <returns>int</returns>
        public Int32 kSetDeviceWithResult(String deviceId)
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainKwaiVideoDeviceManager", "Object is disposed.");
            }
            // The outcome of this variant is reported through OnSetDevice, and SetVideoDevice
            // waits for that event.
            return (int)CurReflectedType.InvokeMember("SetDeviceWithResult", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { deviceId });
        }

        /// <summary>
        /// 目标类的注入函数 public int GetDevice()
        /// </summary>
        /// <returns>int</returns>
        public Int32 kGetDevice()
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainKwaiVideoDeviceManager", "Object is disposed.");
            }
            // Like kGetVideoDevices, this returns only a status code; GetVideoDevice collects the
            // answer from the OnGetDevices event.
            return (int)CurReflectedType.InvokeMember("GetDevice", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, null);
        }

        /// <summary>
        /// 目标类的注入函数 public int StartDeviceTest(IntPtr hwnd)
        /// </summary>
        /// <param name="hwnd">传入参数</param>
        /// <returns>int</returns>
        public Int32 StartDeviceTest(IntPtr hwnd)
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainKwaiVideoDeviceManager", "Object is disposed.");
            }
            // These two methods forward directly to the target's test methods; the
            // StartVideoDeviceTest and StopVideoDeviceTest overrides below do not call them.
            return (int)CurReflectedType.InvokeMember("StartDeviceTest", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { hwnd });
        }

        /// <summary>
        /// 目标类的注入函数 public int StopDeviceTest()
        /// </summary>
        /// <returns>int</returns>
        public Int32 StopDeviceTest()
        {
            if (_instance == null)
            {
                throw new ObjectDisposedException("RainKwaiVideoDeviceManager", "Object is disposed.");
            }
            return (int)CurReflectedType.InvokeMember("StopDeviceTest", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, null);
        }

        private void EngineContext_OnGetDevices(RainKwaiDeviceInfo[] deviceInfos)
        {
            // A null or empty list is ignored, so _deviceInfos stays null and GetVideoDevices
            // waits out its full timeout and returns null.
            if (deviceInfos != null && deviceInfos.Length > 0)
            {
                List<DeviceInfo> uiDeviceInfos = new List<DeviceInfo>();
                for (int i = 0; i < deviceInfos.Length; i++)
                {
                    // Copies each id and name into the base-class DeviceInfo type.
                    uiDeviceInfos.Add(new DeviceInfo(deviceInfos[i].Id, deviceInfos[i].Name));
                }
                // The field is assigned only after the list is complete, so the polling loop never
                // sees a partly filled list.
                _deviceInfos = uiDeviceInfos;
            }
        }

        /// <summary>
        /// 虚拟函数
        /// 枚举视频设备
        /// </summary>
        /// <returns>List of device</returns>
        public override List<DeviceInfo> GetVideoDevices()
        {
            List<DeviceInfo> uiDeviceInfos = null;
            if (_engine != null && _engine.EngineContext != null)
            {
                // The handler is subscribed before the query starts, so a callback raised during
                // or right after kGetVideoDevices is not missed.
                _engine.EngineContext.OnGetDevices += new RainKwaiRtcEngineContext.GetDevicesEventHandler(EngineContext_OnGetDevices);
                // Cleared after subscribing, so a result left over from an earlier call cannot end
                // this wait early.
                _deviceInfos = null;
                try
                {
                    int ret = this.kGetVideoDevices();
                    // A non-zero status skips the wait, and the method then returns null unless a
                    // callback has already filled the field.
                    if (ret == 0)
                    {
                        // Polls in 100 ms steps: 3000 ms allows 30 sleeps, so the calling thread
                        // blocks for at most about 3 seconds.
                        int remainMs = 3000;
                        while (_deviceInfos == null && remainMs > 0)
                        {
                            remainMs = remainMs - 100;
                            Thread.Sleep(100);
                        }
                    }
                }
                finally
                {
                    // A new delegate with the same target and method compares equal, so this
                    // removes the handler added above, even if the query threw.
                    _engine.EngineContext.OnGetDevices -= new RainKwaiRtcEngineContext.GetDevicesEventHandler(EngineContext_OnGetDevices);
                }
                if (_deviceInfos != null && _deviceInfos.Count > 0)
                {
                    // Returns a copy, so the caller's list stays independent of the field that the
                    // next call resets.
                    uiDeviceInfos = new List<DeviceInfo>(_deviceInfos);
                }
            }
            return uiDeviceInfos;
        }

        private void EngineContext_OnSetDevice(string deviceId, bool success, int errCode)
        {
            // Only the success flag is kept; the device id and error code are ignored, so a
            // callback for any device ends the wait.
            _setDeviceSuccess = success;
        }

        private void EngineContext_OnGetDevice(RainKwaiDeviceInfo[] deviceInfos)
        {
            if(deviceInfos != null && deviceInfos.Length > 0)
            {
                for(int i = 0; i < deviceInfos.Length; i++)
                {
                    // Takes the first entry with a non-empty id; for example, ids "", "cam1",
                    // "cam2" give "cam1". If no entry has an id, the field stays null and the
                    // caller times out.
                    if(!String.IsNullOrEmpty(deviceInfos[i].Id))
                    {
                        _curDeviceId = deviceInfos[i].Id;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 虚拟函数
        /// 设置视频设备
        /// </summary>
        public override bool SetVideoDevice(String deviceId)
        {
            bool ok = false;
            // With an EngineContext, the result comes from the OnSetDevice callback; without one,
            // the synchronous return code decides.
            if (_engine != null && _engine.EngineContext != null)
            {
                _engine.EngineContext.OnSetDevice += new RainKwaiRtcEngineContext.SetDeviceEventHandler(EngineContext_OnSetDevice);
                _setDeviceSuccess = null;
                try
                {
                    // A non-zero return here skips the wait and leaves ok false.
                    int ret = this.kSetDeviceWithResult(deviceId);
                    if (ret == 0)
                    {
                        int remainMs = 3000;
                        while (!_setDeviceSuccess.HasValue && remainMs > 0)
                        {
                            remainMs = remainMs - 100;
                            Thread.Sleep(100);
                        }
                    }
                }
                finally
                {
                    _engine.EngineContext.OnSetDevice -= new RainKwaiRtcEngineContext.SetDeviceEventHandler(EngineContext_OnSetDevice);
                }
                // A timeout leaves _setDeviceSuccess null, so ok stays false; a callback reporting
                // false also yields false.
                if (_setDeviceSuccess.HasValue)
                {
                    ok = _setDeviceSuccess.Value;
                }
            }
            else
            {
                // No EngineContext is available on this path, so kSetDevice's return code is the
                // only result.
                int ret = this.kSetDevice(deviceId);
                ok = (ret == 0);
            }
            return ok;
        }

        /// <summary>
        /// 虚拟函数
        /// 获取当前视频设备ID
        /// </summary>
        public override String GetVideoDevice()
        {
            String curDeviceId = null;
            if (_engine != null && _engine.EngineContext != null)
            {
                // Listens on the same OnGetDevices event as the device list, but through
                // EngineContext_OnGetDevice, which keeps only the first non-empty id.
                _engine.EngineContext.OnGetDevices += new RainKwaiRtcEngineContext.GetDevicesEventHandler(EngineContext_OnGetDevice);
                _curDeviceId = null;
                try
                {
                    int ret = this.kGetDevice();
                    if (ret == 0)
                    {
                        int remainMs = 3000;
                        while (_curDeviceId == null && remainMs > 0)
                        {
                            remainMs = remainMs - 100;
                            Thread.Sleep(100);
                        }
                    }
                }
                finally
                {
                    _engine.EngineContext.OnGetDevices -= new RainKwaiRtcEngineContext.GetDevicesEventHandler(EngineContext_OnGetDevice);
                }
                // An empty or missing id is reported as null, the same as a timeout.
                if (!String.IsNullOrEmpty(_curDeviceId))
                {
                    curDeviceId = _curDeviceId;
                }
            }
            return curDeviceId;
        }

        /// <summary>
        /// 虚拟函数
        /// 启动视频设备测试
        /// </summary>
        public override bool StartVideoDeviceTest(IntPtr hwnd)
        {
            bool ok = false;
            if (_engine != null)
            {
                // A second start while a test is already running returns false without touching
                // the engine.
                if (!this._TestingVideoDevice)
                {
                    if (_engine._LocalVideoCanvas != null)
                    {
                        // Saved before SetupLocalVideo points the engine at hwnd, so the original
                        // view can be put back when the test stops.
                        _lastLocalView = _engine._LocalVideoCanvas.View;
                    }
                    // Local video is enabled, bound to the test window, then previewed;
                    // _TestingVideoDevice is set only if the preview starts.
                    _engine.EnableLocalVideo(true);
                    _engine.SetupLocalVideo(hwnd);
                    ok = _engine.StartPreview();
                    if (ok)
                    {
                        this._TestingVideoDevice = true;
                    }
                }
            }
            return ok;
        }

        /// <summary>
        /// 虚拟函数
        /// 停止视频设备测试
        /// </summary>
        public override bool StopVideoDeviceTest()
        {
            bool ok = false;
            if (_engine != null)
            {
                // SetupLocalVideo is called again only when a view was saved and a local canvas
                // still exists.
                if (_lastLocalView.HasValue && _engine._LocalVideoCanvas != null)
                {
                    _engine.SetupLocalVideo(_lastLocalView.Value);
                }
                // StopPreview runs whether or not a test was started here, and _TestingVideoDevice
                // is cleared only when it reports success.
                ok = _engine.StopPreview();
                if (ok)
                {
                    this._TestingVideoDevice = false;
                }
            }
            return ok;
        }
        #endregion
    }
}
