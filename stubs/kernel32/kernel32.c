/* Stand-in for the two kernel32.dll functions the spellchecker calls, which Mono does not have:
 * SetDllDirectory (Morphology.getInstance) and GetCurrentThreadId (ActivationLog.FormatLine).
 * Built by the spellchecker's build as libkernel32.so and mapped in by its Mono dllmap config. */
#define _GNU_SOURCE
#include <string.h>
#include <unistd.h>
#include <sys/syscall.h>

static char dll_directory[4096];

/* Records the folder that native libraries are to be loaded from; returns nonzero on success. */
int SetDllDirectory(const char *path)
{
    if (path == NULL) {
        dll_directory[0] = '\0';
        return 1;
    }
    if (strlen(path) >= sizeof dll_directory)
        return 0;
    strcpy(dll_directory, path);
    return 1;
}

unsigned int GetCurrentThreadId(void)
{
    return (unsigned int)syscall(SYS_gettid);
}
