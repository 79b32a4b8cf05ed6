/*
 * win32.c - stand-in for the Windows host's user32 / kernel32 / wininet / shell32 entry points that the
 * project's P/Invokes call, built into libwin32.so (see win32.targets) and reached under Mono through
 * <dllmap> lines in each program's App.config. Each call does what Linux allows from its input:
 *  - kernel32 Get/WritePrivateProfileStringW, GetPrivateProfileSectionNamesW: INI files read and written for
 *    real (UTF-8 on disk, a UTF-16 BOM file is read too; strings arrive as UTF-16, 2-byte units).
 *  - kernel32 SetThreadExecutionState: keeps the state and returns the previous one.
 *  - wininet InternetGetConnectedState: connected when a non-loopback interface is up with an address.
 *  - user32 GetLastInputInfo: tick count on Mono's Environment.TickCount clock (CLOCK_MONOTONIC_COARSE), last input
 *    from the X server's idle time (libXss) when a display is there, else "now".
 *  - user32 GetAsyncKeyState: key state from the X server's keymap (libX11) when a display is there, with the
 *    low bit set when the key went down since the previous call for it.
 *  - user32 RegisterWindowMessage: id 0xC000..0xFFFF from the name (case-insensitive), the same in every process.
 *  - user32 GetWindowLong/SetWindowLong: a per-window value table; SetWindowLong returns the previous value.
 *  - user32 FindWindow(Ex): no Win32 windows exist here, so nothing is found (0); SendMessage to such a
 *    handle returns 0; PostMessage/HideCaret/LockWindowUpdate succeed; GetScrollPos is 0 (Mono draws its own
 *    scroll bars); shell32 SHChangeNotify does nothing.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <dlfcn.h>
#include <ifaddrs.h>
#include <net/if.h>
#include <netinet/in.h>
#include <pthread.h>

typedef uint16_t WCHAR;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* ---------- UTF-16 <-> UTF-8 ---------- */
static char *u8(const WCHAR *s) {
    if (!s) return NULL;
    size_t n = 0; while (s[n]) n++;
    char *o = malloc(n * 3 + 1), *p = o;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 63); *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
    }
    *p = 0; return o;
}
/* UTF-8 (len bytes) -> UTF-16 into out (room for cap units); returns units written */
static size_t u16(const char *s, size_t len, WCHAR *out, size_t cap) {
    const unsigned char *q = (const unsigned char *)s, *e = q + len; size_t n = 0;
    while (q < e) {
        uint32_t c = *q++; int k = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (k) c &= 0x3F >> k;
        while (k-- && q < e) c = c << 6 | (*q++ & 63);
        if (c >= 0x10000) { if (n + 2 > cap) break; out[n++] = 0xD800 + ((c - 0x10000) >> 10); out[n++] = 0xDC00 + (c & 0x3FF); }
        else { if (n + 1 > cap) break; out[n++] = c; }
    }
    return n;
}

/* ---------- INI files ---------- */
static char *path8(const WCHAR *f) { char *p = u8(f); for (char *c = p; c && *c; c++) if (*c == '\\') *c = '/'; return p; }

static char *load(const char *path) {            /* whole file as UTF-8, NULL when missing */
    FILE *f = fopen(path, "rb"); if (!f) return NULL;
    fseek(f, 0, SEEK_END); long n = ftell(f); fseek(f, 0, SEEK_SET);
    unsigned char *b = malloc(n + 2); n = fread(b, 1, n, f); fclose(f); b[n] = b[n + 1] = 0;
    if (n >= 2 && b[0] == 0xFF && b[1] == 0xFE) {  /* UTF-16LE with BOM */
        WCHAR *w = malloc(n); size_t m = (n - 2) / 2; for (size_t i = 0; i < m; i++) w[i] = b[2 + 2 * i] | b[3 + 2 * i] << 8;
        w[m] = 0; char *o = u8(w); free(w); free(b); return o;
    }
    if (n >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) memmove(b, b + 3, n - 2);
    return (char *)b;
}
static void trim(const char **s, const char **e) {
    while (*s < *e && (**s == ' ' || **s == '\t')) (*s)++;
    while (*e > *s && ((*e)[-1] == ' ' || (*e)[-1] == '\t' || (*e)[-1] == '\r')) (*e)--;
}
static int eq(const char *s, const char *e, const char *name) { size_t n = strlen(name); return (size_t)(e - s) == n && !strncasecmp(s, name, n); }

