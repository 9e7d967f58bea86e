/*
 * Stand-in for Windows' Setupapi.dll under Mono (built as libSetupapi.so, the name Mono looks up
 * for "Setupapi.dll"). The driver-store folder that the SETUPAPI_DRIVER_STORE environment variable
 * names holds the published driver packages, one .inf each (e.g. oem3.inf) whose first line is the
 * file name of the .inf it was published from (e.g. BrisaVo_cdc.inf).
 * SetupCopyOEMInf only looks up, as with SP_COPY_REPLACEONLY: it gives the path of the published
 * .inf of the given .inf (matched by the given path's last element) and copies nothing.
 * SetupUninstallOEMInf takes a published name without a path, removes that .inf from the store and
 * returns whether it removed one.
 */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdint.h>

static const char *LastElement(const char *path)
{
    const char *name = path;
    for (const char *c = path; *c; c++)
        if (*c == '\\' || *c == '/')
            name = c + 1;
    return name;
}

int32_t SetupCopyOEMInf(const char *sourceInfFileName, const char *oemSourceMediaLocation, uint32_t oemSourceMediaType,
    uint32_t copyStyle, char *destinationInfFileName, uint32_t destinationInfFileNameSize, uint32_t *requiredSize,
    char **destinationInfFileNameComponent)
{
    const char *store = getenv("SETUPAPI_DRIVER_STORE");
    int32_t found = 0;
    char path[4096], line[4096];
    DIR *dir;
    struct dirent *entry;
    (void)oemSourceMediaLocation;
    (void)oemSourceMediaType;
    (void)copyStyle;
    if (store == NULL || sourceInfFileName == NULL || (dir = opendir(store)) == NULL)
        return 0;
    while (!found && (entry = readdir(dir)) != NULL)
    {
        FILE *inf;
        if (snprintf(path, sizeof path, "%s/%s", store, entry->d_name) >= (int)sizeof path || (inf = fopen(path, "r")) == NULL)
            continue;
        if (fgets(line, sizeof line, inf) != NULL)
        {
            line[strcspn(line, "\r\n")] = '\0';
            found = strcasecmp(line, LastElement(sourceInfFileName)) == 0;
        }
        fclose(inf);
    }
    closedir(dir);
    if (!found)
        return 0;
    if (requiredSize != NULL)
        *requiredSize = (uint32_t)strlen(path) + 1;
    if (destinationInfFileName == NULL || strlen(path) + 1 > destinationInfFileNameSize)
        return 0;
    strcpy(destinationInfFileName, path);
    if (destinationInfFileNameComponent != NULL)
        *destinationInfFileNameComponent = (char *)LastElement(destinationInfFileName);
    return 1;
}

int32_t SetupUninstallOEMInf(const char *infFileName, uint32_t flags, void *reserved)
{
    const char *store = getenv("SETUPAPI_DRIVER_STORE");
    char path[4096];
    (void)flags;
    (void)reserved;
    if (store == NULL || infFileName == NULL || *infFileName == '\0' || LastElement(infFileName) != infFileName)
        return 0;
    if (snprintf(path, sizeof path, "%s/%s", store, infFileName) >= (int)sizeof path)
        return 0;
    return remove(path) == 0;
}

int32_t SetupUninstallOEMInfA(const char *infFileName, uint32_t flags, void *reserved)
{
    return SetupUninstallOEMInf(infFileName, flags, reserved);
}
