/*
 * Wraps an object of a type found by name at runtime that holds video encoding settings, and
 * exposes them as typed properties. The constructor creates the instance and records its type, and
 * each accessor checks for disposal before getting or setting the same-named public property
 * through InvokeMember. Enum values go across as int; numbers and flags go across as they are.
 */
using System;
using System.Reflection;


namespace Rain.Live.Tencent
{
    public class RainTencentRTCVideoEncParam
    {
        /// <summary>
        /// Name of the wrapped type; every property name used below must exist on it as a public
        /// instance property.
        /// </summary>
        private const string CLASSNAME = "Rain.Tencent.TencentRTCVideoEncParam";

        #region private variables.
        /// <summary>
        /// Set by the constructor and cleared by Dispose. A null value makes every accessor throw
        /// ObjectDisposedException.
        /// </summary>
        private Object _instance = null;

        #endregion

        #region Reflection Stuff.
        /// <summary>
        /// Looked up by name on each access; a null result makes the constructor throw
        /// NotSupportedException.
        /// </summary>
        internal static System.Type ReflectedType
        {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }

        /// <summary>
        /// Captured in the constructor so every reflected call targets the type the instance came
        /// from.
        /// </summary>
        internal System.Type CurReflectedType { get; }

        /// <summary>
        /// Forwards to the wrapped object's public Dispose, then clears the reference. Repeated
        /// calls do nothing, and exceptions are swallowed, which leaves the instance in place if
        /// the reflected call failed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    CurReflectedType.InvokeMember("Dispose", (BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public), null, _instance, null);
                    _instance = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raw wrapped object for passing to other reflected calls in this assembly; it is null
        /// after Dispose.
        /// </summary>
        internal Object Instance
        {
            get { return _instance; }
        }

        #endregion

        public RainTencentRTCVideoEncParam()
        {
            if ((RainLiveUtils.ReflectedAssembly == null) || (ReflectedType == null))
            {
                throw new NotSupportedException("Tencent is not supported.");
            }
            // Requires a public parameterless constructor on the reflected type.
            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
        }

        public TRTCVideoResolution VideoResolution
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCVideoEncParam", "Object is disposed.");
                // Unboxed as int and converted, so TRTCVideoResolution matches the reflected enum
                // by numeric value only; the setter sends the int back.
                return (TRTCVideoResolution)(int)CurReflectedType.InvokeMember("VideoResolution", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCVideoEncParam", "Object is disposed.");
                CurReflectedType.InvokeMember("VideoResolution", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { (int)value });
            }
        }

        public TRTCVideoResolutionMode ResMode
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCVideoEncParam", "Object is disposed.");
                // Uses the same numeric mapping for TRTCVideoResolutionMode, in both directions.
                return (TRTCVideoResolutionMode)(int)CurReflectedType.InvokeMember("ResMode", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCVideoEncParam", "Object is disposed.");
                CurReflectedType.InvokeMember("ResMode", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { (int)value });
            }
        }

        public UInt32 VideoFps
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCVideoEncParam", "Object is disposed.");
                // Unboxing needs a boxed UInt32 from the reflected property; any other boxed type
                // throws InvalidCastException.
                return (UInt32)CurReflectedType.InvokeMember("VideoFps", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCVideoEncParam", "Object is disposed.");
                CurReflectedType.InvokeMember("VideoFps", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        public UInt32 VideoBitrate
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCVideoEncParam", "Object is disposed.");
                return (UInt32)CurReflectedType.InvokeMember("VideoBitrate", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCVideoEncParam", "Object is disposed.");
                CurReflectedType.InvokeMember("VideoBitrate", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        public UInt32 MinVideoBitrate
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCVideoEncParam", "Object is disposed.");
                return (UInt32)CurReflectedType.InvokeMember("MinVideoBitrate", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCVideoEncParam", "Object is disposed.");
                CurReflectedType.InvokeMember("MinVideoBitrate", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }

        public bool EnableAdjustRes
        {
            get
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCVideoEncParam", "Object is disposed.");
                // The reflected property must return a boxed bool, and the setter passes the bool
                // on as given.
                return (bool)CurReflectedType.InvokeMember("EnableAdjustRes", (BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public), null, _instance, null);
            }

            set
            {
                if (_instance == null) throw new ObjectDisposedException("RainTencentRTCVideoEncParam", "Object is disposed.");
                CurReflectedType.InvokeMember("EnableAdjustRes", (BindingFlags.Instance | BindingFlags.SetProperty | BindingFlags.Public), null, _instance, new object[] { value });
            }
        }
    }
}
