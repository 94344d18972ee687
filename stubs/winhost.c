/*
 * Stand-in for the Windows host (kernel32, user32, wtsapi32, ole32) so that the programs run
 * under Mono on Linux. Only the functions the programs import are here. The session can't be
 * locked, ended or disconnected on this machine: those calls print one line to standard error
 * naming the call and its arguments and report success. Built and loaded by stubs/run.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define RESULT_SIZE 32768

/* kernel32 */

static void append(char *result, size_t *length, const char *text, size_t count)
{
    if (*length + count < RESULT_SIZE) {
        memcpy(result + *length, text, count);
        *length += count;
    }
}

/* Expands %NAME% from the environment; an unknown name stays as written. Returns the length of
   the result with its terminating NUL, and writes it only when that fits into size. */
int ExpandEnvironmentStrings(const char *source, char *destination, int size)
{
    char result[RESULT_SIZE], name[RESULT_SIZE];
    size_t length = 0;
    const char *p = source;

    while (*p) {
        const char *end = *p == '%' ? strchr(p + 1, '%') : NULL;
        const char *value = NULL;
        if (end != NULL && end - p - 1 < RESULT_SIZE) {
            memcpy(name, p + 1, end - p - 1);
            name[end - p - 1] = '\0';
            value = getenv(name);
        }
        if (value != NULL) {
            append(result, &length, value, strlen(value));
            p = end + 1;
        } else {
            size_t count = end != NULL ? (size_t)(end - p) + 1 : 1;
            append(result, &length, p, count);
            p += count;
        }
    }
    result[length] = '\0';
    if ((int)length < size)
        memcpy(destination, result, length + 1);
    return (int)length + 1;
}

/* Mono refuses a plain file descriptor, so the handle is Mono's own, from System.IO.MonoIO. */
void *GetStdHandle(int nStdHandle)
{
    void *(*get_corlib)(void) = dlsym(RTLD_DEFAULT, "mono_get_corlib");
    void *(*class_from_name)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
    void *(*get_method)(void *, const char *, int) = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    void *(*invoke)(void *, void *, void **, void **) = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    void *(*unbox)(void *) = dlsym(RTLD_DEFAULT, "mono_object_unbox");
    const char *property = nStdHandle == -10 ? "get_ConsoleInput"
                         : nStdHandle == -12 ? "get_ConsoleError" : "get_ConsoleOutput";

    if (!get_corlib || !class_from_name || !get_method || !invoke || !unbox)
        return (void *)(intptr_t)-1;
    void *monoIO = class_from_name(get_corlib(), "System.IO", "MonoIO");
    return *(void **)unbox(invoke(get_method(monoIO, property, 0), NULL, NULL, NULL));
}

/* The parent's console is this process's terminal, when standard output is one. */
int AttachConsole(int processId)
{
    return isatty(STDOUT_FILENO);
}

int AllocConsole(void)
{
    return 1;
}

/* user32 */

int LockWorkStation(void)
{
    fprintf(stderr, "LockWorkStation()\n");
    return 1;
}

int ExitWindowsEx(int flags, int reason)
{
    fprintf(stderr, "ExitWindowsEx(%d, %d)\n", flags, reason);
    return 1;
}

intptr_t SendMessage(void *window, unsigned int message, uintptr_t wParam, intptr_t lParam)
{
    fprintf(stderr, "SendMessage(%p, 0x%x, 0x%x, 0x%x)\n", window, message, (unsigned int)wParam, (unsigned int)lParam);
    return 0;
}

/* wtsapi32 */

int WTSDisconnectSession(void *server, int sessionId, int wait)
{
    fprintf(stderr, "WTSDisconnectSession(%p, %d, %d)\n", server, sessionId, wait);
    return 1;
}

/* ole32 */

int CoInitializeSecurity(void *securityDescriptor, int authServices, void *authServiceList, void *reserved1,
                         int authnLevel, int impLevel, void *authList, int capabilities, void *reserved3)
{
    return 0;
}
