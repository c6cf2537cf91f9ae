/*
 * Wraps a rectangle object from the Agora SDK assembly, which is reached at runtime by type name,
 * so callers can create it and read or write X, Y, Width and Height without a compile-time
 * reference. Each constructor resolves the type through RainLiveUtils and creates the object with
 * Activator. Every property forwards to the same-named SDK property through InvokeMember on the
 * remembered type. Dispose calls the SDK object's own Dispose and drops the reference, after which
 * every property throws ObjectDisposedException.
 */
using System;
using System.Reflection;
namespace Rain.Live.Agora
{
    public class RainAgoraRectangle : IDisposable
    {
        /// <summary>
        /// Full type name handed to RainLiveUtils.GetReflectedType; when it does not resolve, both
        /// constructors throw NotSupportedException.
        /// </summary>
        private const string CLASSNAME = "Rain.Agora.AgoraRectangle";

        #region The Basic Member for Object which is defined by Agora SDK

        /// <summary>
        /// The wrapped SDK object; null means disposed, and every property checks it before
        /// forwarding.
        /// </summary>
        private object _instance;
        /// <summary>
        /// Not cached here, so each constructor call queries RainLiveUtils three times: in the
        /// check, in CreateInstance and in the assignment.
        /// </summary>
        internal static Type ReflectedType
        {
            get { return RainLiveUtils.GetReflectedType(CLASSNAME); }
        }
        /// <summary>
        /// Captured at construction and used for all later reflective calls, so the properties do
        /// not repeat the lookup.
        /// </summary>
        internal Type CurReflectedType { get; private set; }

        /// <summary>
        /// Any exception from the SDK's Dispose is swallowed, and _instance then stays set; once it
        /// is null, further calls do nothing.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_instance != null)
                {
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new object[] { });
                    _instance = null;
                }
            }
            catch { }
        }
        #endregion

        internal object Instance { get { return _instance; } }

        /// <summary>
        /// Throws NotSupportedException when either the SDK assembly or the rectangle type is
        /// unavailable, so no wrapper is built without a resolved type.
        /// </summary>
        public RainAgoraRectangle()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            this._instance = Activator.CreateInstance(ReflectedType);
            this.CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Arguments reach the SDK constructor positionally in the order xx, yy, ww, hh, and
        /// Activator picks the constructor that accepts four ints.
        /// </summary>
        public RainAgoraRectangle(int xx, int yy, int ww, int hh)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            _instance = Activator.CreateInstance(ReflectedType, new object[] { xx, yy, ww, hh });
            CurReflectedType = ReflectedType;
        }

        public int X
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRectangle", "Object is disposed.");
                }
                // The boxed result is unboxed with a direct int cast, which throws
                // InvalidCastException if the SDK property returns anything other than int.
                return (int)CurReflectedType.InvokeMember("X", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRectangle", "Object is disposed.");
                }
                // The value is wrapped in a one-element argument array, as InvokeMember with
                // SetProperty expects.
                CurReflectedType.InvokeMember("X", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }


        public int Y
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRectangle", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("Y", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRectangle", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Y", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        public int Width
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRectangle", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("Width", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRectangle", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Width", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }

        public int Height
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRectangle", "Object is disposed.");
                }
                return (int)CurReflectedType.InvokeMember("Height", BindingFlags.GetProperty, null, _instance, null);
            }
            set
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraRectangle", "Object is disposed.");
                }
                CurReflectedType.InvokeMember("Height", BindingFlags.SetProperty, null, _instance, new object[] { value });
            }
        }
    }
}
