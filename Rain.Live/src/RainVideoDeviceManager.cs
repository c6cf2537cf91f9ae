/*
 * Abstract contract for an engine's camera manager: list cameras, select one by id string, and
 * start and stop a test given a window handle. The SDK object and reflected type are kept for the
 * subclass. _TestingVideoDevice is left to subclasses to track a running test.
 */
using System;
using System.Collections.Generic;

namespace Rain.Live
{
    /// <summary>
    /// Cameras of an engine.
    /// </summary>
    public abstract class RainVideoDeviceManager : IDisposable
    {
        protected object _instance;
        internal Type CurReflectedType { get; set; }
        protected bool _TestingVideoDevice;

        public abstract void Dispose();
        public abstract List<DeviceInfo> GetVideoDevices();
        public abstract bool SetVideoDevice(string deviceId);
        public abstract string GetVideoDevice();
        public abstract bool StartVideoDeviceTest(IntPtr hwnd);
        public abstract bool StopVideoDeviceTest();
    }
}
