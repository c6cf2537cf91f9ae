/*
 * Wraps reflected audio volume records and a collection of them. Each property read on
 * RainAgoraAudioVolumeInfo is a fresh InvokeMember call on the reflected object, with no caching.
 * RainAgoraAudioVolumeInfos reads Count once when it is built and creates element wrappers lazily
 * per index. Elements are created with needRelease false, so only the collection's Dispose
 * releases anything. After that Dispose, the collection's indexer throws, while element wrappers
 * returned earlier still hold their own reference.
 */
using System;
using System.Reflection;

namespace Rain.Live.Agora
{
    /// <summary>
    /// Read-only view over one reflected volume record; every property checks for disposal and then
    /// queries the reflected object live.
    /// </summary>
    public class RainAgoraAudioVolumeInfo : IDisposable
    {
        #region Dispose
        /// <summary>
        /// Releases only when owned, which is never the case for elements built by the collection.
        /// A swallowed exception from the reflected Dispose leaves _instance set.
        /// </summary>
        public void Dispose()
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
        private const string CLASSNAME = "Rain.Agora.AgoraAudioVolumeInfo";
        private object _instance = null;
        internal object Instance { get { return _instance; } }
        internal static Type ReflectedType { get { return RainLiveUtils.GetReflectedType(CLASSNAME); } }
        internal Type CurReflectedType { get; }
        #endregion

        #region Property
        private bool _needRelease = true;
        private RainAgoraAudioVolumeInfo()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            CurReflectedType = ReflectedType;
        }
        /// <summary>
        /// Unlike the collection constructor, this one rejects a null instance, so a live wrapper
        /// always has an object to query.
        /// </summary>
        internal RainAgoraAudioVolumeInfo(object instance, bool needRelease)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            if (instance == null) { throw new ArgumentNullException("instance", "Argument is null."); }
            _instance = instance;
            CurReflectedType = ReflectedType;
            _needRelease = needRelease;
        }
        #endregion

        /// <summary>
        /// Each read makes a new reflected call. The boxed result is unboxed as uint, so the
        /// reflected property must return exactly uint or the cast throws InvalidCastException.
        /// </summary>
        public uint UId
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraAudioVolumeInfo", "Object is disposed.");
                }
                return (uint)CurReflectedType.InvokeMember("UId",
                       BindingFlags.GetProperty,
                       null,
                       _instance,
                       null);
            }
        }

        /// <summary>
        /// Same live read and exact uint unboxing as UId.
        /// </summary>
        public uint Volume
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraAudioVolumeInfo", "Object is disposed.");
                }
                return (uint)CurReflectedType.InvokeMember("Volume",
                       BindingFlags.GetProperty,
                       null,
                       _instance,
                       null);
            }
        }

        /// <summary>
        /// Same live read and exact uint unboxing as UId.
        /// </summary>
        public uint Vad
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraAudioVolumeInfo", "Object is disposed.");
                }
                return (uint)CurReflectedType.InvokeMember("Vad",
                       BindingFlags.GetProperty,
                       null,
                       _instance,
                       null);
            }
        }

        /// <summary>
        /// Reference cast, so a null from the reflected property is returned as null.
        /// </summary>
        public string ChannelId
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraAudioVolumeInfo", "Object is disposed.");
                }
                return (string)CurReflectedType.InvokeMember("ChannelId",
                       BindingFlags.GetProperty,
                       null,
                       _instance,
                       null);
            }
        }

    }

    /// <summary>
    /// Indexed view over a reflected collection of volume records. It owns the reflected collection
    /// when needRelease is true.
    /// </summary>
    public class RainAgoraAudioVolumeInfos : IDisposable
    {
        #region Dispose
        /// <summary>
        /// Same release-if-owned pattern; element wrappers handed out earlier are not disposed
        /// here.
        /// </summary>
        public void Dispose()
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
        private const string CLASSNAME = "Rain.Agora.AgoraAudioVolumeInfos";
        private object _instance = null;
        internal object Instance { get { return _instance; } }
        internal static Type ReflectedType { get { return RainLiveUtils.GetReflectedType(CLASSNAME); } }
        internal Type CurReflectedType { get; }
        #endregion

        #region Property
        private bool _needRelease = true;
        private RainAgoraAudioVolumeInfos()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            CurReflectedType = ReflectedType;
        }
        /// <summary>
        /// A null instance is accepted here and gives an empty collection with _count 0.
        /// </summary>
        internal RainAgoraAudioVolumeInfos(object instance, bool needRelease)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            _instance = instance;
            CurReflectedType = ReflectedType;
            if (_instance != null)
            {
                // The reflected Count is boxed as uint, and unboxing must name the exact type, so
                // the value is unboxed to uint first and then converted to int. A value above
                // int.MaxValue would wrap negative in an unchecked context, and the _count > 0
                // test would then treat the collection as empty.
                _count = (int)(uint)CurReflectedType.InvokeMember("Count",
                    System.Reflection.BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
                if (_count > 0)
                {
                    _items = new RainAgoraAudioVolumeInfo[_count];
                }
            }
            _needRelease = needRelease;
        }
        #endregion

        private int _count = 0;
        public int Count { get { return _count; } }

        private RainAgoraAudioVolumeInfo[] _items = null;
        public RainAgoraAudioVolumeInfo this[int index]
        {
            get
            {
                if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioVolumeInfos", "Object is disposed."); }
                if (index < 0 || index >= _count) { throw new ArgumentOutOfRangeException("index", index, "Argument is out of range."); }
                // Lazy cache as in RainAgoraAudioDevices. Slots left null after a null fetch are
                // fetched again on the next read.
                if (_items[index] == null)
                {
                    // The index is cast to uint to match the parameter type of the reflected
                    // indexer.
                    object instance = CurReflectedType.InvokeMember("item",
                        System.Reflection.BindingFlags.GetProperty,
                        null,
                        _instance,
                        new object[] { (uint)index });
                    if (instance != null)
                    {
                        // Element wrappers get needRelease false because their objects belong to
                        // the collection.
                        _items[index] = new RainAgoraAudioVolumeInfo(instance, false);
                    }
                }
                return _items[index];
            }
        }
    }
}
