/*
 * STAND-IN for the body-worn camera and its vendor USB DLL (NvUSB_x64.dll).
 * This is not the vendor's code: it is a small plain camera written from what the library
 * (DriveProBody/src/NvUSBcmd.cs, DPBClass.cs, DPBCommand.cs) sends and reads, so the
 * library's own logic can run in the Mono test run. Built by stubs/NvUSB/build.sh as
 * libNvUSB_x64.so, which Mono loads for DllImport("NvUSB_x64.dll").
 *
 * Where the cameras live: $NVUSB_STANDIN_DIR/<drive letter>/ holds one camera:
 *   camera.state   its state, "key=value" lines (strings hex-encoded, see below)
 *   disk/          its storage (media folders, firmware images copied onto the drive)
 * No folder (or no NVUSB_STANDIN_DIR) = no camera on that drive. The test writes camera.state
 * with at least model, version and uuid; everything else starts at factory values.
 *
 * The camera speaks command set 4 of one model family (DPB60A, firmware 1.3.0 and later,
 * enum DPBCommand.DPB60ACmd_4 plus the codes CreateUSBVendorCmd adds for it: 100 lock status /
 * lock-unlock, 101 password check, 77 firmware upgrade). Commands it does not know fail.
 * Replies follow the readers the library uses for each command: settings are 4-byte LE ints;
 * text is NUL-terminated; the time zone and the metadata category come with a two-digit
 * length prefix ("06+05:30"), as GetDevice_UTF8StringWithLength expects.
 *
 * Behaviour kept in the state file:
 *   settings s.XX (hex command) read back as last written, factory value 0;
 *   password check (101) reads 1 only after the right password, 2 after a wrong one;
 *   lock (100) with a password locks (storage hidden + read-only), with the same password
 *   unlocks; hidden storage (0x67), read-only unlock (0x68), set password (0x66) need an
 *   unlocked camera or a passed check; format (0x46) and reset (0x47) too; factory reset
 *   (0x48) needs nothing (it is the "forgot password" path);
 *   format erases the files on disk/ and reads 3 on 0x46 when done;
 *   reboot (0x49), format, reset-all and upgrade (77) power-cycle the camera: it is gone from
 *   USB for a moment, the open link is lost, a locked camera hides its storage again, and it
 *   comes back with the same uuid; lock/unlock/hide/show/read-only re-enumerate it briefly;
 *   webcam mode (0xE1 = 1) makes it leave the disk list (webcam=1 in camera.state) until the
 *   state says webcam=0 again (the user leaves webcam mode / replugs);
 *   upgrade flashes disk/<model bin name> if it is there (the file is consumed, upgrades+1).
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <errno.h>
#include <fcntl.h>
#include <unistd.h>
#include <ftw.h>
#include <sys/file.h>
#include <sys/stat.h>
#include <sys/time.h>

#define MAXKV 160
#define KEYLEN 48
#define VALLEN 520

#define REBOOT_MS 800
#define REENUM_MS 300
#define FORMAT_MS 1500

typedef struct { char key[KEYLEN]; char val[VALLEN]; } kv_t;
typedef struct { kv_t kv[MAXKV]; int n; } state_t;

/* Link the host opened to each drive (1..26), remembered as the camera's boot number. */
static long link_boot[27] = { 0 };
static int link_open[27] = { 0 };

static long long now_ms(void)
{
    struct timeval tv;
    gettimeofday(&tv, NULL);
    return (long long)tv.tv_sec * 1000 + tv.tv_usec / 1000;
}

static int camera_dir(int dev, char *out, size_t len)
{
    const char *root = getenv("NVUSB_STANDIN_DIR");
    if (!root || !*root || dev < 1 || dev > 26) return 0;
    snprintf(out, len, "%s/%c", root, 'A' + dev - 1);
    return 1;
}

