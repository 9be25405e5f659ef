/* Stands in for Windows' ole32.dll: the COM task allocator, with which the shell32 stand-in
   allocates ID lists and strings and WinShell frees them. */
#include <stdlib.h>

void *CoTaskMemAlloc(size_t cb)
{
    return malloc(cb);
}

void CoTaskMemFree(void *pv)
{
    free(pv);
}
