/*
 * Stand-in for Windows' user32.dll, written in C over Xlib (stubs/).
 * Built into libuser32.so, which Mono loads for DllImport("user32.dll").
 * Only the functions LorneLin calls, each acting on the display's top-level
 * X windows (the root window's children) in place of Windows' windows.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/keysym.h>
#include <X11/extensions/XRes.h>
#include <pthread.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SW_HIDE 0
#define SW_SHOWMINIMIZED 2
#define SW_MINIMIZE 6
#define SPI_SETDESKWALLPAPER 20
#define COLOR_DESKTOP 1
#define MOD_ALT 1
#define MOD_CONTROL 2
#define MOD_SHIFT 4
#define WM_HOTKEY 0x0312
#define MAX_HOTKEYS 64

typedef int (*WNDENUMPROC)(int hWnd, int lParam);

/* One connection for every call, shared with the hot key thread. */
static Display *dpy;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int (*previous_handler)(Display *, XErrorEvent *);
static Pixmap wallpaper;
static unsigned long desktop_pixel;

static struct { long hwnd; int id, keycode; unsigned int state; } hotkeys[MAX_HOTKEYS];
static int hotkey_count;
static pthread_t hotkey_thread;

/* A window that is gone answers with an error: ours are ignored, others go on. */
static int on_error(Display *d, XErrorEvent *e)
{
    if (d == dpy || previous_handler == NULL)
        return 0;
    return previous_handler(d, e);
}

static Display *display(void)
{
    pthread_mutex_lock(&lock);
    if (dpy == NULL) {
        dpy = XOpenDisplay(NULL);
        previous_handler = XSetErrorHandler(on_error);
    }
    return dpy;
}

static void done(void)
{
    XSync(dpy, False);
    pthread_mutex_unlock(&lock);
}

static int attributes(int hWnd, XWindowAttributes *attr)
{
    return hWnd != 0 && XGetWindowAttributes(display(), (Window)hWnd, attr);
}

static long wm_state(Display *d, int hWnd)
{
    Atom atom = XInternAtom(d, "WM_STATE", False), type;
    int format;
    unsigned long count, after;
    unsigned char *data = NULL;
    long state = 0;
    if (XGetWindowProperty(d, (Window)hWnd, atom, 0, 2, False, atom, &type, &format,
                           &count, &after, &data) == Success && data != NULL) {
        if (count > 0)
            state = ((long *)data)[0];
        XFree(data);
    }
    return state;
}

static void set_wm_state(Display *d, int hWnd, long state)
{
    Atom atom = XInternAtom(d, "WM_STATE", False);
    long data[2] = { state, None };
    XChangeProperty(d, (Window)hWnd, atom, atom, 32, PropModeReplace, (unsigned char *)data, 2);
}

int EnumWindows(WNDENUMPROC callback, int lParam)
{
    Display *d = display();
    Window root, parent, *children = NULL;
    unsigned int count = 0, i;
    XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &count);
    done();
    for (i = 0; i < count; i++)
        if (!callback((int)children[i], lParam))
            break;
    if (children != NULL)
        XFree(children);
    return 1;
}

int IsWindow(int hWnd)
{
    XWindowAttributes attr;
    int result = attributes(hWnd, &attr);
    done();
    return result;
}

int IsWindowVisible(int hWnd)
{
    XWindowAttributes attr;
    int result = attributes(hWnd, &attr) && attr.map_state == IsViewable;
    done();
    return result;
}

int IsIconic(int hWnd)
{
    int result = wm_state(display(), hWnd) == IconicState;
    done();
    return result;
}

int GetWindowText(int hWnd, char *text, int max)
{
    char *name = NULL;
    int length = 0;
    if (max <= 0)
        return 0;
    text[0] = '\0';
    if (XFetchName(display(), (Window)hWnd, &name) && name != NULL) {
        strncpy(text, name, max - 1);
        text[max - 1] = '\0';
        length = strlen(text);
        XFree(name);
    }
    done();
    return length;
}

int GetWindowThreadProcessId(int hWnd, int *pid)
{
    XResClientIdSpec spec = { (XID)hWnd, XRES_CLIENT_ID_PID_MASK };
    XResClientIdValue *values = NULL;
    long count = 0, i;
    int found = 0;
    if (pid != NULL)
        *pid = 0;
    if (XResQueryClientIds(display(), 1, &spec, &count, &values) == Success) {
        for (i = 0; i < count; i++) {
            if (XResGetClientIdType(&values[i]) == XRES_CLIENT_ID_PID && pid != NULL) {
                *pid = XResGetClientPid(&values[i]);
                found = 1;
            }
        }
        XResClientIdsDestroy(count, values);
    }
    done();
    return found;
}