/* One pass over the lines. kind: 1 section (a..b = name), 2 key (a..b = key, c..d = value), 0 other. */
typedef struct { const char *line, *next, *a, *b, *c, *d; int kind; } Line;
static int nextline(const char **p, Line *l) {
    if (!**p) return 0;
    l->line = *p; const char *e = strchr(*p, '\n'); l->next = e ? e + 1 : *p + strlen(*p); if (!e) e = l->next;
    const char *s = l->line, *t = e; trim(&s, &t); l->kind = 0;
    if (s < t && *s == '[') { const char *r = memchr(s, ']', t - s); if (r) { l->a = s + 1; l->b = r; trim(&l->a, &l->b); l->kind = 1; } }
    else if (s < t && *s != ';') { const char *q = memchr(s, '=', t - s); if (q) { l->a = s; l->b = q; l->c = q + 1; l->d = t; trim(&l->a, &l->b); trim(&l->c, &l->d); l->kind = 2; } }
    *p = l->next; return 1;
}

/* Copies a list of names (each ended by 0; the list ends with a second 0) or one value into buf, the Windows way. */
static int put(WCHAR *buf, int size, const char *s, size_t len, int list) {
    if (!buf || size <= 0) return 0;
    WCHAR *t = malloc((len + 1) * sizeof *t); size_t n = u16(s, len, t, len + 1);
    if (list && size < 2) n = 0;
    else if (list && n + 1 > (size_t)size) { n = size - 2; buf[n + 1] = 0; }
    else if (list && n + 1 < (size_t)size) buf[n + 1] = 0;
    else if (!list && n + 1 > (size_t)size) n = size - 1;
    memcpy(buf, t, n * sizeof *t); buf[n] = 0; free(t); return (int)n;
}

static int get_profile(const char *sec, const char *key, const char *def, WCHAR *buf, int size, const char *path) {
    char *txt = load(path), *list = malloc(txt ? strlen(txt) + 2 : 2); size_t ln = 0; int in = 0, found = 0, r;
    const char *p = txt ? txt : "", *vs = NULL, *ve = NULL; Line l;
    while (!found && nextline(&p, &l)) {
        if (l.kind == 1) { in = sec && eq(l.a, l.b, sec); if (!sec) { memcpy(list + ln, l.a, l.b - l.a); ln += l.b - l.a; list[ln++] = 0; } }
        else if (l.kind == 2 && in) {
            if (!key) { memcpy(list + ln, l.a, l.b - l.a); ln += l.b - l.a; list[ln++] = 0; }
            else if (eq(l.a, l.b, key)) { vs = l.c; ve = l.d; found = 1; }
        }
    }
    if (!sec || !key) r = put(buf, size, list, ln, 1);
    else {
        if (!found) { vs = def ? def : ""; ve = vs + strlen(vs); while (ve > vs && ve[-1] == ' ') ve--; }
        else if (ve - vs >= 2 && (*vs == '"' || *vs == '\'') && ve[-1] == *vs) { vs++; ve--; }
        r = put(buf, size, vs, ve - vs, 0);
    }
    free(list); free(txt); return r;
}

int GetPrivateProfileStringW(const WCHAR *app, const WCHAR *key, const WCHAR *def, WCHAR *buf, int size, const WCHAR *file) {
    char *a = u8(app), *k = u8(key), *d = u8(def), *f = path8(file);
    pthread_mutex_lock(&lock); int r = f ? get_profile(a, k, d, buf, size, f) : put(buf, size, "", 0, !a || !k); pthread_mutex_unlock(&lock);
    free(a); free(k); free(d); free(f); return r;
}
int GetPrivateProfileSectionNamesW(WCHAR *buf, int size, const WCHAR *file) { return GetPrivateProfileStringW(NULL, NULL, NULL, buf, size, file); }

