/*
 * Stand-in for Windows' Restart Manager (rstrtmgr.dll), built for Linux only.
 * It holds just the functions that Renlerio.Core.Utility.IO.FileUtil calls:
 * RmStartSession, RmRegisterResources, RmGetList and RmEndSession, with the
 * RM_UNIQUE_PROCESS and RM_PROCESS_INFO layouts that FileUtil marshals. A session
 * keeps the registered file names; RmGetList finds the processes that hold one of
 * them open through the /proc/<pid>/fd links.
 */
#include <ctype.h>
#include <dirent.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#include "win32.h"

#define ERROR_SUCCESS 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_OUTOFMEMORY 14
#define ERROR_MORE_DATA 234
#define ERROR_MAX_SESSIONS_REACHED 353
#define MAX_SESSIONS 64
#define CCH_RM_MAX_APP_NAME 255
#define CCH_RM_MAX_SVC_NAME 63

typedef struct
{
    int32_t dwProcessId;
    FILETIME ProcessStartTime;
} RM_UNIQUE_PROCESS;

typedef struct
{
    RM_UNIQUE_PROCESS Process;
    uint16_t strAppName[CCH_RM_MAX_APP_NAME + 1];
    uint16_t strServiceShortName[CCH_RM_MAX_SVC_NAME + 1];
    int32_t ApplicationType;
    uint32_t AppStatus;
    uint32_t TSSessionId;
    int32_t bRestartable;
} RM_PROCESS_INFO;

typedef struct
{
    int used;
    char **files;
    uint32_t fileCount;
} Session;

static Session _sessions[MAX_SESSIONS];
static pthread_mutex_t _lock = PTHREAD_MUTEX_INITIALIZER;

/* Session handles are the slot index + 1, so that 0 is never a handle. */
static Session *getSession(uint32_t handle)
{
    return handle >= 1 && handle <= MAX_SESSIONS && _sessions[handle - 1].used ? &_sessions[handle - 1] : NULL;
}

int32_t RmStartSession(uint32_t *pSessionHandle, int32_t dwSessionFlags, const char *strSessionKey)
{
    (void)dwSessionFlags;
    (void)strSessionKey;

    pthread_mutex_lock(&_lock);
    for (uint32_t i = 0; i < MAX_SESSIONS; i++)
    {
        if (!_sessions[i].used)
        {
            _sessions[i].used = 1;
            *pSessionHandle = i + 1;
            pthread_mutex_unlock(&_lock);
            return ERROR_SUCCESS;
        }
    }
    pthread_mutex_unlock(&_lock);
    return ERROR_MAX_SESSIONS_REACHED;
}

int32_t RmRegisterResources(uint32_t pSessionHandle, uint32_t nFiles, const uint16_t **rgsFilenames,
    uint32_t nApplications, const RM_UNIQUE_PROCESS *rgApplications, uint32_t nServices, const uint16_t **rgsServiceNames)
{
    (void)nApplications;
    (void)rgApplications;
    (void)nServices;
    (void)rgsServiceNames;

    pthread_mutex_lock(&_lock);
    Session *session = getSession(pSessionHandle);
    if (session == NULL)
    {
        pthread_mutex_unlock(&_lock);
        return ERROR_INVALID_HANDLE;
    }

    char **files = realloc(session->files, (session->fileCount + nFiles) * sizeof(char *));
    if (files == NULL && session->fileCount + nFiles > 0)
    {
        pthread_mutex_unlock(&_lock);
        return ERROR_OUTOFMEMORY;
    }
    session->files = files;

    for (uint32_t i = 0; i < nFiles; i++)
    {
        char *name = toUtf8(rgsFilenames[i]);
        char *resolved = realpath(name, NULL);
        if (resolved != NULL)
        {
            free(name);
            name = resolved;
        }
        session->files[session->fileCount++] = name;
    }
    pthread_mutex_unlock(&_lock);
    return ERROR_SUCCESS;
}

static int holdsOneOf(const char *pid, char **files, uint32_t fileCount)
{
    char path[PATH_MAX], target[PATH_MAX];
    snprintf(path, sizeof(path), "/proc/%s/fd", pid);

    DIR *fds = opendir(path);
    if (fds == NULL)
        return 0;

    int found = 0;
    struct dirent *fd;
    while (!found && (fd = readdir(fds)) != NULL)
    {
        snprintf(path, sizeof(path), "/proc/%s/fd/%s", pid, fd->d_name);
        ssize_t len = readlink(path, target, sizeof(target) - 1);
        if (len <= 0)
            continue;

        target[len] = 0;
        for (uint32_t i = 0; i < fileCount && !found; i++)
            found = strcmp(target, files[i]) == 0;
    }
    closedir(fds);
    return found;
}

int32_t RmGetList(uint32_t dwSessionHandle, uint32_t *pnProcInfoNeeded, uint32_t *pnProcInfo,
    RM_PROCESS_INFO *rgAffectedApps, uint32_t *lpdwRebootReasons)
{
    pthread_mutex_lock(&_lock);
    Session *session = getSession(dwSessionHandle);
    if (session == NULL)
    {
        pthread_mutex_unlock(&_lock);
        return ERROR_INVALID_HANDLE;
    }

    uint32_t needed = 0;
    DIR *proc = opendir("/proc");
    struct dirent *entry;
    while (proc != NULL && (entry = readdir(proc)) != NULL)
    {
        if (!isdigit((unsigned char)entry->d_name[0]) || !holdsOneOf(entry->d_name, session->files, session->fileCount))
            continue;

        if (rgAffectedApps != NULL && needed < *pnProcInfo)
        {
            memset(&rgAffectedApps[needed], 0, sizeof(RM_PROCESS_INFO));
            rgAffectedApps[needed].Process.dwProcessId = atoi(entry->d_name);
        }
        needed++;
    }
    if (proc != NULL)
        closedir(proc);
    pthread_mutex_unlock(&_lock);

    *pnProcInfoNeeded = needed;
    *lpdwRebootReasons = 0;
    if (needed > 0 && (rgAffectedApps == NULL || needed > *pnProcInfo))
        return ERROR_MORE_DATA;

    *pnProcInfo = needed;
    return ERROR_SUCCESS;
}

int32_t RmEndSession(uint32_t pSessionHandle)
{
    pthread_mutex_lock(&_lock);
    Session *session = getSession(pSessionHandle);
    if (session == NULL)
    {
        pthread_mutex_unlock(&_lock);
        return ERROR_INVALID_HANDLE;
    }

    for (uint32_t i = 0; i < session->fileCount; i++)
        free(session->files[i]);
    free(session->files);
    memset(session, 0, sizeof(*session));
    pthread_mutex_unlock(&_lock);
    return ERROR_SUCCESS;
}