/* ---- state file ---- */
static const char *st_get(const state_t *st, const char *key, const char *def)
{
    for (int i = 0; i < st->n; i++)
        if (strcmp(st->kv[i].key, key) == 0) return st->kv[i].val;
    return def;
}
static long st_geti(const state_t *st, const char *key, long def)
{
    const char *v = st_get(st, key, NULL);
    return v ? strtol(v, NULL, 10) : def;
}
static long long st_getll(const state_t *st, const char *key, long long def)
{
    const char *v = st_get(st, key, NULL);
    return v ? strtoll(v, NULL, 10) : def;
}
static void st_set(state_t *st, const char *key, const char *val)
{
    for (int i = 0; i < st->n; i++)
        if (strcmp(st->kv[i].key, key) == 0) { snprintf(st->kv[i].val, VALLEN, "%s", val); return; }
    if (st->n >= MAXKV) return;
    snprintf(st->kv[st->n].key, KEYLEN, "%s", key);
    snprintf(st->kv[st->n].val, VALLEN, "%s", val);
    st->n++;
}
static void st_seti(state_t *st, const char *key, long long v)
{
    char b[32];
    snprintf(b, sizeof b, "%lld", v);
    st_set(st, key, b);
}
static void st_del_prefix(state_t *st, const char *prefix)
{
    int j = 0;
    for (int i = 0; i < st->n; i++)
        if (strncmp(st->kv[i].key, prefix, strlen(prefix)) != 0) st->kv[j++] = st->kv[i];
    st->n = j;
}
/* Text values are kept hex-encoded so any byte fits on one line. */
static void st_set_text(state_t *st, const char *key, const unsigned char *b, size_t n)
{
    char hex[VALLEN];
    size_t k = 0;
    for (size_t i = 0; i < n && k + 2 < sizeof hex; i++) k += snprintf(hex + k, sizeof hex - k, "%02x", b[i]);
    hex[k] = 0;
    st_set(st, key, hex);
}
static size_t st_get_text(const state_t *st, const char *key, unsigned char *out, size_t max)
{
    const char *h = st_get(st, key, "");
    size_t n = 0;
    while (h[0] && h[1] && n < max) {
        unsigned int c;
        if (sscanf(h, "%2x", &c) != 1) break;
        out[n++] = (unsigned char)c;
        h += 2;
    }
    return n;
}

static int st_load(const char *dir, state_t *st)
{
    char path[1200], line[KEYLEN + VALLEN + 8];
    st->n = 0;
    snprintf(path, sizeof path, "%s/camera.state", dir);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        char *eq = strchr(line, '=');
        if (!eq || line[0] == '#') continue;
        *eq = 0;
        st_set(st, line, eq + 1);
    }
    fclose(f);
    return 1;
}
static void st_save(const char *dir, const state_t *st)
{
    char path[1200], tmp[1220];
    snprintf(path, sizeof path, "%s/camera.state", dir);
    snprintf(tmp, sizeof tmp, "%s/camera.state.tmp", dir);
    FILE *f = fopen(tmp, "w");
    if (!f) return;
    for (int i = 0; i < st->n; i++) fprintf(f, "%s=%s\n", st->kv[i].key, st->kv[i].val);
    fclose(f);
    rename(tmp, path);
}

/* One camera operation at a time (tests may read/edit camera.state in between). */
static int lock_camera(const char *dir)
{
    char path[1200];
    snprintf(path, sizeof path, "%s/.lock", dir);
    int fd = open(path, O_RDWR | O_CREAT, 0644);
    if (fd >= 0) flock(fd, LOCK_EX);
    return fd;
}
static void unlock_camera(int fd)
{
    if (fd >= 0) { flock(fd, LOCK_UN); close(fd); }
}

/* Seen on USB as a disk: has a state, is not rebooting, is not in webcam mode. */
static int present(const state_t *st)
{
    return now_ms() >= st_getll(st, "away_until", 0) && st_geti(st, "webcam", 0) == 0;
}

