/* Stand-in for the few kernel32.dll calls that 004_EvbeTix makes and Mono on Linux lacks:
 * LoadLibrary and GetProcAddress (DaqDevInfoApi loads the device-info library by file name),
 * FreeLibrary, and QueryPerformanceCounter/QueryPerformanceFrequency (NativeMethods, used by
 * Utility's timing in every controller's Start). EvbeTix.dll.config maps "kernel32" to the
 * library this file is built into, which also holds the device-info library, so the names
 * daqdevinfo64.dll and daqdevinfo.dll load that library itself; other names go to dlopen. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define API __attribute__((visibility("default")))

API void *LoadLibrary(const char *name)
{
    Dl_info info;
    if (!name) return NULL;
    if (!strcasecmp(name, "daqdevinfo64.dll") || !strcasecmp(name, "daqdevinfo.dll"))
        return dladdr((void *)LoadLibrary, &info) ? dlopen(info.dli_fname, RTLD_NOW) : NULL;
    return dlopen(name, RTLD_NOW);
}

API void *GetProcAddress(void *module, const char *name)
{
    return module && name ? dlsym(module, name) : NULL;
}

API int FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}

API unsigned char QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}

API unsigned char QueryPerformanceCounter(int64_t *counter)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    *counter = (int64_t)ts.tv_sec * 1000000000 + ts.tv_nsec;
    return 1;
}
