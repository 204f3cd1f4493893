/*
 * Stand-in for Windows' user32.dll, which Linux lacks: only the call the managed code makes
 * (CYREDEX.WaitWindow's HideCaret). Built as libuser32.so next to CYREDEX.dll, where Mono's
 * library search finds it for [DllImport("user32.dll")].
 * X11 text boxes under Mono draw their own caret, so there is nothing to hide: report success.
 */
int HideCaret(void *hWnd)
{
    (void)hWnd;
    return 1;
}
