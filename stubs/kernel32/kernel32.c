/* Stand-in for Windows' kernel32 LoadLibrary/FreeLibrary, the two calls ConsistencyChecker makes:
   loads a library with dlopen and frees it with dlclose. On failure the error code goes to errno,
   which Mono hands on as Marshal.GetLastWin32Error(): 126 (ERROR_MOD_NOT_FOUND) when the file or a
   library it needs is missing, 193 (ERROR_BAD_EXE_FORMAT) when the file is not a loadable library.
   Mapped for Mono in ConsistencyChecker/App.config; built to libkernel32.so by build.sh. */
#include <dlfcn.h>
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_MOD_NOT_FOUND 126
#define ERROR_BAD_EXE_FORMAT 193

void *LoadLibrary(const char *dllToLoad)
{
    char *path = strdup(dllToLoad);
    for (char *p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    void *handle = dlopen(path, RTLD_NOW | RTLD_LOCAL);
    if (handle == NULL)
    {
        /* dlerror names the object that failed: this file itself when it is not a loadable
           library, a library it needs when that one is missing. */
        const char *err = dlerror();
        size_t len = strlen(path);
        int code = ERROR_MOD_NOT_FOUND;
        if (access(path, F_OK) == 0 && err != NULL && strncmp(err, path, len) == 0 && err[len] == ':')
            code = ERROR_BAD_EXE_FORMAT;
        free(path);
        errno = code;
        return NULL;
    }
    free(path);
    return handle;
}

int FreeLibrary(void *hModule)
{
    if (hModule == NULL)
        return 0;
    return dlclose(hModule) == 0;
}
