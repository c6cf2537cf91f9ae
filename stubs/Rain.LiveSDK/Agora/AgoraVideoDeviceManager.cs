// Stand-in for the vendor SDK wrapper: Agora's video device manager (Rain.Agora.AgoraVideoDeviceManager),
// over the virtual cameras.
using System;
using Rain.LiveSDK;

namespace Rain.Agora
{
    public class AgoraVideoDeviceManager : IDisposable
    {
        internal AgoraVideoDeviceManager()
        {
            Device = VirtualDevices.Cameras[0].Id;
        }

        public string Device { get; private set; }

        /// <summary>
        /// The window the camera test shows the camera in; null when no test runs.
        /// </summary>
        public IntPtr? TestView { get; private set; }

        public AgoraVideoDevices EnumerateVideoDevices()
        {
            return new AgoraVideoDevices(VirtualDevices.Cameras);
        }

        public int SetDevice(string deviceId)
        {
            if (VirtualDevices.Find(VirtualDevices.Cameras, deviceId) == null)
            {
                return -AgoraRtcEngine.ERR_INVALID_ARGUMENT;
            }
            Device = deviceId;
            return 0;
        }

        public int GetDevice(out string deviceId)
        {
            deviceId = Device;
            return 0;
        }

        public int StartDeviceTest(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero)
            {
                return -AgoraRtcEngine.ERR_INVALID_ARGUMENT;
            }
            TestView = hwnd;
            return 0;
        }

        public int StopDeviceTest()
        {
            TestView = null;
            return 0;
        }

        public void Dispose()
        {
            TestView = null;
        }
    }
}
