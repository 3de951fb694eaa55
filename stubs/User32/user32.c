/* Stand-in for the Windows user32 and wininet calls of the WinForms libraries when they run
 * under Mono on X11, where Mono's WinForms draws the controls itself: window repaint and
 * mouse-capture requests have nothing to act on, no window device context is handed out (so the
 * custom borders are skipped), and the connection state comes from the network interfaces. */
#include <ifaddrs.h>
#include <net/if.h>
#include <stdint.h>
#include <stddef.h>

int RedrawWindow(void *hWnd, void *lprc, void *hrgn, unsigned int flags) { return 1; }

void *GetWindowDC(void *hWnd) { return NULL; }

int ReleaseDC(void *hWnd, void *hDC) { return 0; }

intptr_t SendMessage(void *hWnd, int msg, intptr_t wParam, intptr_t lParam) { return 0; }

int ReleaseCapture(void) { return 1; }

/* Connected when an interface other than loopback is up. */
int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *list, *item;
    int connected = 0;

    *flags = 0;
    if (getifaddrs(&list) != 0)
        return 0;

    for (item = list; item != NULL; item = item->ifa_next)
        if ((item->ifa_flags & IFF_UP) && !(item->ifa_flags & IFF_LOOPBACK))
            connected = 1;

    freeifaddrs(list);
    return connected;
}

/* Mono draws its own scroll bars: no native bar is reported, the sizes stay zero. */
int GetScrollBarInfo(void *hWnd, int idObject, void *psbi) { return 0; }
