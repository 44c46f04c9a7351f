/* The interop module's native export (PnP3dInterop.dll): the validation manager 034 hands in (a GCHandle pointer) goes
   on to Module1.RegisterValidationRules of PnP3dInterop.dll beside this library, through the Mono runtime that loaded
   the caller. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <string.h>
#include <mono/jit/jit.h>
#include <mono/metadata/assembly.h>

void PnP3dInteropValidationManagerRegisterCallback(void *manager)
{
    Dl_info info;
    char path[4096];
    char *slash;
    MonoAssembly *assembly;
    MonoClass *klass = 0;
    MonoMethod *method = 0;
    MonoObject *exc = 0;
    void *args[1] = { manager };   /* a pointer argument goes as its value */
    if (!dladdr((void *)PnP3dInteropValidationManagerRegisterCallback, &info))
        return;
    strncpy(path, info.dli_fname, sizeof path - 32);
    path[sizeof path - 32] = 0;
    slash = strrchr(path, '/');
    strcpy(slash ? slash + 1 : path, "PnP3dInterop.dll");
    assembly = mono_domain_assembly_open(mono_domain_get(), path);
    if (assembly)
        klass = mono_class_from_name(mono_assembly_get_image(assembly), "", "Module1");
    if (klass)
        method = mono_class_get_method_from_name(klass, "RegisterValidationRules", 1);
    if (method)
        mono_runtime_invoke(method, 0, args, &exc);
}
