/*
 * Wraps a Rain.Agora.AgoraDeviceInfo object from the reflected SDK assembly and reads its Id and
 * Name only through reflection. The constructor first checks that the assembly and type resolve.
 * It then stores the object, its type, and whether Dispose should forward to the object's own
 * Dispose. After a successful Dispose the reference is null, and both properties throw
 * ObjectDisposedException.
 */
using System;
using System.Reflection;
namespace Rain.Live.Agora
{
    public class RainAgoraDeviceInfo : IDisposable
    {
        private const string CLASSNAME = "Rain.Agora.AgoraDeviceInfo";

        #region The Basic Member for Object which is defined by Agora SDK

        private object _instance;
        /// <summary>
        /// When false, Dispose only drops the reference and does not call Dispose on the wrapped
        /// object.
        /// </summary>
        private bool _needRelease = true;
        internal static Type ReflectedType
        {
            // This is looked up again on every read through GetReflectedType. It is null when the
            // assembly is missing or has no type of that name.
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }
        /// <summary>
        /// Captured once in the constructor, so every reflected call on this wrapper uses the same
        /// Type.
        /// </summary>
        internal Type CurReflectedType { get; private set; }

        public void Dispose()
        {
            // Any exception is swallowed. If the forwarded Dispose throws, _instance is never
            // cleared, so a later Dispose call tries again.
            try
            {
                if (_instance != null)
                {
                    if (_needRelease)
                    {
                        CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { });
                    }
                    // Clearing the reference makes a second Dispose do nothing and makes Id and
                    // Name throw from now on.
                    _instance = null;
                }
            }
            catch { }
        }
        #endregion

        internal object Instance { get { return _instance; } }

        internal RainAgoraDeviceInfo(object instance, bool needRelease)
        {
            // The first call to ReflectedAssembly tries to load the SDK file. If that fails, or
            // the type is missing, no wrapper can be built.
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            if (instance == null)
            {
                throw new ArgumentNullException("instance", "Argument is null.");
            }
            _instance = instance;
            CurReflectedType = ReflectedType;
            _needRelease = needRelease;
        }

        public string Id
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraDeviceInfo", "Object is disposed.");
                }
                // The property is read by name. The cast throws InvalidCastException if the SDK
                // property returns something other than a string or null.
                return (string)CurReflectedType.InvokeMember("Id", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        public string Name
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraDeviceInfo", "Object is disposed.");
                }
                return (string)CurReflectedType.InvokeMember("Name", BindingFlags.GetProperty, null, _instance, null);
            }
        }
    }
}
