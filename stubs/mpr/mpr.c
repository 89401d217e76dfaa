/* Stands in for Windows' mpr.dll (network provider): every connection and cancellation succeeds. */
int WNetAddConnection2(void *netResource, const char *password, const char *userName, int flags)
{
    return 0;
}

int WNetCancelConnection2(const char *name, int flags, int force)
{
    return 0;
}
