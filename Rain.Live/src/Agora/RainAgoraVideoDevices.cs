/*
 * Exposes a collection of device entries held by a wrapped object whose type is looked up by name
 * at run time. The internal constructor reads the collection's Count once and sizes a cache array
 * to match. The indexer then fetches each entry through the reflected item member on first use and
 * keeps the resulting RainAgoraDeviceInfo in that array. Dispose releases the wrapped collection
 * when owned, after which the indexer throws.
 */
using System;
using System.Reflection;

namespace Rain.Live.Agora
{
    /// <summary>
    /// Agora 视频设备集合类
    /// </summary>
    public class RainAgoraVideoDevices : IDisposable
    {
        #region Private 变量

        /// <summary>
        /// 类名
        /// </summary>
        private const string CLASSNAME = "Rain.Agora.AgoraVideoDevices";

        // 实例
        private object _instance;
        // 数量和设备缓存
        private int _count;
        /// <summary>
        /// _items stays null when _count is 0. The indexer's range check stops any access to it in
        /// that case.
        /// </summary>
        private RainAgoraDeviceInfo[] _items;

        #endregion

        #region 静态属性

        /// <summary>
        /// 类型
        /// </summary>
        internal static Type ReflectedType
        {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }

        #endregion

        #region 属性

        /// <summary>
        /// 类型
        /// </summary>
        internal Type CurReflectedType { get; }

        #endregion

        #region 构造和析构

        /// <summary>
        /// 释放当前管理的资源
        /// </summary>
        public void Dispose()
        {
            // Disposes the wrapped collection only when owned and leaves the entries cached in
            // _items untouched; exceptions are swallowed.
            try
            {
                if (_instance != null)
                {
                    if (this._needRelease)
                    {
                        CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { });
                    }
                    _instance = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// 实例
        /// </summary>
        internal object Instance
        {
            get { return this._instance; }
        }

        /// <summary>
        /// 是否需要释放
        /// </summary>
        private bool _needRelease = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        private RainAgoraVideoDevices()
        {
            if (RainLiveUtils.ReflectedAssembly == null ||
                ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="instance">设备集合实例</param>
        /// <param name="needRelease">是否释放</param>
        internal RainAgoraVideoDevices(object instance, bool needRelease)
        {
            if (RainLiveUtils.ReflectedAssembly == null ||
                ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            // A null instance is accepted here; it gives Count 0 and an indexer that throws
            // ObjectDisposedException.
            _instance = instance;
            CurReflectedType = ReflectedType;
            if (_instance != null)
            {
                // Count is read only at this point, so later changes in the wrapped collection's
                // size are not seen by Count or by the indexer bounds.
                _count = (int)CurReflectedType.InvokeMember("Count", BindingFlags.GetProperty, null, _instance, null);
                if (_count > 0)
                {
                    _items = new RainAgoraDeviceInfo[_count];
                }
            }
            _needRelease = needRelease;
        }

        #endregion

        #region 访问对象

        /// <summary>
        /// 数量
        /// </summary>
        public int Count
        {
            // Count does not check for disposal and keeps returning the constructor's value after
            // Dispose.
            get { return _count; }
        }

        /// <summary>
        /// 0基索引列表 从0开始
        /// </summary>
        /// <param name="index">设备索引</param>
        public RainAgoraDeviceInfo this[int index]
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraVideoDevices", "Object is disposed.");
                }
                // For example, with Count 3, indexes 0 to 2 are valid and 3 throws
                // ArgumentOutOfRangeException.
                if (index < 0 || index >= _count)
                {
                    throw new ArgumentOutOfRangeException("index", index, "Argument is out of range.");
                }
                if (_items[index] == null)
                {
                    // The device is read from the reflected member named item, with the index as
                    // its single argument.
                    object device = CurReflectedType.InvokeMember("item", BindingFlags.GetProperty, null, _instance, new object[] { index });
                    if (device != null)
                    {
                        // Entries are wrapped with needRelease false, so disposing one leaves the
                        // device object alone. A null device is not cached, so a later access asks
                        // the wrapped collection again, and this call returns null.
                        _items[index] = new RainAgoraDeviceInfo(device, false);
                    }
                }
                return _items[index];
            }
        }

        #endregion
    }
}
