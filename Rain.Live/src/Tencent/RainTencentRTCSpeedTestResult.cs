/*
 * Exposes the fields of a speed-test result object, whose type is resolved by name through
 * RainLiveUtils, as typed read-only properties. Outside this class, instances come only from the
 * internal constructor that wraps an existing object. Each property checks that the wrapped object
 * is still present and then reads the same-named member by reflection. Dispose forwards to the
 * wrapped object's public Dispose method before dropping the reference.
 */
using System;
using System.Reflection;

namespace Rain.Live.Tencent
{
    /// <summary> 腾讯RTCSpeedTestResult，傻瓜化
    /// </summary>
    public class RainTencentRTCSpeedTestResult : IDisposable
    {
        #region 容器

        private const string CLASSNAME = "Rain.Tencent.TencentRTCSpeedTestResult";

        private object _instance;

        internal static Type ReflectedType
        {
            get
            {
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        internal Type CurReflectedType { get; }

        #endregion

        #region Dispose

        /// <summary>
        /// 释放对象
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    // The reference is cleared only after the wrapped Dispose returns. If that
                    // call throws, the catch swallows the exception and _instance stays set, so
                    // the properties keep working and a later Dispose tries again.
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { });
                    _instance = null;
                }
            }
            catch { }
        }

        #endregion

        #region 构造函数

        internal object Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// No check is made that instance is of the resolved type, so a mismatch only shows up when
        /// a property is read.
        /// </summary>
        internal RainTencentRTCSpeedTestResult(object instance)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            _instance = instance;
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Nothing in this class calls it; it leaves _instance null, so every property of an object
        /// built this way would throw ObjectDisposedException.
        /// </summary>
        private RainTencentRTCSpeedTestResult()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            _instance = null;
            CurReflectedType = ReflectedType;
        }

        #endregion

        /// <summary>
        /// ip
        /// </summary>
        public string IP
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCSpeedTestResult", "Object is disposed.");

                return (string)CurReflectedType.InvokeMember("IP", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 质量
        /// </summary>
        public TRTCQuality Quality
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCSpeedTestResult", "Object is disposed.");

                // The reflected value is unboxed to int before conversion, so it must be a boxed
                // int or an int-based enum. Its number carries over unchanged, e.g. 3 becomes
                // (TRTCQuality)3.
                return (TRTCQuality)(int)CurReflectedType.InvokeMember("Quality", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 上行丢包率
        /// </summary>
        public float UpLostRate
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCSpeedTestResult", "Object is disposed.");

                // Unboxing to float needs an exact boxed float; a double or any other numeric type
                // throws InvalidCastException. DownLostRate below has the same requirement.
                return (float)CurReflectedType.InvokeMember("UpLostRate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 下行丢包率
        /// </summary>
        public float DownLostRate
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCSpeedTestResult", "Object is disposed.");

                return (float)CurReflectedType.InvokeMember("DownLostRate", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 往返时间
        /// </summary>
        public int RTT
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCSpeedTestResult", "Object is disposed.");

                // Read and cast as int here, whereas the statistics wrapper's RTT is a uint.
                return (int)CurReflectedType.InvokeMember("RTT", BindingFlags.GetProperty, null, _instance, null);
            }
        }
    }
}
