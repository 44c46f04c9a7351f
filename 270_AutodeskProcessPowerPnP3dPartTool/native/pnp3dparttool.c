/* The part tool module's exports (PnP3dPartTool.dll): each hands the call on to the static method of the same name of
   Autodesk.ProcessPower.PnP3dPartTool.PartTool (Autodesk.ProcessPower.PnP3dPartTool.dll beside this library), through
   the Mono runtime that loaded the caller. Strings come as UTF-16; results go back as one-byte booleans. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <string.h>

typedef struct _MonoDomain MonoDomain;
extern MonoDomain *mono_domain_get(void);
extern void *mono_domain_assembly_open(MonoDomain *domain, const char *name);
extern void *mono_assembly_get_image(void *assembly);
extern void *mono_class_from_name(void *image, const char *name_space, const char *name);
extern void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
extern void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);
extern void *mono_string_from_utf16(uint16_t *data);
extern void *mono_object_unbox(void *obj);

static void *s_class;

static char call(const char *name, int count, void **args)
{
    if (!s_class)
    {
        Dl_info info;
        char path[4096];
        char *slash;
        void *assembly;
        if (!dladdr((void *)call, &info))
            return 0;
        strncpy(path, info.dli_fname, sizeof path - 64);
        path[sizeof path - 64] = 0;
        slash = strrchr(path, '/');
        strcpy(slash ? slash + 1 : path, "Autodesk.ProcessPower.PnP3dPartTool.dll");
        assembly = mono_domain_assembly_open(mono_domain_get(), path);
        if (!assembly)
            return 0;
        s_class = mono_class_from_name(mono_assembly_get_image(assembly), "Autodesk.ProcessPower.PnP3dPartTool", "PartTool");
        if (!s_class)
            return 0;
    }
    void *method = mono_class_get_method_from_name(s_class, name, count);
    void *exc = 0;
    void *result = method ? mono_runtime_invoke(method, 0, args, &exc) : 0;
    return exc == 0 && result != 0 && *(char *)mono_object_unbox(result);
}

char CreatePaletteFromSpec(uint16_t *spec)
{
    void *args[1] = { mono_string_from_utf16(spec) };
    return call("CreatePaletteFromSpec", 1, args);
}

char CreateDynamicPaletteFromSpec(uint16_t *spec)
{
    void *args[1] = { mono_string_from_utf16(spec) };
    return call("CreateDynamicPaletteFromSpec", 1, args);
}

char AddSpecPartByGuidToToolPalette(uint16_t *spec, uint16_t *guid)
{
    void *args[2] = { mono_string_from_utf16(spec), mono_string_from_utf16(guid) };
    return call("AddSpecPartByGuidToToolPalette", 2, args);
}

char AddSpecPartByPartIdToToolPalette(uint16_t *spec, int64_t partId)
{
    void *args[2] = { mono_string_from_utf16(spec), &partId };
    return call("AddSpecPartByPartIdToToolPalette", 2, args);
}

char CreateDynamicPipeSupportsPalette(void) { return call("CreateDynamicPipeSupportsPalette", 0, 0); }
char CreateDynamicInstrumentsPalette(void) { return call("CreateDynamicInstrumentsPalette", 0, 0); }
char RemoveDynamicPalette(void) { return call("RemoveDynamicPalette", 0, 0); }
char RemoveDynamicPipeSupportsPalette(void) { return call("RemoveDynamicPipeSupportsPalette", 0, 0); }
char RemoveDynamicInstrumentsPalette(void) { return call("RemoveDynamicInstrumentsPalette", 0, 0); }
