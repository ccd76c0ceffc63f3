/*
 * Shared by the Linux stand-ins for Windows DLLs (kernel32.c, rstrtmgr.c): the
 * FILETIME struct, and the turn of the UTF-16 strings that .NET marshals for
 * CharSet.Unicode into UTF-8 paths.
 */
#ifndef STUBS_WIN32_H
#define STUBS_WIN32_H

#include <stdint.h>
#include <stdlib.h>

typedef struct
{
    uint32_t dwLowDateTime;
    uint32_t dwHighDateTime;
} FILETIME;

/* UTF-16 to UTF-8; the result is malloc'ed. */
static char *toUtf8(const uint16_t *src)
{
    size_t len = 0;
    while (src[len]) len++;
    char *out = malloc(len * 3 + 1), *p = out;
    for (size_t i = 0; i < len; i++)
    {
        uint32_t c = src[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < len && src[i + 1] >= 0xDC00 && src[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (src[++i] - 0xDC00);
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
        else { *p++ = (char)(0xF0 | c >> 18); *p++ = (char)(0x80 | (c >> 12 & 0x3F)); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
    }
    *p = 0;
    return out;
}

#endif
