/*
 * Enumerates the display devices attached to the desktop, reads each one's position and pixel size
 * from its display settings, and returns them as a bounding rectangle, a per-screen list, or a
 * match by origin, while also reporting logical DPI through a device context opened by device
 * name. Every enumeration clears and refills the static devices list and may overwrite the static
 * deviceName. The WorkingArea, DpiX, DpiY and DESKTOP getters query whatever device that field
 * names, so one of the enumeration methods has to run before them. A separate helper grabs a
 * screen region and shrinks it to fit a target size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Runtime.InteropServices;

namespace Rain
{
    public class DPIUtils
    {
        /// <summary>
        /// Returns the capability selected by nIndex for the given device context; the named
        /// constants below are the indices this class passes.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        static extern int GetDeviceCaps(
            IntPtr hdc,
            int nIndex);

        const int HORZRES = 8;
        const int VERTRES = 10;
        const int LOGPIXELSX = 88;
        const int LOGPIXELSY = 90;

        const int DESKTOPVERTRES = 117;
        const int DESKTOPHORZRES = 118;
        /// <summary>
        /// Device name shared between the enumeration methods, which write it, and the DC-based
        /// getters, which read it; it stays null until an enumeration records a device, and SetWin
        /// writes it only on a match.
        /// </summary>
        static string deviceName;

        /// <summary>
        /// Every context created through this import is handed to GetDeviceCaps and released with
        /// DeleteDC in the same method, so no DC outlives a call.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "CreateDC")]
        private static extern int CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);

        [DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
        private static extern bool DeleteDC(IntPtr hdc);
        /// <summary>
        /// Refilled from empty by every enumeration; after SetWin it holds only the attached
        /// devices up to and including the matched one.
        /// </summary>
        static List<WinApi.DISPLAY_DEVICE> devices = new List<WinApi.DISPLAY_DEVICE>();


        /// <summary>
        /// Picks the attached monitor whose top-left corner is less than one unit from (left, top)
        /// on both axes: left 1920.4 and top 0 match a monitor at (1920, 0), while left 1921 does
        /// not, because a difference of exactly 1 fails the strict test. With no match, deviceName
        /// keeps its previous value.
        /// </summary>
        public static void SetWin(double left, double top)
        {
            bool finished = false;
            devices.Clear();
            int devNum = 0;
            // Device indices start at 0 and rise by one per pass until enumeration reports false
            // or anything throws; the other enumeration methods use the same loop.
            while (!finished)
            {
                try
                {
                    WinApi.DISPLAY_DEVICE d = new WinApi.DISPLAY_DEVICE();
                    // The struct size has to be stored in cb before the call, as the Win32 display
                    // enumeration API requires.
                    d.cb = Marshal.SizeOf(typeof(WinApi.DISPLAY_DEVICE));
                    finished = !WinApi.User_32.EnumDisplayDevices(null, devNum, ref d, 0);

                    // Only devices carrying the AttachedToDesktop flag are recorded and measured;
                    // others are passed over.
                    if ((d.StateFlags & WinApi.DisplayDeviceStateFlags.AttachedToDesktop) == WinApi.DisplayDeviceStateFlags.AttachedToDesktop)
                    {
                        devices.Add(d);

                        WinApi.DEVMODE dm = NewDevMode();
                        WinApi.User_32.EnumDisplaySettings(d.DeviceName, -2, ref dm);

                        int orix = dm.dmPosition.x;
                        int oriy = dm.dmPosition.y;
                        if( Math.Abs( orix - left)<1 && Math.Abs( oriy - top)<1)
                        {
                            deviceName = d.DeviceName;
                            // Leaves the while loop directly, so devices after the match are not
                            // enumerated.
                            break;
                        }
                    }
                }
                catch (Exception )
                {
                    // Any exception ends enumeration; whatever was collected so far is kept.
                    finished = true;
                }
                devNum++;
            }
        }

        /// <summary>
        /// Returns the smallest rectangle covering all attached monitors in desktop pixel
        /// coordinates: 1920x1080 monitors at (0,0) and (1920,0) give Rect(0, 0, 3840, 1080). DpiX
        /// and DpiY are overwritten per device, so they end with the last attached device's values;
        /// with no device found they are untouched and Rect.Empty is returned.
        /// </summary>
        public static Rect GetRect(ref int DpiX, ref int DpiY)
        {
            bool finished = false;
            Rect totle = Rect.Empty;
            devices.Clear();
            int devNum = 0;
            while (!finished)
            {
                try
                {
                    WinApi.DISPLAY_DEVICE d = new WinApi.DISPLAY_DEVICE();
                    d.cb = Marshal.SizeOf(typeof(WinApi.DISPLAY_DEVICE));
                    finished = !WinApi.User_32.EnumDisplayDevices(null, devNum, ref d, 0);

                    if ((d.StateFlags & WinApi.DisplayDeviceStateFlags.AttachedToDesktop) == WinApi.DisplayDeviceStateFlags.AttachedToDesktop)
                    {
                        devices.Add(d);

                        WinApi.DEVMODE dm = NewDevMode();
                        WinApi.User_32.EnumDisplaySettings(d.DeviceName, -2, ref dm);
                        int width = (int)dm.dmPelsWidth;
                        int height = (int)dm.dmPelsHeight;
                        int x = dm.dmPosition.x;
                        int y = dm.dmPosition.y;

                        Rect rect = new Rect( x, y, width, height);
                        if (totle.IsEmpty) totle = rect; // Mono 6.8's Rect.Union of Rect.Empty gives NaN sizes
                        // Union grows totle in place; for the first device the rect is unioned
                        // with itself and nothing changes.
                        totle.Union(rect);

                        // deviceName ends up naming the last attached device, which the DC-based
                        // getters then query.
                        deviceName = d.DeviceName;
                        // A display DC for this one device yields its own logical DPI and is
                        // deleted right after the two queries.
                        IntPtr unmanagedPointer = (IntPtr)(CreateDC("DISPLAY", d.DeviceName, null, IntPtr.Zero));
                        DpiX = GetDeviceCaps(unmanagedPointer, LOGPIXELSX);
                        DpiY = GetDeviceCaps(unmanagedPointer, LOGPIXELSY);
                        DeleteDC(unmanagedPointer);
                    }
                }
                catch (Exception)
                {
                    finished = true;
                }
                devNum++;
            }

            return totle;
        }

        /// <summary>
        /// Same walk as GetRect but keeps one rect per attached device in enumeration order instead
        /// of their union, so index n is the n-th attached device; the DPI outputs follow the same
        /// last-device rule.
        /// </summary>
        public static List<Rect> GetScreens( ref int DpiX, ref int DpiY)
        {
            bool finished = false;
            List<Rect> screens = new List<Rect>();
            devices.Clear();
            int devNum = 0;
            while (!finished)
            {
                try
                {
                    WinApi.DISPLAY_DEVICE d = new WinApi.DISPLAY_DEVICE();
                    d.cb = Marshal.SizeOf(typeof(WinApi.DISPLAY_DEVICE));
                    finished = !WinApi.User_32.EnumDisplayDevices(null, devNum, ref d, 0);

                    if ((d.StateFlags & WinApi.DisplayDeviceStateFlags.AttachedToDesktop) == WinApi.DisplayDeviceStateFlags.AttachedToDesktop)
                    {
                        devices.Add(d);

                        WinApi.DEVMODE dm = NewDevMode();
                        WinApi.User_32.EnumDisplaySettings(d.DeviceName, -2, ref dm);
                        int width = (int)dm.dmPelsWidth;
                        int height = (int)dm.dmPelsHeight;
                        int x = dm.dmPosition.x;
                        int y = dm.dmPosition.y;

                        Rect rect = new Rect(x, y, width, height);
                        screens.Add(rect);

                        deviceName = d.DeviceName;
                        IntPtr unmanagedPointer = (IntPtr)(CreateDC("DISPLAY", d.DeviceName, null, IntPtr.Zero));
                        DpiX = GetDeviceCaps(unmanagedPointer, LOGPIXELSX);
                        DpiY = GetDeviceCaps(unmanagedPointer, LOGPIXELSY);
                        DeleteDC(unmanagedPointer);
                    }
                }
                catch (Exception)
                {
                    finished = true;
                }
                devNum++;
            }

            return screens;
        }

        /// <summary>
        /// Re-enumerates on every call; n must lie between 0 and count-1, otherwise the List
        /// indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public static Rect GetScreenRect(int n, ref int DpiX, ref int DpiY)
        {
            var screens = GetScreens(ref DpiX, ref DpiY);
            return screens[n];
        }

        /// <summary>
        /// Integer rectangles of the same screens, in the form GetSreenShot takes; width and height
        /// are the DEVMODE pixel fields cast to int.
        /// </summary>
        public static List<System.Drawing.Rectangle> GetScreenBoundsList(ref int DpiX, ref int DpiY)
        {
            bool finished = false;
            List<System.Drawing.Rectangle> screens = new List<System.Drawing.Rectangle>();
            devices.Clear();
            int devNum = 0;
            while (!finished)
            {
                try
                {
                    WinApi.DISPLAY_DEVICE d = new WinApi.DISPLAY_DEVICE();
                    d.cb = Marshal.SizeOf(typeof(WinApi.DISPLAY_DEVICE));
                    finished = !WinApi.User_32.EnumDisplayDevices(null, devNum, ref d, 0);

                    if ((d.StateFlags & WinApi.DisplayDeviceStateFlags.AttachedToDesktop) == WinApi.DisplayDeviceStateFlags.AttachedToDesktop)
                    {
                        devices.Add(d);

                        WinApi.DEVMODE dm = NewDevMode();
                        WinApi.User_32.EnumDisplaySettings(d.DeviceName, -2, ref dm);
                        int width = (int)dm.dmPelsWidth;
                        int height = (int)dm.dmPelsHeight;
                        int x = dm.dmPosition.x;
                        int y = dm.dmPosition.y;

                        var rect = new Rectangle(x, y, width, height);
                        screens.Add(rect);

                        deviceName = d.DeviceName;
                        IntPtr unmanagedPointer = (IntPtr)(CreateDC("DISPLAY", d.DeviceName, null, IntPtr.Zero));
                        DpiX = GetDeviceCaps(unmanagedPointer, LOGPIXELSX);
                        DpiY = GetDeviceCaps(unmanagedPointer, LOGPIXELSY);
                        DeleteDC(unmanagedPointer);
                    }
                }
                catch (Exception)
                {
                    finished = true;
                }
                devNum++;
            }
            return screens;
        }


        /// <summary>
        /// Copies the screen area rt into a 32-bit ARGB bitmap and returns a new bitmap scaled to
        /// fit inside designW by designH with rt's aspect ratio kept; the caller owns the result.
        /// </summary>
        public static Bitmap GetSreenShot(Rectangle rt, int designW, int designH)
        {
            Bitmap printscreen = null;
            try
            {
                printscreen = new Bitmap(rt.Width, rt.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                using (Graphics graphics = Graphics.FromImage(printscreen))
                {
                    // Screen point (rt.X, rt.Y) lands at the bitmap's origin, so rt is given in
                    // desktop coordinates and may lie on any monitor.
                    graphics.CopyFromScreen(rt.X, rt.Y, 0, 0, rt.Size, CopyPixelOperation.SourceCopy);
                }

                // The smaller ratio decides: rt 1920x1080 into 960x600 gives min(0.5, 0.555) = 0.5
                // and an output of 960x540. The int casts truncate, so a side that shrinks below
                // one pixel makes the Bitmap constructor throw and the method return null.
                float s = Math.Min((float)designW / rt.Width, (float)designH / rt.Height);
                int w = (int)(rt.Width * s);
                int h = (int)(rt.Height * s);

                Bitmap dstbmp = new Bitmap(w, h);

                using (Graphics graphics = System.Drawing.Graphics.FromImage(dstbmp))
                {
                    graphics.DrawImage(printscreen, 0, 0, w, h);
                }
                // The finally block still runs after this return and disposes the full-size
                // capture; only dstbmp leaves the method.
                return dstbmp;
            }
            catch (Exception)
            {

            }
            finally
            {
                if (printscreen != null)
                {
                    printscreen.Dispose();
                }
            }

            // Reached only when something threw, for example for a zero-sized rt.
            return null;
        }


        /// <summary>
        /// HORZRES and VERTRES of the device last recorded in deviceName, read from a fresh DC on
        /// each access.
        /// </summary>
        public static System.Drawing.Size WorkingArea
        {
            get
            {
                IntPtr unmanagedPointer = (IntPtr)(CreateDC("DISPLAY", deviceName, null, IntPtr.Zero));
                System.Drawing.Size size = new System.Drawing.Size();
                size.Width = GetDeviceCaps(unmanagedPointer, HORZRES);
                size.Height = GetDeviceCaps(unmanagedPointer, VERTRES);
                DeleteDC(unmanagedPointer);
                return size;
            }
        }
        /// <summary>
        /// Logical horizontal DPI of the device in deviceName, read from a fresh DC on each access.
        /// </summary>
        public static int DpiX
        {
            get
            {
                IntPtr unmanagedPointer = (IntPtr)(CreateDC("DISPLAY", deviceName, null, IntPtr.Zero));
                int Xdpi = GetDeviceCaps(unmanagedPointer, LOGPIXELSX);
                DeleteDC(unmanagedPointer);
                return Xdpi;
            }
        }

        public static int DpiY
        {
            get
            {
                IntPtr unmanagedPointer = (IntPtr)(CreateDC("DISPLAY", deviceName, null, IntPtr.Zero));
                int Ydpi = GetDeviceCaps(unmanagedPointer, LOGPIXELSY);
                DeleteDC(unmanagedPointer);
                return Ydpi;
            }
        }

        /// <summary>
        /// Same query as DESKTOP but for the named device; the parameter hides the static field,
        /// which stays unchanged.
        /// </summary>
        public static System.Drawing.Size GetDesktop( string deviceName)
        {
            IntPtr unmanagedPointer = (IntPtr)(CreateDC("DISPLAY", deviceName, null, IntPtr.Zero));
            System.Drawing.Size size = new System.Drawing.Size();
            size.Width = GetDeviceCaps(unmanagedPointer, DESKTOPHORZRES);
            size.Height = GetDeviceCaps(unmanagedPointer, DESKTOPVERTRES);
            DeleteDC(unmanagedPointer);
            return size;
        }

        /// <summary>
        /// DESKTOPHORZRES and DESKTOPVERTRES of the device in deviceName, read from a fresh DC on
        /// each access.
        /// </summary>
        public static System.Drawing.Size DESKTOP
        {
            get
            {
                IntPtr unmanagedPointer = (IntPtr)(CreateDC("DISPLAY", deviceName, null, IntPtr.Zero));
                System.Drawing.Size size = new System.Drawing.Size();
                size.Width = GetDeviceCaps(unmanagedPointer, DESKTOPHORZRES);
                size.Height = GetDeviceCaps(unmanagedPointer, DESKTOPVERTRES);
                DeleteDC(unmanagedPointer);
                return size;
            }
        }

        /// <summary>
        /// Prepares a DEVMODE for EnumDisplaySettings: dmSize carries the marshalled struct size so
        /// the API can tell which layout it was given, and both name fields start as 31 NUL
        /// characters.
        /// </summary>
        private static WinApi.DEVMODE NewDevMode()
        {
            WinApi.DEVMODE D = new WinApi.DEVMODE();
            D.dmDeviceName = new String(new char[31]);
            D.dmFormName = new String(new char[31]);
            D.dmSize = (ushort)Marshal.SizeOf(D);
            return D;

        }
    }
}
