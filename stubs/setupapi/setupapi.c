/*
 * Stand-in for Windows' Setupapi.dll under Mono (built as libSetupapi.so, the name Mono looks up
 * for "Setupapi.dll"). SetupUninstallOEMInf removes the .inf named by the last element of the
 * given path from the driver-store folder that the SETUPAPI_DRIVER_STORE environment variable
 * names, and returns whether it removed one.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

int32_t SetupUninstallOEMInf(const char *infFileName, uint32_t flags, void *reserved)
{
    const char *store = getenv("SETUPAPI_DRIVER_STORE");
    const char *name = infFileName;
    char path[4096];
    (void)flags;
    (void)reserved;
    if (store == NULL || infFileName == NULL)
        return 0;
    for (const char *c = infFileName; *c; c++)
        if (*c == '\\' || *c == '/')
            name = c + 1;
    if (*name == '\0' || snprintf(path, sizeof path, "%s/%s", store, name) >= (int)sizeof path)
        return 0;
    return remove(path) == 0;
}

int32_t SetupUninstallOEMInfA(const char *infFileName, uint32_t flags, void *reserved)
{
    return SetupUninstallOEMInf(infFileName, flags, reserved);
}
