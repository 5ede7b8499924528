/* Stand-in for the two functions of the Windows windowing system's user32.dll that MainForm calls
 * (SendMessage and RedrawWindow, used to pause painting while zooming). Under Mono the windowing
 * host is not Windows, so both do nothing and report success; Windows Forms repaints by itself. */
#include <stdint.h>

intptr_t SendMessage(void *hWnd, int msg, intptr_t wParam, intptr_t lParam)
{
    (void)hWnd; (void)msg; (void)wParam; (void)lParam;
    return 0;
}

int RedrawWindow(void *hWnd, void *lprcUpdate, void *hrgnUpdate, unsigned int flags)
{
    (void)hWnd; (void)lprcUpdate; (void)hrgnUpdate; (void)flags;
    return 1;
}