/* ---- camera actions ---- */
static void reenumerate(state_t *st, int ms)
{
    st_seti(st, "boot", st_geti(st, "boot", 0) + 1);
    st_seti(st, "away_until", now_ms() + ms);
}
static void power_cycle(state_t *st)
{
    reenumerate(st, REBOOT_MS);
    st_seti(st, "pwdcheck", 0);
    if (st_geti(st, "locked", 0)) {
        st_seti(st, "hidden", 1);
        st_seti(st, "readonly", 1);
    }
}
static int erase_file(const char *p, const struct stat *sb, int flag, struct FTW *ftw)
{
    (void)sb; (void)ftw;
    if (flag == FTW_F || flag == FTW_SL) unlink(p);
    return 0;
}
static void erase_disk(const char *dir)
{
    char path[1200];
    snprintf(path, sizeof path, "%s/disk", dir);
    nftw(path, erase_file, 16, FTW_PHYS);
}
static void factory_settings(state_t *st)
{
    st_del_prefix(st, "s.");
    st_set(st, "zone", "");
}
static int unlocked_or_checked(const state_t *st)
{
    return !st_geti(st, "locked", 0) || st_geti(st, "pwdcheck", 0) == 1;
}
static int same_password(const state_t *st, const unsigned char *b, size_t n)
{
    unsigned char pw[256];
    size_t pn = st_get_text(st, "password", pw, sizeof pw);
    return pn > 0 && pn == n && memcmp(pw, b, n) == 0;
}
static const char *bin_name(const char *model)
{
    /* The firmware image name the camera looks for on its drive (DPBCommand.dicFWBinFileName). */
    if (strcmp(model, "DPB30A") == 0) return "FWDPB30.bin";
    static char name[64];
    snprintf(name, sizeof name, "FW%s.bin", model);
    return name;
}

/* Camera clock: "clock_base" seconds (calendar fields as UTC) at host time "clock_host". */
static void camera_time(const state_t *st, char *out, size_t len)
{
    time_t now = time(NULL);
    long long base = st_getll(st, "clock_base", -1);
    time_t t;
    if (base < 0) {
        struct tm lt;
        localtime_r(&now, &lt);
        t = timegm(&lt);
    } else {
        t = (time_t)(base + (now - st_getll(st, "clock_host", now)));
    }
    struct tm g;
    gmtime_r(&t, &g);
    snprintf(out, len, "%04d%02d%02d%02d%02d%02d", g.tm_year + 1900, g.tm_mon + 1, g.tm_mday,
             g.tm_hour, g.tm_min, g.tm_sec);
}
static int set_clock(state_t *st, const unsigned char *b, size_t n)
{
    char s[15];
    if (n < 14) return 0;
    for (int i = 0; i < 14; i++) { if (b[i] < '0' || b[i] > '9') return 0; s[i] = b[i]; }
    s[14] = 0;
    struct tm t = { 0 };
    if (sscanf(s, "%4d%2d%2d%2d%2d%2d", &t.tm_year, &t.tm_mon, &t.tm_mday, &t.tm_hour, &t.tm_min, &t.tm_sec) != 6) return 0;
    if (t.tm_mon < 1 || t.tm_mon > 12 || t.tm_mday < 1 || t.tm_mday > 31 || t.tm_hour > 23 || t.tm_min > 59 || t.tm_sec > 59) return 0;
    t.tm_year -= 1900;
    t.tm_mon -= 1;
    st_seti(st, "clock_base", (long long)timegm(&t));
    st_seti(st, "clock_host", (long long)time(NULL));
    return 1;
}
static int valid_zone(const unsigned char *b, size_t n)
{
    return n == 6 && (b[0] == '+' || b[0] == '-') && b[1] >= '0' && b[1] <= '9' && b[2] >= '0' && b[2] <= '9'
        && b[3] == ':' && b[4] >= '0' && b[4] <= '5' && b[5] >= '0' && b[5] <= '9';
}
static size_t text_len(const unsigned char *b, size_t n)
{
    size_t k = 0;
    while (k < n && b[k]) k++;
    return k;
}

