/*
 * Wraps a volume-report object whose type is resolved by name through RainLiveUtils, giving typed
 * access to the speaking user's id and volume. Outside this class, wrappers come only from the
 * internal constructor around an existing object. Both constructors throw NotSupportedException if
 * the assembly or type is unavailable. Reads go through reflection and throw
 * ObjectDisposedException once Dispose has cleared the wrapped object.
 */
using System;
using System.Reflection;

namespace Rain.Live.Tencent
{
    /// <summary>
    /// 腾讯 RTCVolumeInfo，傻瓜化
    /// </summary>
    public class RainTencentRTCVolumeInfo : IDisposable
    {
        #region 容器

        private const string CLASSNAME = "Rain.Tencent.TencentRTCVolumeInfo";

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
                    // The wrapped Dispose runs first. If it throws, the exception is swallowed and
                    // the reference kept, so a later Dispose retries.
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
        /// There is no type check on instance; a mismatched or null object shows up only when a
        /// property is read.
        /// </summary>
        internal RainTencentRTCVolumeInfo(object instance)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            _instance = instance;
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Nothing in this class calls it; it leaves _instance null, so both properties would throw
        /// ObjectDisposedException.
        /// </summary>
        private RainTencentRTCVolumeInfo()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            _instance = null;
            CurReflectedType = ReflectedType;
        }

        #endregion

        /// <summary>
        /// 说话者的 userId
        /// </summary>
        public string UserId
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCVolumeInfo", "Object is disposed.");

                // The cast requires a string or null from the wrapped property.
                return (string)CurReflectedType.InvokeMember("UserId", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 该用户对应的音量大小，取值0 - 100。
        /// </summary>
        public uint Volume
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentRTCVolumeInfo", "Object is disposed.");

                // Unboxing needs an exact boxed uint. The 0–100 range is not checked here, so
                // whatever the wrapped object reports is returned.
                return (uint)CurReflectedType.InvokeMember("Volume", BindingFlags.GetProperty, null, _instance, null);
            }
        }
    }
}
