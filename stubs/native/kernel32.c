/* Stand-in for Windows' kernel32.dll (LoadLibrary, GetProcAddress, FreeLibrary of Sollarex's NativeMethods) over dlopen.
   A bare file name is looked up in the current folder first, as Windows does; "" is refused; each handle keeps a
   count of its loads, so that `while (FreeLibrary(h));` ends once the library is freed. */
#include <dlfcn.h>
#include <errno.h>
#include <string.h>
#include <unistd.h>

#define MAXLIBS 256

static struct { void *h; int loads; } libs[MAXLIBS];

static int find(void *h)
{
    int i;
    for (i = 0; h && i < MAXLIBS; i++)
        if (libs[i].h == h)
            return i;
    return -1;
}

void *LoadLibrary(const char *name)
{
    char path[4096];
    char *c;
    void *h;
    int i;

    if (!name || !*name || strlen(name) + 3 > sizeof path)
    {
        errno = 2; /* ERROR_FILE_NOT_FOUND */
        return 0;
    }
    strcpy(path, "./");
    strcat(path, name);
    for (c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    if (strchr(path + 2, '/') || access(path, F_OK) != 0)
        memmove(path, path + 2, strlen(path + 2) + 1);

    h = dlopen(path, RTLD_NOW | RTLD_LOCAL);
    if (!h)
    {
        errno = access(path, F_OK) == 0 ? 193 : 2; /* ERROR_BAD_EXE_FORMAT : ERROR_FILE_NOT_FOUND */
        return 0;
    }
    i = find(h);
    if (i < 0)
        for (i = 0; i < MAXLIBS && libs[i].h; i++)
            ;
    if (i < MAXLIBS)
    {
        libs[i].h = h;
        libs[i].loads++;
    }
    return h;
}

void *GetProcAddress(void *h, const char *name)
{
    return find(h) < 0 ? 0 : dlsym(h, name);
}

int FreeLibrary(void *h)
{
    int i = find(h);
    if (i < 0)
        return 0;
    dlclose(h);
    if (--libs[i].loads == 0)
        libs[i].h = 0;
    return 1;
}