/* Numeric settings of command set 4 (read back as last written). */
static int is_setting(unsigned char c)
{
    static const unsigned char cmds[] = {
        0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x07, 0x09, 0x0c, 0x0d, 0x12, 0x18, 0x19, 0x24, 0x25,
        0x27, 0x28, 0x29, 0x2a, 0x2b, 0x2c, 0x2e, 0x2f, 0x30, 0x31, 0x70, 0x73, 0x75, 0x76
    };
    for (size_t i = 0; i < sizeof cmds; i++) if (cmds[i] == c) return 1;
    return 0;
}
/* Text fields: command → state key, and whether replies carry a two-digit length prefix. */
static const char *text_key(unsigned char c, int *prefixed)
{
    *prefixed = 0;
    switch (c) {
    case 0x08: return "label";
    case 0x1f: *prefixed = 1; return "category";
    case 0x20: return "userid";
    case 0x71: return "sta_ssid";
    case 0x72: return "sta_pwd";
    case 0x74: return "sta_ip";
    default: return NULL;
    }
}

static int do_set(const char *dir, state_t *st, unsigned char c, const unsigned char *b, size_t n)
{
    char key[16];
    int prefixed;
    const char *tk;
    if (is_setting(c)) {
        if (n < 4) return 0;
        int v = b[0] | (b[1] << 8) | (b[2] << 16) | ((int)b[3] << 24);
        snprintf(key, sizeof key, "s.%02x", c);
        st_seti(st, key, v);
        return 1;
    }
    if ((tk = text_key(c, &prefixed)) != NULL) {
        st_set_text(st, tk, b, text_len(b, n));
        return 1;
    }
    switch (c) {
    case 0x0b: /* date and time "yyyyMMddHHmmss" */
        return set_clock(st, b, n);
    case 0x1e: /* time zone "+05:30" */
        if (!valid_zone(b, text_len(b, n))) return 0;
        st_set_text(st, "zone", b, 6);
        return 1;
    case 0x10: /* backup status */
        if (n < 1) return 0;
        st_seti(st, "backup_status", b[0]);
        return 1;
    case 0x46: /* format: 0 complete, 1 quick; both erase the files */
        if (!unlocked_or_checked(st)) return 0;
        erase_disk(dir);
        st_seti(st, "formats", st_geti(st, "formats", 0) + 1);
        st_seti(st, "format_done_at", now_ms() + FORMAT_MS);
        power_cycle(st);
        return 1;
    case 0x47: /* reset settings (the host reboots the camera afterwards) */
        if (!unlocked_or_checked(st)) return 0;
        factory_settings(st);
        st_seti(st, "resets", st_geti(st, "resets", 0) + 1);
        return 1;
    case 0x48: /* factory reset: settings, texts, password, storage */
        factory_settings(st);
        st_set(st, "label", ""); st_set(st, "category", ""); st_set(st, "userid", "");
        st_set(st, "sta_ssid", ""); st_set(st, "sta_pwd", ""); st_set(st, "sta_ip", "");
        st_set(st, "password", "");
        st_seti(st, "locked", 0); st_seti(st, "hidden", 0); st_seti(st, "readonly", 0);
        erase_disk(dir);
        st_seti(st, "factory_resets", st_geti(st, "factory_resets", 0) + 1);
        st_seti(st, "format_done_at", now_ms() + FORMAT_MS);
        power_cycle(st);
        return 1;
    case 0x49: /* reboot */
        st_seti(st, "reboots", st_geti(st, "reboots", 0) + 1);
        power_cycle(st);
        return 1;
    case 0x4a: /* find device (beep/blink) */
        st_seti(st, "finds", st_geti(st, "finds", 0) + 1);
        return 1;
    case 0x4d: { /* firmware upgrade from the image on the drive */
        char img[1200];
        snprintf(img, sizeof img, "%s/disk/%s", dir, bin_name(st_get(st, "model", "")));
        struct stat sb;
        if (stat(img, &sb) == 0 && S_ISREG(sb.st_mode)) {
            st_seti(st, "upgrades", st_geti(st, "upgrades", 0) + 1);
            st_seti(st, "upgrade_size", (long long)sb.st_size);
            unlink(img);
        }
        power_cycle(st);
        return 1;
    }
    case 0x64: /* lock with a new password / unlock with the current one */
        if (n < 1) return 0;
        if (!st_geti(st, "locked", 0)) {
            st_set_text(st, "password", b, n);
            st_seti(st, "locked", 1); st_seti(st, "hidden", 1); st_seti(st, "readonly", 1);
        } else {
            if (!same_password(st, b, n)) return 0;
            st_set(st, "password", "");
            st_seti(st, "locked", 0); st_seti(st, "hidden", 0); st_seti(st, "readonly", 0);
        }
        st_seti(st, "pwdcheck", 0);
        reenumerate(st, REENUM_MS);
        return 1;
    case 0x65: { /* password check: all zeros clears it, else 1 right / 2 wrong */
        size_t k = 0;
        while (k < n && b[k] == 0) k++;
        if (k == n) st_seti(st, "pwdcheck", 0);
        else st_seti(st, "pwdcheck", st_geti(st, "locked", 0) && same_password(st, b, n) ? 1 : 2);
        return 1;
    }
    case 0x66: /* new password, after a passed check */
        if (!st_geti(st, "locked", 0) || st_geti(st, "pwdcheck", 0) != 1 || n < 1) return 0;
        st_set_text(st, "password", b, n);
        st_seti(st, "pwdcheck", 0);
        return 1;
    case 0x67: /* hidden storage: 0 show, 1 hide */
        if (n < 4 || !unlocked_or_checked(st)) return 0;
        st_seti(st, "hidden", b[0] ? 1 : 0);
        reenumerate(st, REENUM_MS);
        return 1;
    case 0x68: /* lift read-only */
        if (!unlocked_or_checked(st)) return 0;
        st_seti(st, "readonly", 0);
        reenumerate(st, REENUM_MS);
        return 1;
    case 0xE1: /* webcam mode */
        if (n < 1 || b[0] != 1) return 0;
        st_seti(st, "webcam", 1);
        st_seti(st, "boot", st_geti(st, "boot", 0) + 1);
        return 1;
    default:
        return 0;
    }
}

