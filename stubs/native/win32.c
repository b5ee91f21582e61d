/* Stands in for the few user32 and kernel32 functions the program calls, which Mono has no
   library for. There is no window system of Windows here: no animated cursor, no host window
   to post to and no volume to lock, so these answer as Windows does when the thing is absent;
   Sleep sleeps. The program's .config maps user32.dll and kernel32.dll to this library. */
#include <errno.h>
#include <unistd.h>

int LoadCursorFromFile(const char *file) { return 0; }
int SetCursor(int cursor) { return 0; }
int PostMessage(void *window, int message, void *wParam, void *lParam) { return 0; }
int SendMessage(void *window, int message, void *wParam, void *lParam) { return 0; }
void *FindWindow(const char *className, const char *windowName) { return 0; }

void Sleep(long milliseconds) { usleep((useconds_t)milliseconds * 1000); }
int GetDriveType(const char *rootPath) { return 1; /* DRIVE_NO_ROOT_DIR */ }
void *CreateFile(const char *name, unsigned access, unsigned share, void *security, unsigned disposition, unsigned flags, void *templateFile) { return (void *)-1; }
int DeviceIoControl(void *device, unsigned code, void *in, int inSize, void *out, int outSize, int *returned, void *overlapped) { return 0; }
int CloseHandle(void *handle) { return 1; }
int GetLastError(void) { return errno; }
