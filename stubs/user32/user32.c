/*
 * Stand-in for Windows' user32.dll (libuser32.so): the window functions that screenShot calls,
 * done on the X server through Xlib. A window handle is an X window id; the desktop's windows are
 * the children of the root window.
 */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <pthread.h>
#include <string.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct {
    unsigned int cbSize;
    RECT rcWindow, rcClient;
    unsigned int dwStyle, dwExStyle, dwWindowStatus, cxWindowBorders, cyWindowBorders;
    unsigned short atomWindowType, wCreatorVersion;
} WINDOWINFO;
typedef int (*WNDENUMPROC)(void *hWnd, int lParam);

#define WS_VISIBLE 0x10000000u

static Display *display;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int (*previousHandler)(Display *, XErrorEvent *);
static int failed;

static int ignoreError(Display *d, XErrorEvent *e) { failed = 1; return 0; }

/* Takes the lock and opens the display once; X errors (a window that has gone) only set failed. */
static Display *begin(void)
{
    pthread_mutex_lock(&lock);
    if (!display)
        display = XOpenDisplay(NULL);
    failed = 0;
    previousHandler = XSetErrorHandler(ignoreError);
    return display;
}

static void end(void)
{
    if (display)
        XSync(display, False);
    XSetErrorHandler(previousHandler);
    pthread_mutex_unlock(&lock);
}

/* The window's bounds in root coordinates; 0 when the window can't be read. */
static int bounds(Display *d, Window w, RECT *r, int *viewable)
{
    XWindowAttributes a;
    int x, y;
    Window child;
    if (!d || !XGetWindowAttributes(d, w, &a) || failed)
        return 0;
    if (!XTranslateCoordinates(d, w, DefaultRootWindow(d), 0, 0, &x, &y, &child) || failed)
        return 0;
    r->left = x; r->top = y; r->right = x + a.width; r->bottom = y + a.height;
    if (viewable)
        *viewable = a.map_state == IsViewable;
    return 1;
}

int EnumDesktopWindows(void *hDesktop, WNDENUMPROC proc, int lParam)
{
    Window root, parent, *children = NULL;
    unsigned int n = 0, i;
    Display *d = begin();
    int ok = d && XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &n);
    end();
    if (!ok)
        return 0;
    for (i = 0; i < n; i++)
        if (!proc((void *)children[i], lParam))
            break;
    if (children)
        XFree(children);
    return 1;
}

int GetWindowInfo(void *hWnd, WINDOWINFO *wi)
{
    int viewable = 0, ok = bounds(begin(), (Window)hWnd, &wi->rcWindow, &viewable);
    end();
    if (!ok)
        return 0;
    wi->rcClient = wi->rcWindow;
    wi->dwStyle = viewable ? WS_VISIBLE : 0;
    wi->dwExStyle = wi->dwWindowStatus = wi->cxWindowBorders = wi->cyWindowBorders = 0;
    return 1;
}

int GetWindowRect(void *hWnd, RECT *r)
{
    int ok = bounds(begin(), (Window)hWnd, r, NULL);
    end();
    return ok;
}

/* Copies the title (WM_NAME, UTF-8) and returns its length in characters. */
int GetWindowText(void *hWnd, char *text, int maxCount)
{
    XTextProperty name;
    int bytes = 0, chars = 0, i;
    Display *d = begin();
    if (maxCount > 0)
        text[0] = 0;
    if (d && XGetTextProperty(d, (Window)hWnd, &name, XA_WM_NAME) && !failed && name.value) {
        bytes = (int)name.nitems < maxCount - 1 ? (int)name.nitems : maxCount - 1;
        while (bytes > 0 && bytes < (int)name.nitems && (name.value[bytes] & 0xC0) == 0x80)
            bytes--;
        memcpy(text, name.value, bytes > 0 ? bytes : 0);
        text[bytes > 0 ? bytes : 0] = 0;
        XFree(name.value);
    }
    end();
    for (i = 0; i < bytes; i++)
        if ((text[i] & 0xC0) != 0x80)
            chars++;
    return chars;
}

void *GetShellWindow(void)
{
    Display *d = begin();
    Window root = d ? DefaultRootWindow(d) : 0;
    end();
    return (void *)root;
}
