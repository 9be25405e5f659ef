/* Stands in for Windows' gdi32.dll: GetDeviceCaps of a screen DC from the user32 stand-in.
   LOGPIXELSX and LOGPIXELSY come from the X screen's size in pixels and millimetres. */
#include <X11/Xlib.h>

#define LOGPIXELSX 88
#define LOGPIXELSY 90

int GetDeviceCaps(void *hdc, int index)
{
    Display *display = hdc;
    int screen;
    if (display == NULL)
        return 0;
    screen = DefaultScreen(display);
    if (index == LOGPIXELSX)
        return (int)(DisplayWidth(display, screen) * 25.4 / DisplayWidthMM(display, screen) + 0.5);
    if (index == LOGPIXELSY)
        return (int)(DisplayHeight(display, screen) * 25.4 / DisplayHeightMM(display, screen) + 0.5);
    return 0;
}