typedef struct { int left, top, right, bottom; } RECT;

int GetWindowRect(int hWnd, RECT *rect)
{
    XWindowAttributes attr;
    int x = 0, y = 0, result = attributes(hWnd, &attr);
    Window child;
    if (result) {
        /* The outer rectangle, border included. */
        XTranslateCoordinates(dpy, (Window)hWnd, attr.root, -attr.border_width, -attr.border_width, &x, &y, &child);
        rect->left = x;
        rect->top = y;
        rect->right = x + attr.width + 2 * attr.border_width;
        rect->bottom = y + attr.height + 2 * attr.border_width;
    }
    done();
    return result;
}

int ShowWindow(int hWnd, int nCmdShow)
{
    XWindowAttributes attr;
    int was_visible = attributes(hWnd, &attr) && attr.map_state == IsViewable;
    if (nCmdShow == SW_HIDE) {
        XUnmapWindow(dpy, (Window)hWnd);
    } else if (nCmdShow == SW_MINIMIZE || nCmdShow == SW_SHOWMINIMIZED) {
        set_wm_state(dpy, hWnd, IconicState);
        XUnmapWindow(dpy, (Window)hWnd);
    } else {
        set_wm_state(dpy, hWnd, NormalState);
        XMapWindow(dpy, (Window)hWnd);
    }
    done();
    return was_visible;
}

/* The root window shows the wallpaper where there is one, else the desktop colour. */
static void paint_root(Display *d)
{
    Window root = DefaultRootWindow(d);
    if (wallpaper != None)
        XSetWindowBackgroundPixmap(d, root, wallpaper);
    else
        XSetWindowBackground(d, root, desktop_pixel);
    XClearWindow(d, root);
}

static unsigned int little_endian(const unsigned char *bytes, int size)
{
    unsigned int value = 0;
    while (size-- > 0)
        value = (value << 8) | bytes[size];
    return value;
}

/* Reads an uncompressed 24 or 32 bit BMP file into a pixmap of the root window. */
static Pixmap load_bmp(Display *d, const char *path)
{
    unsigned char header[54], *pixels;
    FILE *file = fopen(path, "rb");
    int width, height, bits, stride, x, y, top_down;
    Pixmap pixmap = None;
    XImage *image;
    GC gc;
    if (file == NULL)
        return None;
    if (fread(header, 1, sizeof header, file) != sizeof header || header[0] != 'B' || header[1] != 'M') {
        fclose(file);
        return None;
    }
    width = (int)little_endian(header + 18, 4);
    height = (int)little_endian(header + 22, 4);
    bits = little_endian(header + 28, 2);
    top_down = height < 0;
    if (top_down)
        height = -height;
    stride = ((width * bits / 8) + 3) & ~3;
    pixels = malloc((size_t)stride * height);
    fseek(file, little_endian(header + 10, 4), SEEK_SET);
    if ((bits == 24 || bits == 32) && width > 0 && height > 0 && pixels != NULL
        && fread(pixels, 1, (size_t)stride * height, file) == (size_t)stride * height) {
        int screen = DefaultScreen(d);
        pixmap = XCreatePixmap(d, DefaultRootWindow(d), width, height, DefaultDepth(d, screen));
        image = XCreateImage(d, DefaultVisual(d, screen), DefaultDepth(d, screen), ZPixmap, 0,
                             NULL, width, height, 32, 0);
        image->data = malloc((size_t)image->bytes_per_line * height);
        for (y = 0; y < height; y++) {
            unsigned char *row = pixels + (size_t)stride * (top_down ? y : height - 1 - y);
            for (x = 0; x < width; x++) {
                unsigned char *p = row + x * (bits / 8);
                XPutPixel(image, x, y, ((unsigned long)p[2] << 16) | (p[1] << 8) | p[0]);
            }
        }
        gc = XCreateGC(d, pixmap, 0, NULL);
        XPutImage(d, pixmap, gc, image, 0, 0, 0, 0, width, height);
        XFreeGC(d, gc);
        XDestroyImage(image);
    }
    free(pixels);
    fclose(file);
    return pixmap;
}

int SystemParametersInfo(int action, int param, const char *file, int winIni)
{
    Display *d = display();
    int result = action == SPI_SETDESKWALLPAPER;
    if (result) {
        if (wallpaper != None)
            XFreePixmap(d, wallpaper);
        wallpaper = file != NULL && file[0] != '\0' ? load_bmp(d, file) : None;
        result = file == NULL || file[0] == '\0' || wallpaper != None;
        paint_root(d);
    }
    done();
    return result;
}