/* key NULL deletes the section, val NULL deletes the key, else the key is set (section/file made when missing). */
static int write_profile(const char *sec, const char *key, const char *val, const char *path) {
    char *txt = load(path); size_t n = txt ? strlen(txt) : 0;
    if (n && txt[n - 1] != '\n') { txt = realloc(txt, n + 2); txt[n++] = '\n'; txt[n] = 0; }  /* (a CRLF file gets CRLF lines below) */
    char *out = malloc(n + strlen(sec) + (key ? strlen(key) : 0) + (val ? strlen(val) : 0) + 20); size_t o = 0;
    const char *p = txt ? txt : "", *nl = txt && strstr(txt, "\r\n") ? "\r\n" : "\n"; int in = 0, done = 0, seen = 0; Line l;
#define EMIT(s, len) (memcpy(out + o, s, len), o += (len))
#define KEYLINE() (EMIT(key, strlen(key)), out[o++] = '=', EMIT(val, strlen(val)), EMIT(nl, strlen(nl)), done = 1)
    while (nextline(&p, &l)) {
        if (l.kind == 1) {
            if (in && !done && key && val) KEYLINE();          /* a new key goes at the end of its section */
            in = eq(l.a, l.b, sec); seen |= in;
            if (in && !key) { done = 1; continue; }           /* section deleted: header ... */
        } else if (in && !key) continue;                      /* ... and body */
        else if (in && !done && l.kind == 2 && eq(l.a, l.b, key)) {
            if (val) { EMIT(l.line, l.c - l.line); EMIT(val, strlen(val)); EMIT(l.d, l.next - l.d); }
            done = 1; continue;
        }
        EMIT(l.line, l.next - l.line);
    }
    if (!done && key && val) {
        if (!seen) { out[o++] = '['; EMIT(sec, strlen(sec)); out[o++] = ']'; EMIT(nl, strlen(nl)); }
        KEYLINE();
    }
    int ok = 1;
    if (txt || (key && val)) { FILE *f = fopen(path, "wb"); ok = f && fwrite(out, 1, o, f) == o; if (f) fclose(f); }
    free(out); free(txt); return ok;
}

int WritePrivateProfileStringW(const WCHAR *app, const WCHAR *key, const WCHAR *val, const WCHAR *file) {
    if (!app || !file) return 0;  /* all NULL only flushes a cache, which this stand-in does not keep */
    char *a = u8(app), *k = u8(key), *v = u8(val), *f = path8(file);
    pthread_mutex_lock(&lock); int r = write_profile(a, k, v, f); pthread_mutex_unlock(&lock);
    free(a); free(k); free(v); free(f); return r;
}

/* ---------- kernel32 power ---------- */
static uint32_t exec_state = 0x80000000u; /* ES_CONTINUOUS */
uint32_t SetThreadExecutionState(uint32_t flags) {
    pthread_mutex_lock(&lock); uint32_t prev = exec_state;
    exec_state = (flags & 0x80000000u) ? flags : (exec_state | flags); pthread_mutex_unlock(&lock); return prev;
}

/* ---------- wininet ---------- */
int InternetGetConnectedState(int *flags, int reserved) {
    (void)reserved; struct ifaddrs *ifs, *i; int up = 0;
    if (getifaddrs(&ifs) == 0) {
        for (i = ifs; i; i = i->ifa_next) {
            if (!i->ifa_addr || !(i->ifa_flags & IFF_UP) || !(i->ifa_flags & IFF_RUNNING) || (i->ifa_flags & IFF_LOOPBACK)) continue;
            if (i->ifa_addr->sa_family == AF_INET) up = 1;
            else if (i->ifa_addr->sa_family == AF_INET6 && !IN6_IS_ADDR_LINKLOCAL(&((struct sockaddr_in6 *)i->ifa_addr)->sin6_addr)) up = 1;
        }
        freeifaddrs(ifs);
    }
    if (flags) *flags = up ? 0x02 /* INTERNET_CONNECTION_LAN */ : 0x20 /* OFFLINE */;
    return up;
}

