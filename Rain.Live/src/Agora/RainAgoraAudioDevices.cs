/*
 * Wraps a reflected collection of audio devices. The constructor reads its Count once, and the
 * indexer builds a RainAgoraDeviceInfo wrapper for each slot on first access and caches it.
 * Dispose releases the collection object when this wrapper owns it, after which the indexer throws
 * ObjectDisposedException.
 */
using System;

namespace Rain.Live.Agora
{
    public class RainAgoraAudioDevices : IDisposable
    {
        #region Dispose
        /// <summary>
        /// Releases the reflected collection only when owned. An exception from the reflected
        /// Dispose is swallowed and leaves _instance set.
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
        private const string CLASSNAME = "Rain.Agora.AgoraAudioDevices";
        private object _instance = null;
        internal object Instance { get { return _instance; } }
        internal static Type ReflectedType { get { return RainLiveUtils.GetReflectedType(CLASSNAME); } }
        internal Type CurReflectedType { get; }
        #endregion

        #region Property
        /// <summary>
        /// The enumerate methods in the managers pass true, so disposing this wrapper releases the
        /// reflected collection.
        /// </summary>
        private bool _needRelease = true;
        private RainAgoraAudioDevices()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            CurReflectedType = ReflectedType;
        }
        internal RainAgoraAudioDevices(object instance, bool needRelease)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            _instance = instance;
            CurReflectedType = ReflectedType;
            // A null instance leaves _count at 0 and _items null, which gives an empty collection.
            if (_instance != null)
            {
                // Count is read only here, so later changes in the reflected collection are not
                // seen. The value is unboxed as int, so the reflected property must return int.
                _count = (int)CurReflectedType.InvokeMember("Count",
                    System.Reflection.BindingFlags.GetProperty,
                    null,
                    _instance,
                    null);
                // No array is allocated for zero items; the indexer's range check then throws
                // before _items is touched.
                if (_count > 0)
                {
                    _items = new RainAgoraDeviceInfo[_count];
                }
            }
            _needRelease = needRelease;
        }
        #endregion

        private int _count = 0;
        public int Count { get { return _count; } }

        private RainAgoraDeviceInfo[] _items = null;
        public RainAgoraDeviceInfo this[int index]
        {
            get
            {
                if (_instance == null) { throw new ObjectDisposedException("RainAgoraAudioDevices", "Object is disposed."); }
                if (index < 0 || index >= _count) { throw new ArgumentOutOfRangeException("index", index, "Argument is out of range."); }
                // Each slot is fetched by reflection on first read and reused afterwards. Element
                // wrappers get needRelease false, so they never dispose items that belong to the
                // collection.
                if (_items[index] == null)
                {
                    object instance = CurReflectedType.InvokeMember("item",
                        System.Reflection.BindingFlags.GetProperty,
                        null,
                        _instance,
                        new object[] { index });
                    // When the reflected item is null the slot stays empty, so null is returned
                    // and the next read fetches it again.
                    if (instance != null)
                    {
                        _items[index] = new RainAgoraDeviceInfo(instance, false);
                    }
                }
                return _items[index];
            }
        }
    }
}
