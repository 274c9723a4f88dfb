/*
 * Stand-in for user32.dll, the Windows window-manager library, which Mono on Linux doesn't have.
 * Built by native.targets into libuser32.so. It exports the calls the C# makes (LibForm):
 * IsWindow and SendMessage, for window handles only the native engine's own windows would
 * have. There are no such windows here: no handle is a window, and a message goes nowhere.
 */
int IsWindow(void *hWnd)
{
    (void)hWnd;
    return 0;
}

void *SendMessage(void *hWnd, int msg, int wParam, int lParam)
{
    (void)hWnd; (void)msg; (void)wParam; (void)lParam;
    return 0;
}
