/* Stands in for Windows' user32.dll: GetDC and ReleaseDC of the screen, which is the X display
   that DISPLAY names; the DC is the connection to it. */
#include <X11/Xlib.h>
#include <unistd.h>

void *GetDC(void *hWnd)
{
    Display *display = XOpenDisplay(NULL);
    /* Xlib connects without blocking, so a busy X server can refuse for a moment */
    for (int tries = 0; display == NULL && tries < 100; tries++)
    {
        usleep(10000);
        display = XOpenDisplay(NULL);
    }
    return display;
}

int ReleaseDC(void *hWnd, void *hDC)
{
    if (hDC == NULL)
        return 0;
    XCloseDisplay(hDC);
    return 1;
}
