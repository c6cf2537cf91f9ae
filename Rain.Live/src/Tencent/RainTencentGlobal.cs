/*
 * Wraps objects whose types RainLiveUtils resolves by class name at run time, so every
 * constructor, method and property is reached through reflection rather than compiled calls.
 * RainTencentDeviceManager creates and owns one wrapped device-manager object.
 * RainTencentAudioDeviceManager and RainTencentCameraDeviceManager borrow that same object and its
 * reflected type, turning its integer status codes into bools (0 means success) and its device
 * entries into neutral DeviceInfo lists. The camera wrapper also stops the RainTencentRtcCloud
 * local preview before a camera test. Create the device manager first, hand it to the wrappers,
 * and dispose it last, because disposing a wrapper only drops references. RainTencentSIZE and
 * RainTencentRECT wrap plain size and rectangle objects and forward each coordinate property one
 * by one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rain.Live.Tencent
{
    #region ---- DeviceManager ----

    /// <summary>
    /// Owns the reflected device-manager object and forwards camera, microphone and speaker calls
    /// to it by member name. Every public method throws ObjectDisposedException once _instance is
    /// null. Integer results are the wrapped method's raw status codes, and callers treat 0 as
    /// success.
    /// </summary>
    public class RainTencentDeviceManager
        : IDisposable
    {
        #region ---- static ----

        /// <summary>
        /// Full type name handed to RainLiveUtils.GetReflectedType, both when checking support and
        /// when creating the wrapped object.
        /// </summary>
        private const string CLASSNAME = "Rain.Tencent.TencentXDeviceManager";

        /// <summary>
        /// The wrapped object created in the constructor. Null means disposed, and each method
        /// checks this before invoking anything.
        /// </summary>
        private object _instance;

        /// <summary>
        /// Resolved through RainLiveUtils on every access, not cached in this class, so the
        /// constructor may look it up twice.
        /// </summary>
        internal static Type ReflectedType
        {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }

        /// <summary>
        /// Fixed in the constructor and never changed, so calls keep using the type the object was
        /// created from. The audio and camera wrappers copy this value.
        /// </summary>
        internal Type CurReflectedType { get; }

        /// <summary>
        /// Asks the wrapped object to dispose itself and then forgets it. Any exception is
        /// swallowed, so Dispose never throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    // Passes an empty argument array to select the wrapped object's public
                    // parameterless Dispose method.
                    CurReflectedType.InvokeMember("Dispose",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { } );

                    // Runs only if the reflected Dispose returned normally. If that call throws,
                    // the catch skips this line, so the wrapper still counts as live and a later
                    // Dispose tries again.
                    _instance = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// Internal so the audio and camera wrappers can share the same wrapped object and test
        /// whether it is still live.
        /// </summary>
        internal object Instance
        {
            get { return _instance; }
        }

        #endregion

        #region ---- init ----

        /// <summary>
        /// Throws NotSupportedException when either the reflected assembly or the named type cannot
        /// be resolved, before any object is created.
        /// </summary>
        public RainTencentDeviceManager()
        {
            if ( RainLiveUtils.ReflectedAssembly == null ||
                 ReflectedType == null )
            {
                throw new NotSupportedException("TRTC is not supported.");
            }

            // Needs a public parameterless constructor on the reflected type. Any exception from
            // creation propagates to the caller.
            _instance = Activator.CreateInstance(ReflectedType);

            CurReflectedType = ReflectedType;
        }

        #endregion

        #region ---- device management ----

        /// <summary>
        /// Turns the wrapped camera list into RainTencentDeviceInfo objects. The wrapped list is
        /// read through its Count property and Item indexer by reflection, so no compiled list type
        /// is needed.
        /// </summary>
        public List<RainTencentDeviceInfo> GetCameraDevicesList()
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentCameraDeviceManager", "Object is disposed.");
            }

            object list = CurReflectedType.InvokeMember("GetCameraDevicesList",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, null);

            // Stays null unless at least one entry can be read, so callers get null rather than an
            // empty list when the wrapped list is missing or empty.
            List<RainTencentDeviceInfo> deviceInfoList = null;

            if ( list != null )
            {
                // Count is unboxed straight to int, so the wrapped list must expose an int Count
                // property.
                int nCount = (int)list.GetType().InvokeMember("Count",
                    BindingFlags.GetProperty, null, list, null);

                // Item is the reflected name of a C# indexer. If no such property exists, the
                // method returns null instead of failing.
                PropertyInfo propItem = list.GetType().GetProperty("Item");

                if ( nCount > 0 && propItem != null )
                {
                    deviceInfoList = new List<RainTencentDeviceInfo>();

                    for ( int i = 0; i < nCount; i++ )
                    {
                        // The index is passed as the indexer argument array, reading element i.
                        object info = propItem.GetValue(list, new object[] { i });
                        // Null entries are skipped, so the result can be shorter than Count: with
                        // 3 entries where the middle one is null, two objects come back. If every
                        // entry is null, the result is an empty list, not null.
                        if ( info != null )
                        {
                            RainTencentDeviceInfo deviceInfo = 
                                new RainTencentDeviceInfo(info);
                            
                            deviceInfoList.Add(deviceInfo);
                        }
                    }
                }
            }

            return deviceInfoList;
        }

        /// <summary>
        /// Returns the wrapped method's status unchanged.
        /// RainTencentCameraDeviceManager.SetVideoDevice maps 0 to true.
        /// </summary>
        public int SetCurrentCameraDevice (string deviceId)
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentCameraDeviceManager", "Object is disposed.");
            }

            return (int)CurReflectedType.InvokeMember("SetCurrentCameraDevice",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, new object[] { deviceId });
        }

        public string GetCurrentCameraDevice ()
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentCameraDeviceManager", "Object is disposed.");
            }
            
            // A reference cast, so a null result from the wrapped call comes back as null rather
            // than throwing.
            return (string)CurReflectedType.InvokeMember("GetCurrentCameraDevice",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, null);
        }

        /// <summary>
        /// The window handle is passed through as an IntPtr. The camera wrapper stops any local
        /// preview on a different handle before calling this.
        /// </summary>
        public int StartCameraDeviceTest (IntPtr rendHwnd)
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentCameraDeviceManager", "Object is disposed.");
            }
            
            return (int)CurReflectedType.InvokeMember("StartCameraDeviceTest",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, new object[] { rendHwnd });
        }

        public int StopCameraDeviceTest ()
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentCameraDeviceManager", "Object is disposed.");
            }
            
            return (int)CurReflectedType.InvokeMember("StopCameraDeviceTest",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, null);
        }

        /// <summary>
        /// Same Count/Item reading rules as GetCameraDevicesList: null when the list is missing,
        /// empty or has no indexer, and null entries are dropped.
        /// </summary>
        public List<RainTencentDeviceInfo> GetMicDevicesList ()
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            object list = CurReflectedType.InvokeMember("GetMicDevicesList",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, null);

            List<RainTencentDeviceInfo> deviceInfoList = null;

            if ( list != null )
            {
                int nCount = (int)list.GetType().InvokeMember("Count",
                    BindingFlags.GetProperty, null, list, null);

                PropertyInfo propItem = list.GetType().GetProperty("Item");

                if ( nCount > 0 && propItem != null )
                {
                    deviceInfoList = new List<RainTencentDeviceInfo>();

                    for ( int i = 0; i < nCount; i++ )
                    {
                        object info = propItem.GetValue(list, new object[] { i });
                        if ( info != null )
                        {
                            RainTencentDeviceInfo deviceInfo = 
                                new RainTencentDeviceInfo(info);
                            
                            deviceInfoList.Add(deviceInfo);
                        }
                    }
                }
            }

            return deviceInfoList;
        }

        /// <summary>
        /// Same Count/Item reading rules as GetCameraDevicesList, applied to the speaker list.
        /// </summary>
        public List<RainTencentDeviceInfo> GetSpeakerDevicesList ()
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            object list = CurReflectedType.InvokeMember("GetSpeakerDevicesList",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, null);

            List<RainTencentDeviceInfo> deviceInfoList = null;

            if ( list != null )
            {
                int nCount = (int)list.GetType().InvokeMember("Count",
                    BindingFlags.GetProperty, null, list, null);

                PropertyInfo propItem = list.GetType().GetProperty("Item");

                if ( nCount > 0 && propItem != null )
                {
                    deviceInfoList = new List<RainTencentDeviceInfo>();

                    for ( int i = 0; i < nCount; i++ )
                    {
                        object info = propItem.GetValue(list, new object[] { i });
                        if ( info != null )
                        {
                            RainTencentDeviceInfo deviceInfo = 
                                new RainTencentDeviceInfo(info);
                            
                            deviceInfoList.Add(deviceInfo);
                        }
                    }
                }
            }

            return deviceInfoList;
        }

        public int SetCurrentMicDevice (string micId)
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            return (int)CurReflectedType.InvokeMember("SetCurrentMicDevice",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, new object[] { micId });
        }

        public string GetCurrentMicDevice ()
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            return (string)CurReflectedType.InvokeMember("GetCurrentMicDevice",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, null);
        }

        /// <summary>
        /// Takes a uint, so RainTencentAudioDeviceManager casts its int volume before calling.
        /// </summary>
        public int SetCurrentMicDeviceVolume (uint volume)
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            return (int)CurReflectedType.InvokeMember("SetCurrentMicDeviceVolume",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, new object[] { volume });
        }

        public uint GetCurrentMicDeviceVolume ()
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            // The boxed result is unboxed as uint, so the wrapped method must return exactly that
            // type.
            return (uint)CurReflectedType.InvokeMember("GetCurrentMicDeviceVolume",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, null);
        }

        /// <summary>
        /// Accepts an int but forwards a uint, so the argument matches the reflected parameter
        /// type.
        /// </summary>
        public int StartMicDeviceTest (int interval)
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            // In an unchecked context a negative interval wraps, for example -1 becomes
            // 4294967295.
            return (int)CurReflectedType.InvokeMember("StartMicDeviceTest",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, new object[] { (uint)interval });
        }

        public int StopMicDeviceTest ()
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            return (int)CurReflectedType.InvokeMember("StopMicDeviceTest",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, null);
        }

        public int SetCurrentSpeakerDevice (string speakerId)
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            return (int)CurReflectedType.InvokeMember("SetCurrentSpeakerDevice",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, new object[] { speakerId });
        }

        public string GetCurrentSpeakerDevice ()
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            return (string)CurReflectedType.InvokeMember("GetCurrentSpeakerDevice",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, null);
        }

        public int SetCurrentSpeakerVolume (uint volume)
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            return (int)CurReflectedType.InvokeMember("SetCurrentSpeakerVolume",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, new object[] { volume });
        }

        public uint GetCurrentSpeakerVolume ()
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            return (uint)CurReflectedType.InvokeMember("GetCurrentSpeakerVolume",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, null);
        }

        /// <summary>
        /// The path is forwarded unchanged. No null or file-existence check happens here.
        /// </summary>
        public int StartSpeakerDeviceTest (string testAudioFilePath)
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            return (int)CurReflectedType.InvokeMember("StartSpeakerDeviceTest",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, new object[] { testAudioFilePath });
        }

        public int StopSpeakerDeviceTest ()
        {
            if ( _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            return (int)CurReflectedType.InvokeMember("StopSpeakerDeviceTest",
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null, _instance, null);
        }

        #endregion
    }

    /// <summary>
    /// Adapts the shared RainTencentDeviceManager to the RainAudioDeviceManager contract. It maps
    /// status codes to bools and uses the inherited test flags so repeated start calls do not
    /// restart a test.
    /// </summary>
    public class RainTencentAudioDeviceManager
        : RainAudioDeviceManager
    {
        #region ---- member properties ----
        
        /// <summary>
        /// Required to be live at construction. In this class it is only stored and cleared.
        /// </summary>
        private RainTencentRtcCloud _engine;
        /// <summary>
        /// Borrowed, not owned: this class never disposes it.
        /// </summary>
        private RainTencentDeviceManager _deviceManager;

        #endregion
        
        #region ---- init ----

        /// <summary>
        /// Only drops references, leaving the shared device manager alive for other wrappers. Every
        /// method afterwards throws ObjectDisposedException.
        /// </summary>
        public override void Dispose()
        {
            _engine = null;
            _deviceManager = null;
            _instance = null;
        }

        /// <summary>
        /// Private so the wrapper can only be built through the validating constructor.
        /// </summary>
        private RainTencentAudioDeviceManager()
        {
            _engine = null;
            _deviceManager = null;
            _instance = null;
        }

        /// <summary>
        /// Both arguments must be non-null and still hold their wrapped objects. Otherwise
        /// ArgumentNullException is thrown, even when only the inner object is missing.
        /// </summary>
        public RainTencentAudioDeviceManager(
            RainTencentRtcCloud engine,
            RainTencentDeviceManager deviceManager)
        {
            if ( engine == null || engine.Instance == null )
            {
                throw new ArgumentNullException("engine", "Argument is null.");
            }
            
            if ( deviceManager == null ||
                 deviceManager.Instance == null )
            {
                throw new ArgumentNullException("deviceManager", "Argument is null.");
            }

            _engine = engine;
            _deviceManager = deviceManager;

            // Copies the shared wrapped object and its type into the inherited fields. If the
            // device manager is disposed later, this copy stays non-null, but forwarded calls
            // still throw from the device manager's own check.
            _instance = _deviceManager.Instance;
            CurReflectedType = _deviceManager.CurReflectedType;
        }

        #endregion

        #region ---- override methods ----

        /// <summary>
        /// Converts the speaker list into neutral DeviceInfo entries, keeping only Id and Name.
        /// </summary>
        public override List<DeviceInfo> GetSpeakerDevices()
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            List<RainTencentDeviceInfo> deviceInfoList =
                _deviceManager.GetSpeakerDevicesList();

            List<DeviceInfo> neutralDeviceList = null;

            // Keeps the null-for-empty rule: no devices yields null, not an empty list.
            if (deviceInfoList != null &&
                deviceInfoList.Count > 0)
            {
                neutralDeviceList = new List<DeviceInfo>();
                
                for (int i = 0; i < deviceInfoList.Count; i++)
                {
                    neutralDeviceList.Add(new DeviceInfo(deviceInfoList[i].Id,
                                                            deviceInfoList[i].Name));
                }
            }

            return neutralDeviceList;
        }

        public override List<DeviceInfo> GetMicDevices()
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            List<RainTencentDeviceInfo> deviceInfoList =
                _deviceManager.GetMicDevicesList();

            List<DeviceInfo> neutralDeviceList = null;

            if (deviceInfoList != null &&
                deviceInfoList.Count > 0)
            {
                neutralDeviceList = new List<DeviceInfo>();

                for (int i = 0; i < deviceInfoList.Count; i++)
                {
                    neutralDeviceList.Add(new DeviceInfo(deviceInfoList[i].Id,
                                                            deviceInfoList[i].Name));
                }
            }

            return neutralDeviceList;
        }

        public override bool SetSpeakerDevice(string speakerId)
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            // 0 from the wrapped call means success, and any other status becomes false.
            return (_deviceManager.SetCurrentSpeakerDevice(speakerId) == 0);
        }

        public override string GetSpeakerDevice()
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            return (_deviceManager.GetCurrentSpeakerDevice());
        }

        /// <summary>
        /// Starts a speaker test unless one is already marked as running. The inherited flag tracks
        /// that state between calls.
        /// </summary>
        public override bool StartSpeakerDeviceTest(string testAudioFilePath)
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            int ret = 0;

            // When a test is already running, the wrapped call is skipped and ret stays 0, so a
            // repeated start returns true.
            if ( !_TestingSpeakerDevice )
            {
                ret = _deviceManager.StartSpeakerDeviceTest(testAudioFilePath);
                // The flag is set only on a 0 status, so a failed start can be retried.
                _TestingSpeakerDevice = (ret == 0);
            }
            
            return (ret == 0);
        }

        public override bool StopSpeakerDeviceTest()
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            // The wrapped stop is always called, and the flag is cleared even if it fails, so the
            // next start will call the wrapped start again.
            int ret = _deviceManager.StopSpeakerDeviceTest();
            _TestingSpeakerDevice = false;

            return (ret == 0);
        }

        public override bool SetSpeakerDeviceVolume(int volume)
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            // An unchecked int-to-uint cast: -5 would arrive as 4294967291, so callers should pass
            // non-negative volumes.
            return (_deviceManager.SetCurrentSpeakerVolume((uint)volume) == 0);
        }

        public override int GetSpeakerDeviceVolume()
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            // A uint above int.MaxValue would come back negative after this cast in an unchecked
            // context.
            return (int)(_deviceManager.GetCurrentSpeakerVolume());
        }

        public override bool SetMicDevice(string micId)
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            return (_deviceManager.SetCurrentMicDevice(micId) == 0);
        }

        public override string GetMicDevice()
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            return (_deviceManager.GetCurrentMicDevice());
        }

        /// <summary>
        /// Same start-once rule as StartSpeakerDeviceTest, using the inherited microphone test
        /// flag.
        /// </summary>
        public override bool StartMicDeviceTest(int interval)
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            int ret = 0;

            if ( !_TestingMicDevice )
            {
                // The int interval is converted to uint inside
                // RainTencentDeviceManager.StartMicDeviceTest.
                ret = _deviceManager.StartMicDeviceTest(interval);
                _TestingMicDevice = (ret == 0);
            }
            
            return (ret == 0);
        }

        public override bool StopMicDeviceTest()
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }
            
            int ret = _deviceManager.StopMicDeviceTest();
            // Cleared whatever the stop status, matching StopSpeakerDeviceTest.
            _TestingMicDevice = false;

            return (ret == 0);
        }

        public override bool SetMicDeviceVolume(int volume)
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            // Same unchecked int-to-uint conversion as SetSpeakerDeviceVolume.
            return (_deviceManager.SetCurrentMicDeviceVolume((uint)volume) == 0);
        }

        public override int GetMicDeviceVolume()
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentAudioDeviceManager", "Object is disposed.");
            }

            return (int)(_deviceManager.GetCurrentMicDeviceVolume());
        }

        #endregion
    }

    /// <summary>
    /// Adapts the shared RainTencentDeviceManager to the RainVideoDeviceManager contract. Unlike
    /// the audio wrapper, it uses the engine to coordinate the local preview window with camera
    /// tests.
    /// </summary>
    public class RainTencentCameraDeviceManager
        : RainVideoDeviceManager
    {
        #region ---- member properties ----

        private RainTencentRtcCloud _engine;
        private RainTencentDeviceManager _deviceManager;

        #endregion
        
        #region ---- init ----
        
        /// <summary>
        /// Drops references only. The shared device manager and the engine stay alive.
        /// </summary>
        public override void Dispose()
        {
            _engine = null;
            _deviceManager = null;
            _instance = null;
        }

        private RainTencentCameraDeviceManager()
        {
            _engine = null;
            _deviceManager = null;
            _instance = null;
        }

        /// <summary>
        /// Same validation and sharing as the audio wrapper: both arguments and their wrapped
        /// objects must be non-null.
        /// </summary>
        public RainTencentCameraDeviceManager(
            RainTencentRtcCloud engine,
            RainTencentDeviceManager deviceManager)
        {
            if ( engine == null || engine.Instance == null )
            {
                throw new ArgumentNullException("engine", "Argument is null.");
            }
            
            if ( deviceManager == null ||
                 deviceManager.Instance == null )
            {
                throw new ArgumentNullException("deviceManager", "Argument is null.");
            }

            _engine = engine;
            _deviceManager = deviceManager;

            _instance = _deviceManager.Instance;
            CurReflectedType = _deviceManager.CurReflectedType;
        }

        #endregion

        #region ---- override methods ----

        /// <summary>
        /// Null when there are no cameras, otherwise one DeviceInfo per readable entry with Id and
        /// Name copied.
        /// </summary>
        public override List<DeviceInfo> GetVideoDevices()
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentCameraDeviceManager", "Object is disposed.");
            }

            List<RainTencentDeviceInfo> deviceInfoList =
                _deviceManager.GetCameraDevicesList();

            List<DeviceInfo> neutralDeviceList = null;

            if (deviceInfoList != null &&
                deviceInfoList.Count > 0)
            {
                neutralDeviceList = new List<DeviceInfo>();
                
                for (int i = 0; i < deviceInfoList.Count; i++)
                {
                    neutralDeviceList.Add(new DeviceInfo(deviceInfoList[i].Id,
                                                            deviceInfoList[i].Name));
                }
            }

            return neutralDeviceList;
        }

        public override bool SetVideoDevice(string deviceId)
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentCameraDeviceManager", "Object is disposed.");
            }
            
            // Status 0 from the wrapped call becomes true.
            return (_deviceManager.SetCurrentCameraDevice(deviceId) == 0);
        }

        public override string GetVideoDevice()
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentCameraDeviceManager", "Object is disposed.");
            }

            return (_deviceManager.GetCurrentCameraDevice());
        }

        /// <summary>
        /// Starts a camera test on the given window. If it is already marked as testing, the method
        /// returns true without doing anything.
        /// </summary>
        public override bool StartVideoDeviceTest(IntPtr hwnd)
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentCameraDeviceManager", "Object is disposed.");
            }

            int ret = 0;

            if ( !_TestingVideoDevice )
            {
                // A preview on a different window is stopped first. A preview on the same handle
                // is left running, and no preview at all needs no action.
                if ( _engine._CurLocalPreview.HasValue )
                {
                    if ( _engine._CurLocalPreview.Value != hwnd )
                    {
                        _engine.StopLocalPreview();
                    }
                }
                
                ret = _deviceManager.StartCameraDeviceTest(hwnd);
                // The flag is set only on a 0 status, so a failed start can be retried.
                _TestingVideoDevice = (ret == 0);
            }

            return (ret == 0);
        }

        public override bool StopVideoDeviceTest()
        {
            if ( _deviceManager == null || _instance == null )
            {
                throw new ObjectDisposedException("RainTencentCameraDeviceManager", "Object is disposed.");
            }
            
            int ret = _deviceManager.StopCameraDeviceTest();
            // Clears the engine's recorded preview window after any test stop, whether or not the
            // stop succeeded.
            _engine._CurLocalPreview = null;
            _TestingVideoDevice = false;
            
            return (ret == 0);
        }

        #endregion
    }

    #endregion

    #region ---- SIZE ----

    /// <summary>
    /// Wraps a reflected size object with CX and CY forwarded by property name. Instances can be
    /// created fresh or wrap an object produced elsewhere.
    /// </summary>
    public class RainTencentSIZE
        : IDisposable
    {
        #region ---- static ----

        /// <summary>
        /// Type name resolved through RainLiveUtils for both the support check and object creation.
        /// </summary>
        private const string CLASSNAME = "Rain.Tencent.TencentSIZE";
        
        /// <summary>
        /// The wrapped size object. Null after Dispose, and every property accessor checks it.
        /// </summary>
        private object _instance;

        internal static Type ReflectedType
        {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }

        internal Type CurReflectedType { get; }

        /// <summary>
        /// Same pattern as RainTencentDeviceManager.Dispose: exceptions are swallowed, and the
        /// reference is cleared only after a successful reflected call.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    CurReflectedType.InvokeMember("Dispose",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { } );

                    _instance = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// Internal so other wrappers in this assembly can pass the underlying object to reflected
        /// calls.
        /// </summary>
        internal object Instance
        {
            get { return _instance; }
        }
        #endregion
        #region ---- init ----

        /// <summary>
        /// Wraps an existing object without checking that it is an instance of the reflected type.
        /// A mismatch only surfaces when a property is accessed.
        /// </summary>
        internal RainTencentSIZE(object instance)
        {
            if ( RainLiveUtils.ReflectedAssembly == null ||
                 ReflectedType == null )
            {
                throw new NotSupportedException("Tencent is not supported.");
            }

            if ( instance == null )
            {
                throw new ArgumentNullException("instance", "Argument is null.");
            }

            _instance = instance;

            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Needs a public parameterless constructor on the reflected type.
        /// </summary>
        public RainTencentSIZE()
        {
            if (RainLiveUtils.ReflectedAssembly == null ||
                 ReflectedType == null )
            {
                throw new NotSupportedException("Tencent is not supported.");
            }

            _instance = Activator.CreateInstance(ReflectedType);

            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Activator picks the reflected constructor that matches two int arguments, in the order
        /// cx, cy.
        /// </summary>
        public RainTencentSIZE(int cx, int cy)
        {
            if ( RainLiveUtils.ReflectedAssembly == null ||
                 ReflectedType == null )
            {
                throw new NotSupportedException("Yencent is not supported.");
            }

            _instance = Activator.CreateInstance(ReflectedType, new object[] { cx, cy });

            CurReflectedType = ReflectedType;
        }

        #endregion
        #region ---- properties ----

        /// <summary>
        /// Each get and set is a separate reflected call, so no value is cached in this wrapper.
        /// </summary>
        public int CX
        {
            get
            {
                if ( _instance == null )
                {
                    throw new ObjectDisposedException("RainTencentRECT", "Object is disposed.");
                }

                // Unboxed directly to int, so the wrapped property must be of type int.
                return (int)CurReflectedType.InvokeMember("CX",
                    BindingFlags.GetProperty,
                    null, _instance, null);
            }
            set
            {
                if ( _instance == null )
                {
                    throw new ObjectDisposedException("RainTencentRECT", "Object is disposed.");
                }

                // The value is passed boxed as an int, which must match the wrapped property's
                // type.
                CurReflectedType.InvokeMember("CX",
                    BindingFlags.SetProperty,
                    null, _instance, new object[] { value } );
            }
        }

        /// <summary>
        /// Forwarded the same way as CX: one reflected call per access and the same disposed check.
        /// </summary>
        public int CY
        {
            get
            {
                if ( _instance == null )
                {
                    throw new ObjectDisposedException("RainTencentRECT", "Object is disposed.");
                }

                return (int)CurReflectedType.InvokeMember("CY",
                    BindingFlags.GetProperty,
                    null, _instance, null);
            }
            set
            {
                if ( _instance == null )
                {
                    throw new ObjectDisposedException("RainTencentRECT", "Object is disposed.");
                }

                CurReflectedType.InvokeMember("CY",
                    BindingFlags.SetProperty,
                    null, _instance, new object[] { value } );
            }
        }

        #endregion
    }

    /// <summary>
    /// Wraps a reflected rectangle object, forwarding Left, Top, Right and Bottom individually by
    /// property name.
    /// </summary>
    public class RainTencentRECT
        : IDisposable
    {
        #region ---- static ----

        private const string CLASSNAME = "Rain.Tencent.TencentRECT";

        /// <summary>
        /// The wrapped rectangle. Null after Dispose, and every coordinate accessor checks it.
        /// </summary>
        private object _instance;

        internal static Type ReflectedType
        {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }

        internal Type CurReflectedType { get; }

        /// <summary>
        /// Swallows exceptions and clears the reference only after the reflected Dispose returns.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    CurReflectedType.InvokeMember("Dispose",
                        BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                        null, _instance, new object[] { } );

                    _instance = null;
                }
            }
            catch { }
        }

        internal object Instance
        {
            get { return _instance; }
        }
        #endregion
        #region ---- init ----

        /// <summary>
        /// Adopts an existing object without a type check. Null is rejected with
        /// ArgumentNullException.
        /// </summary>
        internal RainTencentRECT(object instance)
        {
            if ( RainLiveUtils.ReflectedAssembly == null ||
                 ReflectedType == null )
            {
                throw new NotSupportedException("Tencent is not supported.");
            }

            if ( instance == null )
            {
                throw new ArgumentNullException("instance", "Argument is null.");
            }

            _instance = instance;

            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Needs a public parameterless constructor on the reflected type.
        /// </summary>
        public RainTencentRECT()
        {
            if (RainLiveUtils.ReflectedAssembly == null ||
                 ReflectedType == null )
            {
                throw new NotSupportedException("Tencent is not supported.");
            }

            _instance = Activator.CreateInstance(ReflectedType);

            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Arguments go to the reflected constructor in left, top, right, bottom order, so that
        /// constructor must take four ints in that sequence.
        /// </summary>
        public RainTencentRECT(int l, int t, int r, int b)
        {
            if ( RainLiveUtils.ReflectedAssembly == null ||
                 ReflectedType == null )
            {
                throw new NotSupportedException("Yencent is not supported.");
            }

            _instance = Activator.CreateInstance(ReflectedType, new object[] { l, t, r, b });

            CurReflectedType = ReflectedType;
        }

        #endregion
        #region ---- properties ----

        /// <summary>
        /// Every access is a live reflected call, so reading all four edges costs four invocations.
        /// </summary>
        public int Left
        {
            get
            {
                if ( _instance == null )
                {
                    throw new ObjectDisposedException("RainTencentRECT", "Object is disposed.");
                }

                // Unboxed directly to int, so the wrapped property must be of type int.
                return (int)CurReflectedType.InvokeMember("Left",
                    BindingFlags.GetProperty,
                    null, _instance, null);
            }
            set
            {
                if ( _instance == null )
                {
                    throw new ObjectDisposedException("RainTencentRECT", "Object is disposed.");
                }

                CurReflectedType.InvokeMember("Left",
                    BindingFlags.SetProperty,
                    null, _instance, new object[] { value } );
            }
        }

        /// <summary>
        /// Forwarded like Left, with the same disposed check and int unboxing.
        /// </summary>
        public int Top
        {
            get
            {
                if ( _instance == null )
                {
                    throw new ObjectDisposedException("RainTencentRECT", "Object is disposed.");
                }

                return (int)CurReflectedType.InvokeMember("Top",
                    BindingFlags.GetProperty,
                    null, _instance, null);
            }
            set
            {
                if ( _instance == null )
                {
                    throw new ObjectDisposedException("RainTencentRECT", "Object is disposed.");
                }

                CurReflectedType.InvokeMember("Top",
                    BindingFlags.SetProperty,
                    null, _instance, new object[] { value } );
            }
        }

        /// <summary>
        /// Forwarded like Left. No check here that Right is not smaller than Left.
        /// </summary>
        public int Right
        {
            get
            {
                if ( _instance == null )
                {
                    throw new ObjectDisposedException("RainTencentRECT", "Object is disposed.");
                }

                return (int)CurReflectedType.InvokeMember("Right",
                    BindingFlags.GetProperty,
                    null, _instance, null);
            }
            set
            {
                if ( _instance == null )
                {
                    throw new ObjectDisposedException("RainTencentRECT", "Object is disposed.");
                }

                CurReflectedType.InvokeMember("Right",
                    BindingFlags.SetProperty,
                    null, _instance, new object[] { value } );
            }
        }

        /// <summary>
        /// Forwarded like Left. No check here that Bottom is not smaller than Top.
        /// </summary>
        public int Bottom
        {
            get
            {
                if ( _instance == null )
                {
                    throw new ObjectDisposedException("RainTencentRECT", "Object is disposed.");
                }

                return (int)CurReflectedType.InvokeMember("Bottom",
                    BindingFlags.GetProperty,
                    null, _instance, null);
            }
            set
            {
                if ( _instance == null )
                {
                    throw new ObjectDisposedException("RainTencentRECT", "Object is disposed.");
                }

                CurReflectedType.InvokeMember("Bottom",
                    BindingFlags.SetProperty,
                    null, _instance, new object[] { value } );
            }
        }

        #endregion
    }
    #endregion
}