int SetSysColors(int count, const int *elements, const int *colors)
{
    Display *d = display();
    int i;
    for (i = 0; i < count; i++) {
        if (elements[i] == COLOR_DESKTOP) {
            /* A COLORREF is 0x00BBGGRR. */
            XColor color;
            color.red = (colors[i] & 0xFF) * 257;
            color.green = ((colors[i] >> 8) & 0xFF) * 257;
            color.blue = ((colors[i] >> 16) & 0xFF) * 257;
            color.flags = DoRed | DoGreen | DoBlue;
            XAllocColor(d, DefaultColormap(d, DefaultScreen(d)), &color);
            desktop_pixel = color.pixel;
            paint_root(d);
        }
    }
    done();
    return 1;
}

/* The X keysym of a Windows virtual-key code; keys not listed here are not grabbed. */
static KeySym keysym_of(unsigned int vk)
{
    if (vk >= 'A' && vk <= 'Z') return XK_a + (vk - 'A');
    if (vk >= '0' && vk <= '9') return XK_0 + (vk - '0');
    if (vk >= 0x70 && vk <= 0x7B) return XK_F1 + (vk - 0x70);
    if (vk >= 0x60 && vk <= 0x69) return XK_KP_0 + (vk - 0x60);
    if (vk >= 0x25 && vk <= 0x28) return XK_Left + (vk - 0x25);
    switch (vk) {
    case 0x09: return XK_Tab;
    case 0x0D: return XK_Return;
    case 0x1B: return XK_Escape;
    case 0x20: return XK_space;
    case 0x21: return XK_Prior;
    case 0x22: return XK_Next;
    case 0x23: return XK_End;
    case 0x24: return XK_Home;
    case 0x2D: return XK_Insert;
    case 0x2E: return XK_Delete;
    }
    return NoSymbol;
}

/* Delivers WM_HOTKEY the way Mono's Windows Forms takes a posted message. */
static void post_hotkey(Display *d, long hwnd, int id)
{
    XEvent event;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = (Window)hwnd;
    event.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = hwnd;
    event.xclient.data.l[1] = WM_HOTKEY;
    event.xclient.data.l[2] = id;
    event.xclient.data.l[3] = 0;
    XSendEvent(d, (Window)hwnd, False, 0, &event);
}

static void *read_hotkeys(void *unused)
{
    struct pollfd fd = { ConnectionNumber(dpy), POLLIN, 0 };
    XEvent event;
    int i;
    (void)unused;
    for (;;) {
        poll(&fd, 1, 50);
        display();
        while (XPending(dpy) > 0) {
            XNextEvent(dpy, &event);
            if (event.type != KeyPress)
                continue;
            for (i = 0; i < hotkey_count; i++) {
                if (hotkeys[i].keycode == (int)event.xkey.keycode
                    && hotkeys[i].state == (event.xkey.state & (ShiftMask | ControlMask | Mod1Mask)))
                    post_hotkey(dpy, hotkeys[i].hwnd, hotkeys[i].id);
            }
        }
        done();
    }
    return NULL;
}

int RegisterHotKey(long hWnd, int id, unsigned int modifiers, unsigned int vk)
{
    Display *d = display();
    KeySym keysym = keysym_of(vk);
    int keycode = keysym == NoSymbol ? 0 : XKeysymToKeycode(d, keysym);
    unsigned int state = (modifiers & MOD_ALT ? Mod1Mask : 0) | (modifiers & MOD_CONTROL ? ControlMask : 0)
                         | (modifiers & MOD_SHIFT ? ShiftMask : 0);
    if (keycode == 0 || hotkey_count == MAX_HOTKEYS) {
        done();
        return 0;
    }
    XGrabKey(d, keycode, state, DefaultRootWindow(d), False, GrabModeAsync, GrabModeAsync);
    hotkeys[hotkey_count].hwnd = hWnd;
    hotkeys[hotkey_count].id = id;
    hotkeys[hotkey_count].keycode = keycode;
    hotkeys[hotkey_count].state = state;
    if (hotkey_count++ == 0 && hotkey_thread == 0)
        pthread_create(&hotkey_thread, NULL, read_hotkeys, NULL);
    done();
    return 1;
}

int UnregisterHotKey(long hWnd, int id)
{
    Display *d = display();
    int i, result = 0;
    for (i = 0; i < hotkey_count; i++) {
        if (hotkeys[i].hwnd == hWnd && hotkeys[i].id == id) {
            XUngrabKey(d, hotkeys[i].keycode, hotkeys[i].state, DefaultRootWindow(d));
            hotkeys[i] = hotkeys[--hotkey_count];
            result = 1;
            break;
        }
    }
    done();
    return result;
}
