/*
 * Stand-in for the Windows system library kernel32.dll, as far as SeltaTo.Capi uses it:
 * LoadLibrary, GetProcAddress and FreeLibrary, over dlopen/dlsym/dlclose.
 * Built as libkernel32.dll.so, a name .NET probes on Linux for [DllImport("kernel32.dll")].
 * Test/stand-in code only; not part of the product.
 */
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

/* Windows searches "<name>.dll"; here a bare name is also tried as lib<name>.so and <name>.so. */
void *LoadLibrary(const char *name)
{
    char buf[4096];
    void *h;
    if (name == NULL)
        return NULL;
    h = dlopen(name, RTLD_NOW | RTLD_LOCAL);
    if (h != NULL || strchr(name, '/') != NULL)
        return h;
    snprintf(buf, sizeof buf, "lib%s.so", name);
    h = dlopen(buf, RTLD_NOW | RTLD_LOCAL);
    if (h != NULL)
        return h;
    snprintf(buf, sizeof buf, "%s.so", name);
    return dlopen(buf, RTLD_NOW | RTLD_LOCAL);
}

void *GetProcAddress(void *module, const char *procName)
{
    if (module == NULL || procName == NULL)
        return NULL;
    return dlsym(module, procName);
}

/* BOOL: non-zero on success. */
int FreeLibrary(void *module)
{
    if (module == NULL)
        return 0;
    return dlclose(module) == 0;
}