/* ---------- X display (loaded on demand; absent display = no keys, no idle time) ---------- */
static void *xdpy, *(*xOpen)(const char *); static int (*xQueryKeymap)(void *, char *);
static unsigned char (*xKeysymToKeycode)(void *, unsigned long);
static void *xss; static void *(*xssAlloc)(void); static int (*xssQuery)(void *, unsigned long, void *);
static unsigned long (*xRoot)(void *);
static void *display(void) {
    static int tried; if (tried) return xdpy; tried = 1;
    void *x = dlopen("libX11.so.6", RTLD_LAZY); if (!x) return NULL;
    xOpen = dlsym(x, "XOpenDisplay"); xQueryKeymap = dlsym(x, "XQueryKeymap"); xKeysymToKeycode = dlsym(x, "XKeysymToKeycode");
    xRoot = dlsym(x, "XDefaultRootWindow");
    if (xOpen && getenv("DISPLAY")) xdpy = xOpen(NULL);
    if ((xss = dlopen("libXss.so.1", RTLD_LAZY))) { xssAlloc = dlsym(xss, "XScreenSaverAllocInfo"); xssQuery = dlsym(xss, "XScreenSaverQueryInfo"); }
    return xdpy;
}

static uint32_t ticks(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC_COARSE, &t); return (uint32_t)(t.tv_sec * 1000ull + t.tv_nsec / 1000000); }

typedef struct { uint32_t cbSize, dwTime; } LASTINPUTINFO;
int GetLastInputInfo(LASTINPUTINFO *p) {
    if (!p || p->cbSize != sizeof *p) return 0;
    uint32_t now = ticks(), idle = 0;
    pthread_mutex_lock(&lock);
    if (display() && xssAlloc && xssQuery) {
        struct { unsigned long window; int state, kind; unsigned long til_or_since, idle, event_mask; } *info = xssAlloc();
        if (info && xssQuery(xdpy, xRoot(xdpy), info)) idle = (uint32_t)info->idle;
        free(info);
    }
    pthread_mutex_unlock(&lock);
    p->dwTime = now - idle; return 1;
}

short GetAsyncKeyState(int vk) {
    unsigned long ks[2] = {0, 0};
    if (vk >= 'A' && vk <= 'Z') ks[0] = vk + 32; else if (vk >= '0' && vk <= '9') ks[0] = vk;
    else if (vk >= 0x70 && vk <= 0x87) ks[0] = 0xFFBE + (vk - 0x70);                         /* F1..F24 */
    else if (vk >= 0x60 && vk <= 0x69) ks[0] = 0xFFB0 + (vk - 0x60);                         /* numpad 0..9 */
    else if (vk >= 0x25 && vk <= 0x28) ks[0] = 0xFF51 + (vk - 0x25);                         /* arrows */
    else switch (vk) {
        case 0x10: ks[0] = 0xFFE1; ks[1] = 0xFFE2; break; case 0xA0: ks[0] = 0xFFE1; break; case 0xA1: ks[0] = 0xFFE2; break;
        case 0x11: ks[0] = 0xFFE3; ks[1] = 0xFFE4; break; case 0xA2: ks[0] = 0xFFE3; break; case 0xA3: ks[0] = 0xFFE4; break;
        case 0x12: ks[0] = 0xFFE9; ks[1] = 0xFFEA; break; case 0xA4: ks[0] = 0xFFE9; break; case 0xA5: ks[0] = 0xFFEA; break;
        case 0x08: ks[0] = 0xFF08; break; case 0x09: ks[0] = 0xFF09; break; case 0x0D: ks[0] = 0xFF0D; break;
        case 0x1B: ks[0] = 0xFF1B; break; case 0x20: ks[0] = 0x20; break; case 0x2E: ks[0] = 0xFFFF; break;
        case 0x21: ks[0] = 0xFF55; break; case 0x22: ks[0] = 0xFF56; break; case 0x23: ks[0] = 0xFF57; break; case 0x24: ks[0] = 0xFF50; break;
    }
    short r = 0; char keys[32];
    pthread_mutex_lock(&lock);
    if (ks[0] && display() && xQueryKeymap(xdpy, keys))
        for (int i = 0; i < 2 && ks[i]; i++) { unsigned kc = xKeysymToKeycode(xdpy, ks[i]); if (kc && (keys[kc >> 3] >> (kc & 7) & 1)) r = (short)0x8000; }
    /* The low bit: the key went down since the previous call for it. */
    static unsigned char wasDown[256];
    if (r && !wasDown[vk & 0xFF]) r |= 1;
    wasDown[vk & 0xFF] = r != 0;
    pthread_mutex_unlock(&lock);
    return r;
}

