/* Stand-in for the Windows shell path library (shlwapi.dll) that plug-ins call through P/Invoke; Mono finds it as
   libshlwapi.so beside the calling assembly. Strings come as UTF-8. */

/* PathIsRelative: true unless the path starts at a root (/ or \) or with a drive letter (C:). */
int PathIsRelative(const char *path)
{
    return !(path != 0 && (path[0] == '/' || path[0] == '\\' || (path[0] != 0 && path[1] == ':')));
}