static void put_int(unsigned char *out, size_t n, long v)
{
    unsigned char b[4] = { (unsigned char)v, (unsigned char)(v >> 8), (unsigned char)(v >> 16), (unsigned char)(v >> 24) };
    memcpy(out, b, n < 4 ? n : 4);
}
static void put_text(unsigned char *out, size_t n, const char *s)
{
    if (n == 0) return;
    size_t k = strlen(s);
    if (k > n - 1) k = n - 1;
    memcpy(out, s, k);
    out[k] = 0;
}

static int do_get(const state_t *st, unsigned char c, unsigned char *out, size_t n)
{
    char key[16], text[600];
    unsigned char raw[300];
    int prefixed;
    const char *tk;
    memset(out, 0, n);
    if (is_setting(c)) {
        snprintf(key, sizeof key, "s.%02x", c);
        put_int(out, n, st_geti(st, key, 0));
        return 1;
    }
    if ((tk = text_key(c, &prefixed)) != NULL || c == 0x1e) {
        size_t k;
        if (c == 0x1e) {
            k = st_get_text(st, "zone", raw, sizeof raw - 1);
            if (k == 0) { memcpy(raw, "+00:00", 6); k = 6; }
            prefixed = 1;
        } else {
            k = st_get_text(st, tk, raw, sizeof raw - 1);
        }
        raw[k] = 0;
        if (prefixed && k > 0) snprintf(text, sizeof text, "%02zu%s", k, (char *)raw);
        else snprintf(text, sizeof text, "%s", (char *)raw);
        put_text(out, n, text);
        return 1;
    }
    switch (c) {
    case 0x0b:
        camera_time(st, text, sizeof text);
        put_text(out, n, text);
        return 1;
    case 0x0e: /* information: MODEL-VERSION-UUID */
        snprintf(text, sizeof text, "%s-%s-%s", st_get(st, "model", ""), st_get(st, "version", ""), st_get(st, "uuid", ""));
        put_text(out, n, text);
        return 1;
    case 0x0f: put_int(out, n, st_geti(st, "charging", 1)); return 1;
    case 0x10: if (n) out[0] = (unsigned char)st_geti(st, "backup_status", 0); return 1;
    case 0x11: put_text(out, n, st_get(st, "version", "")); return 1;
    case 0x1d: put_int(out, n, st_geti(st, "battery", 100)); return 1;
    case 0x46: if (n) out[0] = now_ms() >= st_getll(st, "format_done_at", 0) ? 3 : 1; return 1;
    case 0x64: put_int(out, n, st_geti(st, "locked", 0)); return 1;
    case 0x65: if (n) out[0] = (unsigned char)st_geti(st, "pwdcheck", 0); return 1;
    case 0x67: put_int(out, n, st_geti(st, "hidden", 0)); return 1;
    case 0x68: put_int(out, n, st_geti(st, "readonly", 0)); return 1;
    case 0xE1: put_int(out, n, st_geti(st, "webcam", 0)); return 1;
    default: return 0;
    }
}

