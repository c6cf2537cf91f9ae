/*
 * Wraps an existing object of the reflected type named by CLASSNAME and exposes a capture id, two
 * strings and a thumbnail byte array from it as read-only properties. The internal constructor
 * checks that the reflected type is available and stores the non-null instance. Each getter checks
 * for disposal and then reads the same-named property through Type.InvokeMember. Dispose forwards
 * once to the target's Dispose and then drops the reference.
 */
#region Using Directives

using System;
using System.Reflection;
using Rain;

#endregion

namespace Rain.Live.Kwai
{
    /// <summary>
    /// Rain.Kwai.KwaiScreenCaptureInfo
    /// </summary>
    public class RainKwaiScreenCaptureInfo : IDisposable
    {
        #region Constants

        /// <summary>
        /// Lookup key for RainLiveUtils.GetReflectedType; a null result makes construction fail
        /// with NotSupportedException.
        /// </summary>
        private const string CLASSNAME = "Rain.Kwai.KwaiScreenCaptureInfo";

        #endregion

        #region Static Fiels

        /// <summary>
        /// 反射类型 Rain.Kwai.KwaiScreenCaptureInfo 
        /// </summary>
        internal static Type ReflectedType
        {
            get
            {
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }

        #endregion

        #region Fiels

        /// <summary>
        /// Non-null from the internal constructor until Dispose clears it; null is treated as
        /// disposed.
        /// </summary>
        private object _instance;

        #endregion

        #region Properties

        /// <summary>
        /// 注入目标反射类型
        /// </summary>
        internal Type CurReflectedType { get; private set; }

        /// <summary>
        /// IDisposable.Dispose()
        /// </summary>
        public void Dispose()
        {
            // An exception inside the forwarded Dispose is swallowed, and because the clear below
            // is then skipped, _instance stays set.
            try
            {
                if (_instance != null)
                {
                    CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, _instance, new Object[] {});
                    _instance = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 对象实例
        /// </summary>
        internal object Instance { get { return _instance; } }

        #endregion

        #region Constructors

        /// <summary>
        /// 内部构造函数
        /// </summary>
        private RainKwaiScreenCaptureInfo()
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }
            CurReflectedType = ReflectedType;
        }

        /// <summary>
        ///  内部构造函数
        /// </summary>
        /// <param name="instance">注入目标实例</param>
        internal RainKwaiScreenCaptureInfo(object instance)
        {
            // A missing assembly or type gives NotSupportedException before instance itself is
            // checked.
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Kwai is not supported.");
            }
            if (instance == null)
            {
                throw new ArgumentNullException("instance", "Argument is null.");
            }
            _instance = instance;
            CurReflectedType = ReflectedType;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 目标类的注入属性 public long CaptureId { get; }
        /// </summary>
        public Int64 CaptureId
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiScreenCaptureInfo", "Object is disposed.");
                }
                // Unboxing to long needs a boxed Int64; a boxed int from the target would throw
                // InvalidCastException even though the value fits.
                return (long)CurReflectedType.InvokeMember("CaptureId", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 目标类的注入属性 public string WindowName { get; }
        /// </summary>
        public String WindowName
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiScreenCaptureInfo", "Object is disposed.");
                }
                // This is a reference cast, so a null name from the target comes back as null
                // instead of throwing.
                return (string)CurReflectedType.InvokeMember("WindowName", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 目标类的注入属性 public string AppName { get; }
        /// </summary>
        public String AppName
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiScreenCaptureInfo", "Object is disposed.");
                }
                return (string)CurReflectedType.InvokeMember("AppName", BindingFlags.GetProperty, null, _instance, null);
            }
        }

        /// <summary>
        /// 目标类的注入属性 public byte[] ThumbnailData { get; }
        /// </summary>
        public Byte[] ThumbnailData
        {
            get
            {
                if (_instance == null)
                {
                    throw new ObjectDisposedException("RainKwaiScreenCaptureInfo", "Object is disposed.");
                }
                // The wrapper hands back the array reference it receives, without copying it, and
                // a null thumbnail passes through as null.
                return (byte[])CurReflectedType.InvokeMember("ThumbnailData", BindingFlags.GetProperty, null, _instance, null);
            }
        }
        #endregion
    }
}
