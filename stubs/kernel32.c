/*
 * Stand-in for Windows' kernel32.dll, built for Linux only (as libkernel32.so).
 * It holds just the functions that Renlerio.Core.Utility.IO.DirectoryExt.IsEmpty
 * calls: FindFirstFile, FindNextFile and FindClose, with the WIN32_FIND_DATA
 * layout that its declaration marshals (CharSet.Unicode strings). A directory is
 * listed with opendir/readdir.
 */
#include <dirent.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#include "win32.h"

#define MAX_PATH 260
#define MAX_ALTERNATE 14
#define INVALID_HANDLE_VALUE ((intptr_t)-1)

typedef struct
{
    int32_t dwFileAttributes;
    FILETIME ftCreationTime;
    FILETIME ftLastAccessTime;
    FILETIME ftLastWriteTime;
    int32_t nFileSizeHigh;
    int32_t nFileSizeLow;
    int32_t dwReserved0;
    int32_t dwReserved1;
    uint16_t cFileName[MAX_PATH];
    uint16_t cAlternate[MAX_ALTERNATE];
} WIN32_FIND_DATA;

/* UTF-8 to UTF-16, at most max - 1 units and a terminating zero. */
static void toUtf16(const char *src, uint16_t *out, size_t max)
{
    const unsigned char *s = (const unsigned char *)src;
    size_t n = 0;
    while (*s && n + 2 < max)
    {
        uint32_t c = *s++;
        if (c >= 0xF0) { c = (c & 0x07) << 18; c |= (*s++ & 0x3F) << 12; c |= (*s++ & 0x3F) << 6; c |= *s++ & 0x3F; }
        else if (c >= 0xE0) { c = (c & 0x0F) << 12; c |= (*s++ & 0x3F) << 6; c |= *s++ & 0x3F; }
        else if (c >= 0xC0) { c = (c & 0x1F) << 6; c |= *s++ & 0x3F; }
        if (c >= 0x10000)
        {
            c -= 0x10000;
            out[n++] = (uint16_t)(0xD800 + (c >> 10));
            out[n++] = (uint16_t)(0xDC00 + (c & 0x3FF));
        }
        else
            out[n++] = (uint16_t)c;
    }
    out[n] = 0;
}

static int nextEntry(DIR *dir, WIN32_FIND_DATA *findData)
{
    struct dirent *entry = readdir(dir);
    if (entry == NULL)
        return 0;

    memset(findData, 0, sizeof(*findData));
    toUtf16(entry->d_name, findData->cFileName, MAX_PATH);
    return 1;
}

/* lpFileName is "\\?\" + folder + "*": the folder is listed. */
intptr_t FindFirstFile(const uint16_t *lpFileName, WIN32_FIND_DATA *lpFindFileData)
{
    char *path = toUtf8(lpFileName), *folder = path;
    if (strncmp(folder, "\\\\?\\", 4) == 0)
    {
        folder += 4;
        /* After "\\?\" Windows takes the path as it stands: a relative one names no folder. */
        if (folder[0] != '/')
        {
            free(path);
            return INVALID_HANDLE_VALUE;
        }
    }

    size_t len = strlen(folder);
    if (len > 0 && folder[len - 1] == '*')
        folder[--len] = 0;

    DIR *dir = opendir(len > 0 ? folder : ".");
    free(path);
    if (dir == NULL)
        return INVALID_HANDLE_VALUE;

    if (!nextEntry(dir, lpFindFileData))
    {
        closedir(dir);
        return INVALID_HANDLE_VALUE;
    }
    return (intptr_t)dir;
}

int32_t FindNextFile(intptr_t hFindFile, WIN32_FIND_DATA *lpFindFileData)
{
    if (hFindFile == INVALID_HANDLE_VALUE || hFindFile == 0)
        return 0;

    return nextEntry((DIR *)hFindFile, lpFindFileData);
}

int32_t FindClose(intptr_t hFindFile)
{
    if (hFindFile == INVALID_HANDLE_VALUE || hFindFile == 0)
        return 0;

    return closedir((DIR *)hFindFile) == 0;
}