/* ---- exported functions (C# bool = 4-byte int) ---- */
int NvUSB_ConnectIsAvailable(int iDevice)
{
    char dir[1024];
    state_t st;
    if (!camera_dir(iDevice, dir, sizeof dir)) return 0;
    int fd = lock_camera(dir);
    int ok = st_load(dir, &st) && present(&st) && link_open[iDevice] && link_boot[iDevice] == st_geti(&st, "boot", 0);
    unlock_camera(fd);
    return ok;
}

int NvUSB_ConnectToDevice(int iDevice)
{
    char dir[1024];
    state_t st;
    if (!camera_dir(iDevice, dir, sizeof dir)) return 0;
    int fd = lock_camera(dir);
    int ok = st_load(dir, &st) && present(&st);
    if (ok) { link_open[iDevice] = 1; link_boot[iDevice] = st_geti(&st, "boot", 0); }
    unlock_camera(fd);
    return ok;
}

int NvUSB_GetFirstAvailableDevice(void)
{
    char dir[1024];
    state_t st;
    for (int d = 4; d <= 26; d++) {
        if (!camera_dir(d, dir, sizeof dir)) return -1;
        int fd = lock_camera(dir);
        int ok = st_load(dir, &st) && present(&st);
        unlock_camera(fd);
        if (ok) return d;
    }
    return -1;
}

static int vendor_cmd(int iDevice, unsigned char iCmd, void *pData, unsigned int nBytes, int set)
{
    char dir[1024];
    state_t st;
    if (!camera_dir(iDevice, dir, sizeof dir) || (!pData && nBytes)) return 0;
    int fd = lock_camera(dir);
    int ok = st_load(dir, &st) && present(&st) && link_open[iDevice] && link_boot[iDevice] == st_geti(&st, "boot", 0);
    if (ok) {
        if (set) {
            ok = do_set(dir, &st, iCmd, (const unsigned char *)pData, nBytes);
            if (ok) st_save(dir, &st);
        } else {
            ok = do_get(&st, iCmd, (unsigned char *)pData, nBytes);
        }
    }
    unlock_camera(fd);
    return ok;
}

int NvUSB_VenderCmd_GetData(int iDevice, unsigned char iCmd, void *pData, unsigned int nBytes)
{
    return vendor_cmd(iDevice, iCmd, pData, nBytes, 0);
}

int NvUSB_VenderCmd_SetData(int iDevice, unsigned char iCmd, void *pData, unsigned int nBytes)
{
    return vendor_cmd(iDevice, iCmd, pData, nBytes, 1);
}
