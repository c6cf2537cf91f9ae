/*
 * Wraps an object whose type is resolved by name through RainLiveUtils, so callers can read a
 * device's Id and Name without a compile-time reference to that type. Every constructor first
 * checks that RainLiveUtils.ReflectedAssembly and the resolved type are both non-null, throws
 * NotSupportedException otherwise, and then records the type in CurReflectedType. Each property
 * reads the same-named property from the wrapped object with InvokeMember, and throws
 * ObjectDisposedException once the wrapped object is null.
 */
using System;
using System.Reflection;

namespace Rain.Live.Tencent
{
    /// <summary>
    /// 腾讯 DeviceInfo，傻瓜化
    /// </summary>
    public class RainTencentDeviceInfo : IDisposable
    {
        #region 容器

        /// <summary>
        /// Full name passed to RainLiveUtils.GetReflectedType; if it does not resolve, every
        /// constructor throws NotSupportedException.
        /// </summary>
        private const string CLASSNAME = "Rain.Tencent.TencentDeviceInfo";

        private object _instance;

        /// <summary>
        /// Not stored here; each access asks RainLiveUtils.GetReflectedType again.
        /// </summary>
        internal static Type ReflectedType
        {
            get
            {
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        /// <summary>
        /// Captured once per instance at construction, and all property reads go through this Type.
        /// </summary>
        internal Type CurReflectedType { get; }

        #endregion

        #region Dispose

        /// <summary>
        /// 释放对象
        /// </summary>
        public void Dispose()
        {
            // Only drops the reference and calls no Dispose on the wrapped object; after this, Id
            // and Name throw ObjectDisposedException.
            _instance = null;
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
        /// Wraps an object produced elsewhere without checking its type; a null instance makes the
        /// wrapper behave as if already disposed.
        /// </summary>
        internal RainTencentDeviceInfo(object instance)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            _instance = instance;
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RainTencentDeviceInfo()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            _instance = Activator.CreateInstance(ReflectedType);
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id">设备 Id。</param>
        /// <param name="name">设备名称。</param>
        public RainTencentDeviceInfo(string id, string name)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
                throw new NotSupportedException("Tencent is not supported.");

            // Passes id and name as constructor arguments, so Activator needs a public constructor
            // of the resolved type that accepts them, or it throws MissingMethodException.
            _instance = Activator.CreateInstance(ReflectedType, new object[] { id, name });
            CurReflectedType = ReflectedType;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 设备 Id
        /// </summary>
        public string Id
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentDeviceInfo", "Object is disposed.");

                // The cast requires the wrapped property to return a string or null; any other
                // type throws InvalidCastException.
                return (string)CurReflectedType.InvokeMember("Id", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string Name
        {
            get
            {
                if (_instance == null)
                    throw new ObjectDisposedException("RainTencentDeviceInfo", "Object is disposed.");

                return (string)CurReflectedType.InvokeMember("Name", BindingFlags.GetProperty, null, _instance, null);
            }
        }
        #endregion
    }
}
