/*
 * Stand-in for the Windows API calls the program imports (user32, kernel32, shell32, advapi32),
 * built once per DLL name (libuser32.so, ...). Only the entry points the code calls, with real
 * state: a window station with a desktop table ("Default" is every thread's starting desktop and
 * the input desktop), a hotkey table, and the processes recorded by CreateProcess (none is
 * started). One line goes to stderr for each switch, create, close and process start.
 * Strings arrive as UTF-8 (Mono marshals CharSet.Ansi/Auto so).
 */
#define _GNU_SOURCE
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/syscall.h>
#include <unistd.h>

#define MAX_DESKS 32
#define MAX_HOTKEYS 64
#define MAX_PROCS 64
#define WINSTA ((void *)(intptr_t)0x10)
#define DESK_BASE 0x100
#define PROC_BASE 0x10000

/* ---- desktops (user32) ---- */

typedef struct { int used; int serial; char name[64]; } desk_t;

static desk_t desks[MAX_DESKS] = {
    { 1, 0, "Default" }, { 1, 1, "Winlogon" }, { 1, 2, "Disconnect" }
};
static int next_serial = 3;
static int input_desk;                 /* slot of the input desktop */
static __thread int thread_desk;       /* slot of the calling thread's desktop: Default */

static void *desk_handle(int slot) { return (void *)(intptr_t)(DESK_BASE + desks[slot].serial); }

static int desk_slot(void *h)
{
    for (int i = 0; i < MAX_DESKS; i++)
        if (desks[i].used && desk_handle(i) == h) return i;
    return -1;
}

static int desk_by_name(const char *name)
{
    for (int i = 0; name && i < MAX_DESKS; i++)
        if (desks[i].used && strcasecmp(desks[i].name, name) == 0) return i;
    return -1;
}

void *CreateDesktop(const char *name, void *device, void *devmode, int flags, unsigned access, void *sa)
{
    int slot = desk_by_name(name);
    if (slot >= 0) return desk_handle(slot);   /* an existing desktop is opened */
    for (slot = 0; slot < MAX_DESKS && desks[slot].used; slot++) ;
    if (!name || !*name || slot == MAX_DESKS) return NULL;
    desks[slot].used = 1;
    desks[slot].serial = next_serial++;
    snprintf(desks[slot].name, sizeof desks[slot].name, "%s", name);
    fprintf(stderr, "[user32] CreateDesktop %s\n", name);
    return desk_handle(slot);
}

void *OpenDesktop(const char *name, int flags, int inherit, unsigned access)
{
    int slot = desk_by_name(name);
    return slot < 0 ? NULL : desk_handle(slot);
}

int CloseDesktop(void *h)
{
    int slot = desk_slot(h);
    if (slot < 0) return 0;
    fprintf(stderr, "[user32] CloseDesktop %s\n", desks[slot].name);
    desks[slot].used = 0;
    return 1;
}

int SwitchDesktop(void *h)
{
    int slot = desk_slot(h);
    if (slot < 0) return 0;
    input_desk = slot;
    fprintf(stderr, "[user32] SwitchDesktop %s\n", desks[slot].name);
    return 1;
}

int SetThreadDesktop(void *h)
{
    int slot = desk_slot(h);
    if (slot < 0) return 0;
    thread_desk = slot;
    return 1;
}

int GetCurrentThreadId(void) { return (int)syscall(SYS_gettid); }

void *GetThreadDesktop(int thread_id)
{
    if (thread_id != GetCurrentThreadId() || !desks[thread_desk].used) return NULL;
    return desk_handle(thread_desk);
}

void *GetProcessWindowStation(void) { return WINSTA; }

int EnumDesktops(void *winsta, int (*callback)(const char *name, int param), int param)
{
    int result = 1;
    if (winsta != WINSTA || !callback) return 0;
    for (int i = 0; i < MAX_DESKS && result; i++)
        if (desks[i].used) result = callback(desks[i].name, param);
    return result;
}

/* ---- hotkeys (user32) ---- */

typedef struct { int used; void *hwnd; int id; unsigned mods, vk; } hotkey_t;

static hotkey_t hotkeys[MAX_HOTKEYS];

