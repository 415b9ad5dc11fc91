/* Stand-in for Windows' wininet.dll on Linux (tests only): InternetGetConnectedState
   answers "online" with no connection flags. Built by the test project as wininet.dll.so. */
int InternetGetConnectedState(int* flags, int reserved)
{
    (void)reserved;
    *flags = 0;
    return 1;
}
