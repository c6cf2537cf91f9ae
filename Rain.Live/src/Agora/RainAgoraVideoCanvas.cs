/*
 * Creates a Rain.Agora.AgoraVideoCanvas inside the reflected SDK assembly and exposes its View
 * through reflection. The constructor checks that the assembly and type exist, then builds the
 * object with Activator. RainAgoraDeviceInfo has an ownership flag, but this wrapper has none, so
 * Dispose always forwards to the object's Dispose when the reference is set. After that, reading
 * or setting View throws ObjectDisposedException.
 */
using System;
using System.Reflection;
namespace Rain.Live.Agora
{
    public class RainAgoraVideoCanvas : IDisposable
    {
        private const string CLASSNAME = "Rain.Agora.AgoraVideoCanvas";

        #region The Basic Member for Object which is defined by Agora SDK

        private object _instance;
        internal static Type ReflectedType
        {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }
        internal Type CurReflectedType { get; private set; }

        public void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    // If this call throws, the catch hides it and _instance stays set, so the
                    // object still looks alive.
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { });
                    _instance = null;
                }
            }
            catch { }
        }
        #endregion

        internal object Instance { get { return _instance; } }

        public RainAgoraVideoCanvas(IntPtr? view, RenderModeType renderMode, string channelId, uint uid, VideoMirrorModeType mirrorMode)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            // The arguments must match a public constructor's parameters in this order: view,
            // render mode, channel id, uid, mirror mode. The enums are passed as int. If no
            // constructor matches, Activator throws and no wrapper is made.
            _instance = Activator.CreateInstance(ReflectedType, new object[] { view, (int)renderMode, channelId, uid, (int)mirrorMode });
            CurReflectedType = ReflectedType;
        }

        public IntPtr? View
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraVideoCanvas", "Object is disposed.");
                }
                // A boxed IntPtr? is either null or a boxed IntPtr, so this cast yields either
                // null or the handle.
                return (IntPtr?)CurReflectedType.InvokeMember("View", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraVideoCanvas", "Object is disposed.");
                }
                // A null value boxes to null, so the SDK property receives no handle.
                CurReflectedType.InvokeMember("View", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }
    }
}