int RegisterHotKey(void *hwnd, int id, unsigned mods, unsigned vk)
{
    int free_slot = -1;
    for (int i = 0; i < MAX_HOTKEYS; i++) {
        if (!hotkeys[i].used) { if (free_slot < 0) free_slot = i; continue; }
        if ((hotkeys[i].hwnd == hwnd && hotkeys[i].id == id) || (hotkeys[i].mods == mods && hotkeys[i].vk == vk))
            return 0;   /* the id or the key is taken */
    }
    if (free_slot < 0) return 0;
    hotkeys[free_slot] = (hotkey_t){ 1, hwnd, id, mods, vk };
    return 1;
}

int UnregisterHotKey(void *hwnd, int id)
{
    for (int i = 0; i < MAX_HOTKEYS; i++)
        if (hotkeys[i].used && hotkeys[i].hwnd == hwnd && hotkeys[i].id == id) {
            hotkeys[i].used = 0;
            return 1;
        }
    return 0;
}

/* ---- window dragging (user32): nothing to capture under the stand-in ---- */

int ReleaseCapture(void) { return 1; }

intptr_t SendMessage(void *hwnd, int msg, int wparam, int lparam) { return 0; }

/* ---- processes and handles (kernel32) ---- */

typedef struct {
    int cb;
    char *reserved, *desktop, *title;
    int x, y, xsize, ysize, xchars, ychars, fill, flags;
    short show, reserved2_size;
    void *reserved2, *std_in, *std_out, *std_err;
} startup_info_t;

typedef struct { void *process, *thread; int process_id, thread_id; } process_info_t;

typedef struct { int process_open, thread_open; char command[512], desktop[64]; } proc_t;

static proc_t procs[MAX_PROCS];
static int proc_count;

int CreateProcess(const char *app, const char *command, void *pa, void *ta, int inherit, int flags,
                  void *env, const char *dir, startup_info_t *si, process_info_t *pi)
{
    const char *line = command ? command : app;
    const char *desktop = si && si->desktop ? si->desktop : "Default";
    if (!line || proc_count == MAX_PROCS) return 0;
    proc_t *p = &procs[proc_count];
    p->process_open = p->thread_open = 1;
    snprintf(p->command, sizeof p->command, "%s", line);
    snprintf(p->desktop, sizeof p->desktop, "%s", desktop);
    fprintf(stderr, "[kernel32] CreateProcess on %s: %s\n", p->desktop, p->command);
    pi->process = (void *)(intptr_t)(PROC_BASE + 2 * proc_count);
    pi->thread = (void *)(intptr_t)(PROC_BASE + 2 * proc_count + 1);
    pi->process_id = 1000 + proc_count;
    pi->thread_id = 5000 + proc_count;
    proc_count++;
    return 1;
}

int CloseHandle(void *h)
{
    intptr_t n = (intptr_t)h - PROC_BASE;
    if (n < 0 || n >= 2 * proc_count) return 0;
    int *open = n % 2 ? &procs[n / 2].thread_open : &procs[n / 2].process_open;
    if (!*open) return 0;
    *open = 0;
    return 1;
}

/* Linux has no short names: the path as given when it exists, 0 when not. */
int GetShortPathName(const char *path, char *buffer, int size)
{
    struct stat st;
    if (!path || stat(path, &st) != 0) return 0;
    int len = (int)strlen(path);
    if (!buffer || len >= size) return len + 1;
    memcpy(buffer, path, len + 1);
    return len;
}

/* ---- shell32 ---- */

int ShellAbout(void *hwnd, const char *app, const char *other, void *icon)
{
    fprintf(stderr, "[shell32] ShellAbout %s: %s\n", app ? app : "", other ? other : "");
    return 1;
}

/*
 * ---- advapi32 ----
 * A token is the account's uid, as Mono's WindowsIdentity on Linux takes it. The password is not
 * checked: this host has no Windows logon.
 */

int LogonUserA(const char *user, const char *domain, const char *password, int type, int provider, void **token)
{
    struct passwd *pw = user ? getpwnam(user) : NULL;
    if (!pw) return 0;
    *token = (void *)(intptr_t)pw->pw_uid;
    return 1;
}

int DuplicateToken(void *token, int level, void **copy)
{
    if (!getpwuid((uid_t)(intptr_t)token)) return 0;
    *copy = token;
    return 1;
}

/* Ends an impersonation begun through Mono's WindowsIdentity.Impersonate (seteuid). */
int RevertToSelf(void) { return seteuid(getuid()) == 0; }
