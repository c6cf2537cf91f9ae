/*
 * P/Invoke declarations for user32's EnumDisplayDevices and EnumDisplaySettings, together with the
 * ANSI structs these calls fill. The structs use sequential layout and fixed-size inline strings,
 * so field order and sizes must match the native layout exactly. Before each call, the caller sets
 * the size field (cb or dmSize) to the marshalled size of the struct.
 */
using System;
using System.Runtime.InteropServices;

namespace Rain
{
    public class WinApi
    {
        /// <summary>
        /// Because of the Flags attribute, StateFlags can combine several bits. Test with &amp;
        /// rather than ==.
        /// </summary>
        [Flags]
        public enum DisplayDeviceStateFlags : int
        {
            AttachedToDesktop = 0x1
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DISPLAY_DEVICE
        {
            /// <summary>
            /// Set this to Marshal.SizeOf(typeof(DISPLAY_DEVICE)) before calling
            /// EnumDisplayDevices; otherwise the call fails.
            /// </summary>
            public int cb;
            /// <summary>
            /// With CharSet.Ansi, this is 32 bytes stored inline, so a longer name is cut to 31
            /// characters plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public DisplayDeviceStateFlags StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINTL
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public ushort dmSpecVersion;
            public ushort dmDriverVersion;
            /// <summary>
            /// Set this to Marshal.SizeOf(typeof(DEVMODE)) before calling EnumDisplaySettings.
            /// </summary>
            public ushort dmSize;
            public ushort dmDriverExtra;
            public uint dmFields;
            /// <summary>
            /// Native DEVMODE holds a union here. This struct uses the display variant (position,
            /// orientation, fixed output), which overlays the printer fields.
            /// </summary>
            public POINTL dmPosition;
            public uint dmDisplayOrientation;
            public uint dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public ushort dmLogPixels;
            public uint dmBitsPerPel;
            public uint dmPelsWidth;
            public uint dmPelsHeight;
            public uint dmDisplayFlags;
            public uint dmDisplayFrequency;
            public uint dmICMMethod;
            public uint dmICMIntent;
            public uint dmMediaType;
            public uint dmDitherType;
            public uint dmReserved1;
            public uint dmReserved2;
            public uint dmPanningWidth;
            public uint dmPanningHeight;
        }

        public class User_32
        {
            /// <summary>
            /// SetLastError is not set on this import, so Marshal.GetLastWin32Error is not reliable
            /// after a failure.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Ansi)]
            public static extern bool EnumDisplayDevices(string lpDevice, int iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, int dwFlags);

            [DllImport("user32.dll", CharSet = CharSet.Ansi)]
            public static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);
        }
    }
}
