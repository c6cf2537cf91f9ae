/* Stand-in for the user32/gdi32 display calls of DPIUtils (EnumDisplayDevices, EnumDisplaySettings,
 * CreateDC, GetDeviceCaps, DeleteDC), over the X display named by DISPLAY: its devices are the
 * RandR monitors (the whole screen when there are none), DPI from their size in millimetres.
 * Rain.dll.config maps user32.dll and gdi32.dll to this library; nothing answers without a display. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <X11/Xlib.h>
#include <X11/extensions/Xrandr.h>

typedef struct { int cb; char DeviceName[32], DeviceString[128]; int StateFlags; char DeviceID[128], DeviceKey[128]; } DISPLAY_DEVICEA;

typedef struct {
    char dmDeviceName[32];
    unsigned short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    unsigned int dmFields;
    int dmPositionX, dmPositionY;
    unsigned int dmDisplayOrientation, dmDisplayFixedOutput;
    short dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    char dmFormName[32];
    unsigned short dmLogPixels;
    unsigned int dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
    unsigned int dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
} DEVMODEA;

typedef char check_device[sizeof(DISPLAY_DEVICEA) == 424 ? 1 : -1];
typedef char check_devmode[sizeof(DEVMODEA) == 156 ? 1 : -1];

#define MAXMON 16
typedef struct { int x, y, w, h, mw, mh, primary, depth; char name[128]; } Monitor;

/* one connection, kept open: on a bare Xvfb, closing its last client resets the server, and the
 * next call, connecting during that reset, would find no display */
static Display *d;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* the monitors of the X display, primary first as RandR lists them; 0 without a display */
static int monitors(Monitor *m)
{
    int n = 0, ev, err, major = 0, minor = 0, i;
    pthread_mutex_lock(&lock);
    if (!d)
        d = XOpenDisplay(NULL);
    if (!d) {
        pthread_mutex_unlock(&lock);
        return 0;
    }
    int s = DefaultScreen(d);
    if (XRRQueryExtension(d, &ev, &err) && XRRQueryVersion(d, &major, &minor) && (major > 1 || minor >= 5)) {
        XRRMonitorInfo *info = XRRGetMonitors(d, RootWindow(d, s), True, &n);
        if (n > MAXMON)
            n = MAXMON;
        for (i = 0; i < n; i++) {
            char *name = info[i].name ? XGetAtomName(d, info[i].name) : NULL;
            m[i] = (Monitor){ info[i].x, info[i].y, info[i].width, info[i].height, info[i].mwidth, info[i].mheight, info[i].primary };
            snprintf(m[i].name, sizeof m[i].name, "%s", name ? name : "");
            if (name)
                XFree(name);
        }
        if (info)
            XRRFreeMonitors(info);
    }
    if (n <= 0) {
        n = 1;
        m[0] = (Monitor){ 0, 0, DisplayWidth(d, s), DisplayHeight(d, s), DisplayWidthMM(d, s), DisplayHeightMM(d, s), 1, 0, "screen" };
    }
    for (i = 0; i < n; i++) {
        m[i].depth = DefaultDepth(d, s);
        /* the one monitor of the whole screen takes the screen's millimetres (Xvfb -dpi, xrandr --dpi):
         * RandR makes up 96 DPI ones for outputs without a size */
        if (!m[i].x && !m[i].y && m[i].w == DisplayWidth(d, s) && m[i].h == DisplayHeight(d, s)) {
            m[i].mw = DisplayWidthMM(d, s);
            m[i].mh = DisplayHeightMM(d, s);
        }
    }
    pthread_mutex_unlock(&lock);
    return n;
}

/* index of the monitor named \\.\DISPLAYn, of the primary one for no name; -1 when none */
static int find(const char *device, Monitor *m)
{
    int n = monitors(m), i;
    if (!device || !*device) {
        for (i = 0; i < n; i++)
            if (m[i].primary)
                return i;
        return n ? 0 : -1;
    }
    return sscanf(device, "\\\\.\\DISPLAY%d", &i) == 1 && i >= 1 && i <= n ? i - 1 : -1;
}

int EnumDisplayDevicesA(const char *device, unsigned int index, DISPLAY_DEVICEA *dd, unsigned int flags)
{
    Monitor m[MAXMON];
    int n = monitors(m);
    if (device || index >= (unsigned int)n)
        return 0;
    snprintf(dd->DeviceName, sizeof dd->DeviceName, "\\\\.\\DISPLAY%u", index + 1);
    snprintf(dd->DeviceString, sizeof dd->DeviceString, "%s", m[index].name);
    dd->StateFlags = 1 | (m[index].primary ? 4 : 0); /* ATTACHED_TO_DESKTOP, PRIMARY_DEVICE */
    dd->DeviceID[0] = dd->DeviceKey[0] = 0;
    return 1;
}

int EnumDisplaySettingsA(const char *device, int mode, DEVMODEA *dm)
{
    Monitor m[MAXMON];
    int i = find(device, m);
    if (i < 0 || mode < -2 || mode > 0)
        return 0;
    snprintf(dm->dmDeviceName, sizeof dm->dmDeviceName, "%s", m[i].name);
    dm->dmFields = 0x20 | 0x40000 | 0x80000 | 0x100000; /* position, bits per pel, width, height */
    dm->dmPositionX = m[i].x;
    dm->dmPositionY = m[i].y;
    dm->dmBitsPerPel = m[i].depth == 24 ? 32 : m[i].depth;
    dm->dmPelsWidth = m[i].w;
    dm->dmPelsHeight = m[i].h;
    return 1;
}

/* a DC is the monitor's number (index + 1); 0 when there is no such monitor */
int CreateDCA(const char *driver, const char *device, const char *output, const void *init)
{
    Monitor m[MAXMON];
    return find(device, m) + 1;
}

int GetDeviceCaps(intptr_t hdc, int index)
{
    Monitor m[MAXMON];
    int n = monitors(m);
    if (hdc < 1 || hdc > n)
        return 0;
    Monitor *p = &m[hdc - 1];
    switch (index) {
    case 8: case 118: return p->w;   /* HORZRES, DESKTOPHORZRES */
    case 10: case 117: return p->h;  /* VERTRES, DESKTOPVERTRES */
    case 88: return p->mw > 0 ? (int)(p->w * 25.4 / p->mw + 0.5) : 96; /* LOGPIXELSX */
    case 90: return p->mh > 0 ? (int)(p->h * 25.4 / p->mh + 0.5) : 96; /* LOGPIXELSY */
    }
    return 0;
}

int DeleteDC(intptr_t hdc)
{
    return hdc > 0;
}
