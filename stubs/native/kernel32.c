/*
 * Stand-in for kernel32.dll, the Windows system library, which Mono on Linux doesn't have.
 * Built by native.targets into libkernel32.so. It exports the one call the C# makes:
 * SetDllDirectory (CMRLibPath.SetDllPath). Mono looks for the native libraries beside the
 * program anyway, so the folder is not needed: the call does nothing and reports success.
 */
int SetDllDirectory(char *lpPathName)
{
    (void)lpPathName;
    return 1;
}
