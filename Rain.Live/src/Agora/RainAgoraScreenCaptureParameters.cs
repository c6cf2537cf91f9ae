using System;
using System.Reflection;

namespace Rain.Live.Agora
{
    /// <summary>
    /// The RainAgoraScreenCaptureParameters class.
    /// </summary>
    public class RainAgoraScreenCaptureParameters : IDisposable
    {
        /// <summary>
        /// The name of class to reflect.
        /// </summary>
        private const string CLASSNAME = "Rain.Agora.AgoraScreenCaptureParameters";
        /// <summary>
        /// The instance of class to reflect.
        /// </summary>
        private object _instance;
        /// <summary>
        /// Stores dimensions of the video encoding for the screen capturing.
        /// </summary>
        private RainAgoraVideoDimensions _dimensions;

        /// <summary>
        /// Gets the type of class to reflect.
        /// </summary>
        internal static Type ReflectedType
        {
            get
            {
                // This is looked up again on every read, and the constructors read it twice.
                return RainLiveUtils.GetReflectedType(CLASSNAME);
            }
        }
        /// <summary>
        /// Gets the type of instance to reflect.
        /// </summary>
        internal Type CurReflectedType
        {
            get;
            private set;
        }

        /// <summary>
        /// Releases all of the resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // Every exception is swallowed, so Dispose never throws and calling it twice is
            // harmless.
            try
            {
                if (this._dimensions != null)
                {
                    // The cached wrapper is only dropped here, not disposed, so a caller still
                    // holding the object returned by Dimensions keeps it.
                    this._dimensions = null;
                }

                if (this._instance != null)
                {
                    // If this call throws, the catch below swallows it and _instance stays set, so
                    // the object still counts as live and a later Dispose calls it again. Only a
                    // completed call reaches the null assignment that makes every other member
                    // throw ObjectDisposedException.
                    this.CurReflectedType.InvokeMember("Dispose", BindingFlags.Instance | BindingFlags.InvokeMethod |
                        BindingFlags.Public, null, this._instance, null);
                    this._instance = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets an unmanaged object wrapped this instance.
        /// </summary>
        internal object Instance
        {
            get
            {
                // Unlike the other members, this does not throw after Dispose and returns null
                // instead.
                return this._instance;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RainAgoraScreenCaptureParameters" /> class.
        /// </summary>
        public RainAgoraScreenCaptureParameters()
        {
            // Both checks are needed because GetReflectedType can yield null even when the
            // assembly loaded, and Activator.CreateInstance throws ArgumentNullException on a null
            // type.
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            this._instance = Activator.CreateInstance(ReflectedType);
            // Captured after CreateInstance succeeds, so a failed construction never leaves a type
            // without an instance.
            this.CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RainAgoraScreenCaptureParameters" /> class with the specified values.
        /// </summary>
        /// <param name="width">Sets the width (px) of the video encoding for the screen capturing.</param>
        /// <param name="height">Sets the height (px) of the video encoding for the screen capturing.</param>
        /// <param name="frameRate">Sets the frame rate (fps) of the video encoding for the screen capturing.</param>
        /// <param name="bitrate">Sets the bitrate (Kbps) of the video encoding for the screen capturing.</param>
        /// <param name="captureMouseCursor">Sets to <c>true</c> if enables capturing the mouse cursor on video or to <c>false</c> disables it.</param>
        /// <param name="windowFocus">Sets to <c>true</c> if brings the window to focus when it is highlighted, or to <c>false</c> if 
        /// no additional action occurs when you highlight the window. The method only applies to Windows.</param>
        /// <param name="excludeWindowList">Sets the window list to exclude for the screen capturing. The method only applies to Windows.</param>
        /// <exception cref="NotSupportedException">Agora is not supported.</exception>
        public RainAgoraScreenCaptureParameters(int width, int height, int frameRate, int bitrate, 
            bool captureMouseCursor, bool windowFocus, IntPtr[] excludeWindowList)
        {
            if (RainLiveUtils.ReflectedAssembly == null || ReflectedType == null)
            {
                throw new NotSupportedException("Agora is not supported.");
            }
            // Activator picks the reflected constructor by matching these seven argument types in
            // this order, so a change to either signature has to be made on both sides.
            this._instance = Activator.CreateInstance(ReflectedType, new object[] { width,
                height, frameRate, bitrate, captureMouseCursor, windowFocus, excludeWindowList });
            this.CurReflectedType = ReflectedType;
        }

        /// <summary>
        /// Gets dimensions of the video encoding for the screen capturing.
        /// </summary>
        public RainAgoraVideoDimensions Dimensions
        {
            get
            {
                if (this._instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraScreenCaptureParameters", "Object is disposed.");
                }

                // The wrapper is built once and reused on later reads. If the reflected property
                // returns null, nothing is cached, null is returned, and the next read queries it
                // again.
                if (this._dimensions == null)
                {
                    object dimensions = this.CurReflectedType.InvokeMember("Dimensions", BindingFlags.GetProperty,
                        null, this._instance, null);
                    if (dimensions != null)
                    {
                        // The same wrapper stays cached until Dispose, so it always points at the
                        // dimensions object read the first time.
                        this._dimensions = new RainAgoraVideoDimensions(dimensions, false);
                    }
                }
                return this._dimensions;
            }
        }

        /// <summary>
        /// Gets or sets the frame rate (fps) of the video encoding for the screen capturing.
        /// </summary>
        public int FrameRate
        {
            get
            {
                if (this._instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraScreenCaptureParameters", "Object is disposed.");
                }
                // The unboxing cast needs the reflected property to return a boxed int, otherwise
                // it throws InvalidCastException. Exceptions thrown by the reflected getter itself
                // come wrapped in TargetInvocationException.
                return (int)this.CurReflectedType.InvokeMember("FrameRate", BindingFlags.GetProperty, 
                    null, this._instance, null);
            }
            set
            {
                if (this._instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraScreenCaptureParameters", "Object is disposed.");
                }

                this.CurReflectedType.InvokeMember("FrameRate", BindingFlags.SetProperty, 
                    null, this._instance, new object[] { value });
            }
        }

        /// <summary>
        /// Gets or sets the bitrate (Kbps) of the video encoding for the screen capturing.
        /// </summary>
        public int Bitrate
        {
            get
            {
                if (this._instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraScreenCaptureParameters", "Object is disposed.");
                }
                return (int)this.CurReflectedType.InvokeMember("Bitrate", BindingFlags.GetProperty, 
                    null, this._instance, null);
            }
            set
            {
                if (this._instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraScreenCaptureParameters", "Object is disposed.");
                }

                this.CurReflectedType.InvokeMember("Bitrate", BindingFlags.SetProperty, 
                    null, this._instance, new object[] { value });
            }
        }

        /// <summary>
        /// Gets or sets whether to capture the mouse cursor on video.
        /// </summary>
        public bool CaptureMouseCursor
        {
            get
            {
                if (this._instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraScreenCaptureParameters", "Object is disposed.");
                }
                // The reflected property must return a boxed bool for this cast to succeed.
                return (bool)this.CurReflectedType.InvokeMember("CaptureMouseCursor", BindingFlags.GetProperty, 
                    null, this._instance, null);
            }
            set
            {
                if (this._instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraScreenCaptureParameters", "Object is disposed.");
                }

                this.CurReflectedType.InvokeMember("CaptureMouseCursor", BindingFlags.SetProperty, 
                    null, this._instance, new object[] { value });
            }
        }

        /// <summary>
        /// Gets or sets whether to bring the window to focus when it is highlighted.
        /// </summary>
        public bool WindowFocus
        {
            get
            {
                if (this._instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraScreenCaptureParameters", "Object is disposed.");
                }
                return (bool)this.CurReflectedType.InvokeMember("WindowFocus", BindingFlags.GetProperty, 
                    null, this._instance, null);
            }
            set
            {
                if (this._instance == null)
                {
                    throw new ObjectDisposedException("RainAgoraScreenCaptureParameters", "Object is disposed.");
                }

                this.CurReflectedType.InvokeMember("WindowFocus", BindingFlags.SetProperty, 
                    null, this._instance, new object[] { value });
            }
        }

        /// <summary>
        /// Gets the window list to exclude for the screen capturing.
        /// </summary>
        public IntPtr[] GetExcludeWindowList()
        {
            if (this._instance == null)
            {
                throw new ObjectDisposedException("RainAgoraScreenCaptureParameters", "Object is disposed.");
            }
            // The array comes straight from the reflected method with no copy made here. A null
            // result comes back as null.
            return (IntPtr[])this.CurReflectedType.InvokeMember("GetExcludeWindowList", BindingFlags.Public | 
                BindingFlags.InvokeMethod | BindingFlags.Instance, null, this._instance, null);
        }

        /// <summary>
        /// Sets the window list to exclude for the screen capturing.
        /// </summary>
        /// <param name="value">
        /// This method only applies to Windows.
        /// 
        /// NOTE: When using IntPtr on the device of 32-bit operating system, please filter handles by 
        /// 'value.ToInt32()' and assign them to value as Int32 types. On the device of 64-bit operating system, 
        /// please filter handles by 'value.ToInt64()' and assign them to value as Int64 types.
        /// 
        /// IntPtr requires useful constructors:
        /// public IntPtr(int value) on the device of 32-bit operating system. 
        /// public IntPtr(long value) on the device of 64-bit operating system.
        /// </param>
        public void SetExcludeWindowList(IntPtr[] value)
        {
            if (this._instance == null)
            {
                throw new ObjectDisposedException("RainAgoraScreenCaptureParameters", "Object is disposed.");
            }
            // The array is wrapped in an object[] so that it is passed as the single argument and
            // not spread into separate arguments.
            this.CurReflectedType.InvokeMember("SetExcludeWindowList", BindingFlags.Public | BindingFlags.InvokeMethod | 
                BindingFlags.Instance, null, this._instance, new object[] { value });
        }
    }
}
