/* Stand-in for the Windows kernel32.dll, for running TestApp under Mono on Linux.
 * Only the entry points that the project declares, in their Windows form: UTF-16 strings,
 * Win32 BOOL results, paths with an optional leading \\?\ and \ as a separator.
 * Each does the real work on the Linux file system. */
#define _GNU_SOURCE
#include <dirent.h>
#include <fcntl.h>
#include <fnmatch.h>
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define FILE_ATTRIBUTE_DIRECTORY 0x10
#define FILE_ATTRIBUTE_NORMAL 0x80
#define INVALID_FILE_ATTRIBUTES 0xFFFFFFFF
#define MOVEFILE_REPLACE_EXISTING 0x1
#define INVALID_HANDLE_VALUE ((void *)-1)

typedef struct { uint32_t low, high; } FILETIME;
typedef struct {
    uint32_t dwFileAttributes;
    FILETIME ftCreationTime, ftLastAccessTime, ftLastWriteTime;
    uint32_t nFileSizeHigh, nFileSizeLow, dwReserved0, dwReserved1;
    uint16_t cFileName[260];
    uint16_t cAlternateFileName[14];
} WIN32_FIND_DATAW;

typedef struct { DIR *dir; char *pattern; } find_handle;

static size_t convert(const char *to, const char *from, const char *in, size_t inlen, char *out, size_t outlen)
{
    iconv_t cd = iconv_open(to, from);
    char *inp = (char *)in, *outp = out;
    size_t left = outlen;
    iconv(cd, &inp, &inlen, &outp, &left);
    iconv_close(cd);
    return outlen - left;
}

/* a Windows path as a Linux one: UTF-8, \\?\ dropped, \ turned into / */
static char *unix_path(const uint16_t *path)
{
    size_t n = 0;
    while (path[n]) n++;
    char *out = calloc(n * 3 + 1, 1);
    convert("UTF-8", "UTF-16LE", (const char *)path, n * 2, out, n * 3);
    char *p = strncmp(out, "\\\\?\\", 4) == 0 ? out + 4 : out;
    memmove(out, p, strlen(p) + 1);
    for (p = out; *p; p++)
        if (*p == '\\') *p = '/';
    return out;
}

int MoveFileExW(const uint16_t *existing, const uint16_t *newName, uint32_t flags)
{
    if (!newName) return 0; /* no delete at reboot here */
    char *from = unix_path(existing), *to = unix_path(newName);
    int ok = renameat2(AT_FDCWD, from, AT_FDCWD, to, flags & MOVEFILE_REPLACE_EXISTING ? 0 : RENAME_NOREPLACE) == 0;
    free(from); free(to);
    return ok;
}

static int next_match(find_handle *h, WIN32_FIND_DATAW *data)
{
    struct dirent *entry;
    while ((entry = readdir(h->dir)))
    {
        if (fnmatch(h->pattern, entry->d_name, 0) != 0) continue;
        struct stat st;
        memset(data, 0, sizeof *data);
        if (fstatat(dirfd(h->dir), entry->d_name, &st, AT_SYMLINK_NOFOLLOW) == 0)
            data->dwFileAttributes = S_ISDIR(st.st_mode) ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL;
        convert("UTF-16LE", "UTF-8", entry->d_name, strlen(entry->d_name), (char *)data->cFileName, sizeof data->cFileName - 2);
        return 1;
    }
    return 0;
}

int FindClose(find_handle *h)
{
    closedir(h->dir);
    free(h->pattern);
    free(h);
    return 1;
}

void *FindFirstFileW(const uint16_t *fileName, WIN32_FIND_DATAW *data)
{
    char *path = unix_path(fileName), *slash = strrchr(path, '/');
    find_handle *h = malloc(sizeof *h);
    h->pattern = strdup(slash ? slash + 1 : path);
    if (slash) *slash = 0;
    h->dir = opendir(slash ? (*path ? path : "/") : ".");
    free(path);
    if (!h->dir)
    {
        free(h->pattern); free(h);
        return INVALID_HANDLE_VALUE;
    }
    if (!next_match(h, data))
    {
        FindClose(h);
        return INVALID_HANDLE_VALUE;
    }
    return h;
}

int FindNextFileW(find_handle *h, WIN32_FIND_DATAW *data)
{
    return next_match(h, data);
}

int DeleteFileW(const uint16_t *fileName)
{
    char *path = unix_path(fileName);
    struct stat st;
    /* like Windows, DeleteFile takes no folder */
    int ok = lstat(path, &st) == 0 && !S_ISDIR(st.st_mode) && unlink(path) == 0;
    free(path);
    return ok;
}

int RemoveDirectoryW(const uint16_t *pathName)
{
    char *path = unix_path(pathName);
    int ok = rmdir(path) == 0;
    free(path);
    return ok;
}

int CopyFileW(const uint16_t *existing, const uint16_t *newName, int failIfExists)
{
    char *from = unix_path(existing), *to = unix_path(newName), buffer[65536];
    int in = open(from, O_RDONLY), out = -1, ok = 0;
    struct stat st;
    if (in >= 0 && fstat(in, &st) == 0 && !S_ISDIR(st.st_mode))
        out = open(to, O_WRONLY | O_CREAT | O_TRUNC | (failIfExists ? O_EXCL : 0), st.st_mode & 0777);
    if (out >= 0)
    {
        ssize_t n;
        while ((n = read(in, buffer, sizeof buffer)) > 0)
            if (write(out, buffer, n) != n) break;
        ok = n == 0;
        close(out);
    }
    if (in >= 0) close(in);
    free(from); free(to);
    return ok;
}

uint32_t GetFileAttributesW(const uint16_t *fileName)
{
    char *path = unix_path(fileName);
    struct stat st;
    uint32_t attributes = stat(path, &st) != 0 ? INVALID_FILE_ATTRIBUTES
        : S_ISDIR(st.st_mode) ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL;
    free(path);
    return attributes;
}

int CreateDirectoryW(const uint16_t *pathName, void *securityAttributes)
{
    char *path = unix_path(pathName);
    int ok = mkdir(path, 0777) == 0;
    free(path);
    return ok;
}