/* ---------- user32 messages and windows ---------- */
int RegisterWindowMessageA(const char *name) {
    if (!name || !*name) return 0;
    uint32_t h = 2166136261u; for (const unsigned char *c = (const unsigned char *)name; *c; c++) h = (h ^ (*c >= 'A' && *c <= 'Z' ? *c + 32 : *c)) * 16777619u;
    return 0xC000 + (int)(h % 0x4000);
}
int RegisterWindowMessage(const char *name) { return RegisterWindowMessageA(name); }

static struct { intptr_t hwnd; int index; intptr_t value; } longs[256]; static int nlongs;
intptr_t SetWindowLong(intptr_t hwnd, int index, intptr_t value) {
    pthread_mutex_lock(&lock); int i = 0; while (i < nlongs && !(longs[i].hwnd == hwnd && longs[i].index == index)) i++;
    intptr_t prev = i < nlongs ? longs[i].value : 0;
    if (i == nlongs && nlongs < 256) { longs[i].hwnd = hwnd; longs[i].index = index; nlongs++; }
    if (i < 256) longs[i].value = value;
    pthread_mutex_unlock(&lock); return prev;
}
int GetWindowLong(intptr_t hwnd, int index) {
    pthread_mutex_lock(&lock); int r = 0; for (int i = 0; i < nlongs; i++) if (longs[i].hwnd == hwnd && longs[i].index == index) r = (int)longs[i].value;
    pthread_mutex_unlock(&lock); return r;
}

intptr_t FindWindow(const void *cls, const void *title) { (void)cls; (void)title; return 0; }
intptr_t FindWindowEx(intptr_t parent, intptr_t after, const void *cls, const void *title) { (void)parent; (void)after; return FindWindow(cls, title); }
intptr_t SendMessage(intptr_t hwnd, int msg, intptr_t w, intptr_t l) { (void)hwnd; (void)msg; (void)w; (void)l; return 0; }
int PostMessage(intptr_t hwnd, int msg, intptr_t w, intptr_t l) { (void)hwnd; (void)msg; (void)w; (void)l; return 1; }
int HideCaret(intptr_t hwnd) { (void)hwnd; return 1; }
int LockWindowUpdate(intptr_t hwnd) { (void)hwnd; return 1; }
int DestroyIcon(intptr_t icon) { (void)icon; return 1; }
int GetScrollPos(intptr_t hwnd, int bar) { (void)hwnd; (void)bar; return 0; }
/* 015's window monitor: no Win32 windows or their events exist here, so nothing is found, hooked or moved. */
intptr_t SetWinEventHook(unsigned a, unsigned b, intptr_t m, void *proc, unsigned pid, unsigned tid, unsigned f) { (void)a; (void)b; (void)m; (void)proc; (void)pid; (void)tid; (void)f; return 0; }
int UnhookWinEvent(intptr_t hook) { (void)hook; return 0; }
int EnumThreadWindows(int tid, void *proc, intptr_t l) { (void)tid; (void)proc; (void)l; return 1; }
int GetWindowRect(intptr_t hwnd, void *rect) { (void)hwnd; (void)rect; return 0; }
int SendMessageTimeout(int hwnd, int msg, int w, int l, int flags, int timeout, int *result) { (void)hwnd; (void)msg; (void)w; (void)l; (void)flags; (void)timeout; if (result) *result = 0; return 0; }
int IsWindowVisible(intptr_t hwnd) { (void)hwnd; return 0; }
int IsIconic(intptr_t hwnd) { (void)hwnd; return 0; }
int ShowWindow(intptr_t hwnd, int cmd) { (void)hwnd; (void)cmd; return 0; }
int SetForegroundWindow(intptr_t hwnd) { (void)hwnd; return 0; }
int SetWindowPos(intptr_t hwnd, intptr_t after, int x, int y, int cx, int cy, unsigned flags) { (void)hwnd; (void)after; (void)x; (void)y; (void)cx; (void)cy; (void)flags; return 0; }

/* ---------- shell32 ---------- */
void SHChangeNotify(int event, unsigned flags, const void *a, const void *b) { (void)event; (void)flags; (void)a; (void)b; }
