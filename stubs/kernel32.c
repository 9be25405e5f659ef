/* Stands in for Windows' kernel32.dll: GetCurrentProcess, TerminateProcess and
   SetThreadExecutionState, the entries that WinShell calls. */
#include <unistd.h>

#define ES_CONTINUOUS 0x80000000u

void *GetCurrentProcess(void)
{
    return (void *)-1;
}

int TerminateProcess(void *hProcess, unsigned uExitCode)
{
    /* Only this process' pseudo-handle is known here */
    if (hProcess != (void *)-1)
        return 0;
    /* Ends at once: no exit handlers, no managed cleanup */
    _exit(uExitCode);
}

static __thread unsigned state = ES_CONTINUOUS;

unsigned SetThreadExecutionState(unsigned esFlags)
{
    unsigned previous = state;
    /* Without ES_CONTINUOUS the call only resets the idle timers and keeps the state */
    if (esFlags & ES_CONTINUOUS)
        state = esFlags;
    return previous;
}
