/* Stand-in for DeleteLocked.dll, for running TestApp under Mono on Linux.
 * DeleteLockFile deletes the file: Linux holds no lock that keeps a file from being deleted. */
#include <unistd.h>

int DeleteLockFile(const char *lpFileName)
{
    return unlink(lpFileName) == 0;
}
