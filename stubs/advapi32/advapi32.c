/*
 * Stand-in for the Windows service control manager's SetServiceStatus (advapi32.dll), which
 * does not exist under Mono. Not the real function: it prints the state the service reports and
 * returns success. Built as libadvapi32.so into the service's output folder, where Mono finds it
 * for "advapi32.dll".
 */
#include <stdio.h>

typedef struct {
    int dwServiceType;
    int dwCurrentState;
    int dwControlsAccepted;
    int dwWin32ExitCode;
    int dwServiceSpecificExitCode;
    int dwCheckPoint;
    int dwWaitHint;
} SERVICE_STATUS;

static const char *state_name(int state)
{
    switch (state) {
    case 1: return "stopped";
    case 2: return "start pending";
    case 3: return "stop pending";
    case 4: return "running";
    case 5: return "continue pending";
    case 6: return "pause pending";
    case 7: return "paused";
    default: return "unknown";
    }
}

int SetServiceStatus(void *handle, SERVICE_STATUS *status)
{
    printf("SetServiceStatus: %s\n", state_name(status->dwCurrentState));
    fflush(stdout);
    return 1;
}
