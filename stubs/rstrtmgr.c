/*
 * 代役: Windows の rstrtmgr.dll（Restart Manager）のうち RestartManager.cs が呼ぶ 4 関数。
 * RmGetList は、登録されたファイルを開いている、またはメモリに割り当てているプロセスを
 * /proc から探して RM_PROCESS_INFO の配列で返す。相対パスは呼び出し元の作業フォルダから解決する。
 * LD_LIBRARY_PATH で librstrtmgr.so として読まれる。
 */
#include <dirent.h>
#include <iconv.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_SUCCESS 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_MORE_DATA 234
#define ERROR_MAX_SESSIONS_REACHED 353
#define MAX_SESSIONS 64

typedef struct {
    uint32_t dwProcessId;
    uint32_t ProcessStartTime[2];
} RM_UNIQUE_PROCESS;

typedef struct {
    RM_UNIQUE_PROCESS Process;
    uint16_t strAppName[256];
    uint16_t strServiceShortName[64];
    int32_t ApplicationType;
    uint32_t AppStatus;
    uint32_t TSSessionId;
    int32_t bRestartable;
} RM_PROCESS_INFO;

typedef struct {
    int used;
    unsigned count;
    char **files;
} SESSION;

static SESSION sessions[MAX_SESSIONS];

static SESSION *get_session(uint32_t handle)
{
    if (handle >= MAX_SESSIONS || !sessions[handle].used)
        return NULL;
    return &sessions[handle];
}

/* UTF-16 の文字列を UTF-8 の絶対パスにする */
static char *to_path(const uint16_t *w)
{
    char utf8[PATH_MAX], full[PATH_MAX];
    size_t len = 0;
    while (w[len])
        len++;
    char *in = (char *)w, *out = utf8;
    size_t inleft = len * 2, outleft = sizeof(utf8) - 1;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
    iconv(cd, &in, &inleft, &out, &outleft);
    iconv_close(cd);
    *out = '\0';
    return strdup(realpath(utf8, full) ? full : utf8);
}

static int is_registered(SESSION *s, const char *path)
{
    for (unsigned i = 0; i < s->count; i++)
        if (strcmp(s->files[i], path) == 0)
            return 1;
    return 0;
}

/* プロセスが登録ファイルを開いている、または割り当てているか */
static int uses_file(SESSION *s, const char *pid)
{
    char dir[64], link[PATH_MAX], target[PATH_MAX], line[PATH_MAX + 128];
    int found = 0;

    snprintf(dir, sizeof(dir), "/proc/%s/fd", pid);
    DIR *fds = opendir(dir);
    if (fds) {
        struct dirent *e;
        while (!found && (e = readdir(fds))) {
            snprintf(link, sizeof(link), "%s/%s", dir, e->d_name);
            ssize_t len = readlink(link, target, sizeof(target) - 1);
            if (len > 0) {
                target[len] = '\0';
                found = is_registered(s, target);
            }
        }
        closedir(fds);
    }

    snprintf(dir, sizeof(dir), "/proc/%s/maps", pid);
    FILE *maps = found ? NULL : fopen(dir, "r");
    if (maps) {
        while (!found && fgets(line, sizeof(line), maps)) {
            char *path = strchr(line, '/');
            if (path) {
                path[strcspn(path, "\n")] = '\0';
                found = is_registered(s, path);
            }
        }
        fclose(maps);
    }
    return found;
}

int RmStartSession(uint32_t *pSessionHandle, int dwSessionFlags, const uint16_t *strSessionKey)
{
    for (uint32_t i = 0; i < MAX_SESSIONS; i++) {
        if (!sessions[i].used) {
            sessions[i].used = 1;
            *pSessionHandle = i;
            return ERROR_SUCCESS;
        }
    }
    return ERROR_MAX_SESSIONS_REACHED;
}

int RmEndSession(uint32_t dwSessionHandle)
{
    SESSION *s = get_session(dwSessionHandle);
    if (!s)
        return ERROR_INVALID_HANDLE;
    for (unsigned i = 0; i < s->count; i++)
        free(s->files[i]);
    free(s->files);
    memset(s, 0, sizeof(*s));
    return ERROR_SUCCESS;
}

int RmRegisterResources(uint32_t dwSessionHandle, uint32_t nFiles, const uint16_t **rgsFilenames,
                        uint32_t nApplications, const RM_UNIQUE_PROCESS *rgApplications,
                        uint32_t nServices, const uint16_t **rgsServiceNames)
{
    SESSION *s = get_session(dwSessionHandle);
    if (!s)
        return ERROR_INVALID_HANDLE;
    s->files = realloc(s->files, (s->count + nFiles) * sizeof(char *));
    for (uint32_t i = 0; i < nFiles; i++)
        s->files[s->count++] = to_path(rgsFilenames[i]);
    return ERROR_SUCCESS;
}

int RmGetList(uint32_t dwSessionHandle, uint32_t *pnProcInfoNeeded, uint32_t *pnProcInfo,
              RM_PROCESS_INFO *rgAffectedApps, uint32_t *lpdwRebootReasons)
{
    SESSION *s = get_session(dwSessionHandle);
    if (!s)
        return ERROR_INVALID_HANDLE;

    uint32_t pids[4096], n = 0;
    DIR *proc = opendir("/proc");
    struct dirent *e;
    while (proc && n < 4096 && (e = readdir(proc))) {
        if (e->d_name[0] >= '1' && e->d_name[0] <= '9' && uses_file(s, e->d_name))
            pids[n++] = (uint32_t)atoi(e->d_name);
    }
    if (proc)
        closedir(proc);

    *pnProcInfoNeeded = n;
    *lpdwRebootReasons = 0;
    // 1 回目（配列なし）は必要数だけを返す
    if (n > *pnProcInfo || (n > 0 && !rgAffectedApps)) {
        *pnProcInfo = 0;
        return ERROR_MORE_DATA;
    }
    for (uint32_t i = 0; i < n; i++) {
        memset(&rgAffectedApps[i], 0, sizeof(RM_PROCESS_INFO));
        rgAffectedApps[i].Process.dwProcessId = pids[i];
    }
    *pnProcInfo = n;
    return ERROR_SUCCESS;
}
