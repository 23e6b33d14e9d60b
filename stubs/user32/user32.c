/* Stand-in for the Windows user32 functions that WindowsFormComponent imports: one window, kept as
   its style bits, nothing on screen; each call prints a line. */
#include <stdint.h>
#include <stdio.h>

#define GWL_STYLE (-16)
#define WS_MINIMIZE 0x20000000
#define WS_VISIBLE 0x10000000
#define WS_OVERLAPPEDWINDOW 0x00CF0000

#define SW_SHOWMINIMIZED 2

/* The player window: a handle that is never 0, shown with a normal frame. */
static void *const window = (void *)(intptr_t)0x10010;
static int32_t style = WS_OVERLAPPEDWINDOW | WS_VISIBLE;

static void say(const char *line)
{
    fputs(line, stdout);
    fputc('\n', stdout);
    fflush(stdout);
}

void *GetActiveWindow(void)
{
    char line[128];
    snprintf(line, sizeof line, "user32: GetActiveWindow() -> %p", window);
    say(line);
    return window;
}

/* Only GWL_STYLE of the one window is known; anything else reads 0, as a failed call does. */
int32_t GetWindowLong(void *hWnd, int32_t nIndex)
{
    char line[128];
    int32_t value = (hWnd == window && nIndex == GWL_STYLE) ? style : 0;
    snprintf(line, sizeof line, "user32: GetWindowLong(%p, %d) -> 0x%08x", hWnd, (int)nIndex, (unsigned)value);
    say(line);
    return value;
}

/* Returns the previous value, or 0 when nothing was set. */
int32_t SetWindowLong(void *hWnd, int32_t nIndex, int32_t dwNewLong)
{
    char line[128];
    int32_t previous = 0;
    if (hWnd == window && nIndex == GWL_STYLE)
    {
        previous = style;
        style = dwNewLong;
    }
    snprintf(line, sizeof line, "user32: SetWindowLong(%p, %d, 0x%08x) -> 0x%08x", hWnd, (int)nIndex, (unsigned)dwNewLong, (unsigned)previous);
    say(line);
    return previous;
}

/* As Windows does, a minimize sets WS_MINIMIZE in the style. Returns whether the window was
   visible before. */
int32_t ShowWindow(void *hWnd, int32_t nCmdShow)
{
    char line[160];
    int32_t wasVisible = hWnd == window && (style & WS_VISIBLE) != 0;
    if (hWnd == window && nCmdShow == SW_SHOWMINIMIZED)
    {
        style |= WS_MINIMIZE;
    }
    snprintf(line, sizeof line, "user32: ShowWindow(%p, %d) -> %d, style 0x%08x%s", hWnd, (int)nCmdShow, (int)wasVisible, (unsigned)style, (style & WS_MINIMIZE) ? " minimized" : "");
    say(line);
    return wasVisible;
}

int32_t ReleaseCapture(void)
{
    say("user32: ReleaseCapture() -> 1");
    return 1;
}

/* WM_NCLBUTTONDOWN with HTCAPTION is where Windows would start moving the window. */
intptr_t SendMessage(void *hWnd, int32_t msg, intptr_t wParam, intptr_t lParam)
{
    char line[160];
    snprintf(line, sizeof line, "user32: SendMessage(%p, 0x%04x, %jd, %jd) -> 0%s", hWnd, (unsigned)msg, (intmax_t)wParam, (intmax_t)lParam,
             (msg == 0x00A1 && wParam == 2) ? ", window drag" : "");
    say(line);
    return 0;
}
