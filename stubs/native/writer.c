/* Stands in for the USB writer (the MCU programmer) that hidapi.dll and the Windows HID API reach: a
   simulated device that takes a 64-byte request and queues a 64-byte reply, both framed as belmeto's
   Usb.UsbSetProtocol / UsbCheckProtocol define. Its data lives in process memory: what a download
   sends is kept and read back, and the boot loaders' flash keeps the pages the update dialogs write.
   Settings (read at every call, so a running test can change them): WRITER_VID, WRITER_PID (0x.. hex
   or decimal; default 0x1209 / 0x0010), WRITER_ABSENT=1 (no device), WRITER_BOOT=1 (the boot loaders
   present alongside), WRITER_APP (application version, the four stamp bytes little-endian; default
   0x0102232D = " V1.02-240315"), WRITER_HW (hardware version; default 2), WRITER_CHIP=none|wrong (the
   MCU-type reply), WRITER_NACK=<command> (requests of that command are refused). */
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include "writer.h"

enum { /* belmeto Global.CMD_*; 0x03 and 0x0A-0x0E are the boot loaders' commands */
    CMD_READ_VERSION = 0x02, CMD_SEND_MCUTYPE = 0x20, CMD_DOWNLOAD_OPTION1, CMD_DOWNLOAD_DATA,
    CMD_DOWNLOAD_CONFIG, CMD_DOWNLOAD_EEDATA, CMD_DOWNLOAD_BOOTROM, CMD_DOWNLOAD_VERIFY,
    CMD_DOWNLOAD_ENCRYPT_FILE, CMD_DOWNLOAD_ENCRYPT_VERIFY, CMD_READ_DATA = 0x30, CMD_READ_CONFIG,
    CMD_READ_EEDATA, CMD_READ_BOOTROM, CMD_READ_MCUINFO, CMD_END_WORK,
    BOOT_ERASE = 0x0A, BOOT_WRITE, BOOT_COMMIT, BOOT_VERIFY, BOOT_UNLOCK
};

/* The interfaces the writer can present. layout picks the version reply its callers read; from
   hardware version type2 on, a boot loader's verify carries GetCRC16L_1021_FFFF_0000_Type2. */
static struct iface { unsigned short vid, pid; int layout, type2; } ifs[] = {
    { 0x1209, 0x0010, 0, 0 }, /* the writer running its application (WRITER_VID / WRITER_PID) */
    { 0x1209, 0x0011, 1, 2 }, /* boot loader of FormUpdate_Writer8 */
    { 0x1209, 0x0021, 1, 0 }, /* boot loader of FormUpdate_Writer8Pro */
    { 0x1209, 0x0101, 0, 2 }, /* boot loader of FormUpdate_Lite */
};
#define NIF (int)(sizeof ifs / sizeof ifs[0])

enum { ROM, CFG, EE, BOOT, ECFG, NMEM, MEMSIZE = 1 << 16, PAGE = 2048 };

static struct {
    unsigned char mem[NMEM][MEMSIZE]; /* downloaded areas, 0xFF where nothing was sent */
    unsigned romlen, bootlen, count;  /* from the offline info */
    unsigned char chip[4];            /* series and type of the downloaded MCU */
    int known, ended;                 /* known: a download named the MCU; ended: see sim_ended */
    unsigned char seen[9];            /* stamp of the last encrypted file taken for this writer */
    unsigned char flash[256 * PAGE], page[PAGE];
    int unlocked;
    unsigned char reply[NIF][64];
    int pending[NIF];
} sim;

static const unsigned id = 12345678;
static const unsigned char bootver[4] = { 0x76, 0x21, 0, 1 }; /* V1.00-230110 */

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t once = PTHREAD_ONCE_INIT;

static unsigned env(const char *name, unsigned def)
{
    const char *s = getenv(name);
    return s && *s ? (unsigned)strtoul(s, NULL, 0) : def;
}

static void setup(void)
{
    ifs[0].vid = env("WRITER_VID", 0x1209);
    ifs[0].pid = env("WRITER_PID", 0x0010);
    memset(sim.mem, 0xFF, sizeof sim.mem);
    memset(sim.flash, 0xFF, sizeof sim.flash);
    memset(sim.page, 0xFF, PAGE);
}

int sim_present(int i)
{
    pthread_once(&once, setup);
    if (i < 0 || i >= NIF || env("WRITER_ABSENT", 0)) return 0;
    return i == 0 || env("WRITER_BOOT", 0);
}

int sim_nth(int n)
{
    for (int i = 0; i < NIF; i++) if (sim_present(i) && n-- == 0) return i;
    return -1;
}

int sim_find(unsigned vid, unsigned pid)
{
    for (int i = 0; i < NIF; i++) if (sim_present(i) && ifs[i].vid == vid && ifs[i].pid == pid) return i;
    return -1;
}

void sim_ids(int i, unsigned short *vid, unsigned short *pid) { *vid = ifs[i].vid; *pid = ifs[i].pid; }

/* For tests: n bytes of the boot loaders' flash from addr; byte 2 of the last end-work request. */
void sim_flash(unsigned char *buf, int addr, int n) { memcpy(buf, sim.flash + addr, n); }
int sim_ended(void) { return sim.ended; }

/* Byte 0 = count n, bytes 1..n-1 XOR'ed with the key in byte 63, byte 62 = n + sum of the plain bytes. */
static void frame(unsigned char *r, int n)
{
    unsigned char key = rand() % 255, sum = n;
    r[0] = n;
    for (int i = 1; i < n; i++) { sum += r[i]; r[i] ^= key; }
    r[62] = sum;
    r[63] = key;
}

static int unframe(unsigned char *p)
{
    unsigned char sum = p[0];
    if (p[0] > 62) return 0;
    for (int i = 1; i < p[0]; i++) { p[i] ^= p[63]; sum += p[i]; }
    return sum == p[62];
}

static unsigned get(const unsigned char *p, int n) { unsigned v = 0; while (n--) v = v << 8 | p[n]; return v; }
static void put(unsigned char *r, unsigned v, int n) { while (n--) { *r++ = v; v >>= 8; } }

/* Global.GetCRC32(seed, list): the register without the final inversion. */
static unsigned crc32(unsigned c, const unsigned char *d, unsigned n)
{
    while (n--) { c ^= *d++; for (int k = 0; k < 8; k++) c = c & 1 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
    return c;
}

/* Global.GetCRC16L_1021_FFFF_0000 from seed 0xFFFF (= _Type2). */
static unsigned crc16(const unsigned char *d, unsigned n)
{
    unsigned c = 0xFFFF;
    while (n--) { c ^= *d++ << 8; for (int k = 0; k < 8; k++) c = (c & 0x8000 ? c << 1 ^ 0x1021 : c << 1) & 0xFFFF; }
    return c;
}

/* Status reply: byte 1, byte 2. Acknowledge is 0, 2; refusal 0, 0. */
static int status(unsigned char *r, int b1, int b2) { r[1] = b1; r[2] = b2; return 3; }
#define ACK(ok) status(r, 0, (ok) ? 2 : 0)

/* Version reply, count 30, command echoed in byte 1, 32-bit values little-endian.
   Layout 0 (Run.SendReadVersionCmd, FormUpdate_Lite): ID 2..5, boot version 18..21,
   application version 22..25, hardware version 26..29.
   Layout 1 (FormUpdate_Writer8 / _Writer8Pro boot loaders): ID 14..17, hardware version 18..21,
   boot version 22..25, application version 26..29. */
static int version(int i, unsigned char *r)
{
    int l = ifs[i].layout;
    r[1] = CMD_READ_VERSION;
    put(r + (l ? 14 : 2), id, 4);
    put(r + (l ? 18 : 26), env("WRITER_HW", 2), 4);
    memcpy(r + (l ? 22 : 18), bootver, 4);
    put(r + (l ? 26 : 22), env("WRITER_APP", 0x0102232D), 4);
    return 30;
}

/* A data chunk of SendCmd.SendDataCmd / SendEncryptFile: offset 2..4, bytes from 5 to the count. */
static int store(int m, const unsigned char *p, unsigned char *r)
{
    unsigned off = get(p + 2, 3), n = p[0] - 5;
    if (off + n > MEMSIZE) return ACK(0);
    if (m == ECFG && off == 0) {
        /* The file's head: stamp and seed 10..18, writer ID 20..23 (0: any writer, no duplicate check). */
        unsigned wid = get(p + 5 + 20, 4);
        if (wid && wid != id) return status(r, 1, 0);
        if (wid && !memcmp(sim.seen, p + 5 + 10, 9)) return status(r, 2, 0);
        memset(sim.mem[ECFG], 0xFF, MEMSIZE);
    }
    memcpy(sim.mem[m] + off, p + 5, n);
    return ACK(1);
}

/* A read of Run: offset 2..4, count 5. The reply is the raw bytes (SendReadDataCmd decodes none). */
static int fetch(int m, const unsigned char *p, unsigned char *r)
{
    unsigned off = get(p + 2, 3);
    for (int k = 0; k < p[5] && k < 64; k++) r[k] = off + k < MEMSIZE ? sim.mem[m][off + k] : 0xFF;
    return 0;
}

/* Answers the decoded request p (p[0] = count, p[1] = command) arriving on interface i into r
   (zeroed). Returns the count of a reply to frame, or 0 to send r as it is (raw data). */
static int handle(int i, const unsigned char *p, unsigned char *r)
{
    unsigned char *m = sim.mem[ROM];
    const char *chip = getenv("WRITER_CHIP");
    unsigned c, a, n;
    if (p[1] == env("WRITER_NACK", 0)) return ACK(0);
    switch (p[1]) {
    case CMD_READ_VERSION: return version(i, r);
    case CMD_SEND_MCUTYPE: /* series 2..3, type 4..5; non-ack byte 2: 0x11 no chip, other wrong chip */
        if (chip && !strcmp(chip, "none")) return status(r, 1, 0x11);
        if ((chip && !strcmp(chip, "wrong")) || (sim.known && memcmp(sim.chip, p + 2, 4))) return status(r, 1, 0x12);
        return ACK(1);
    case CMD_DOWNLOAD_OPTION1: /* SendMcutypeOfflineInfo1: fields 2..57, their CRC-32 in 58..61 */
        if (~crc32(~0u, p + 2, 56) != get(p + 58, 4)) return ACK(0);
        memset(sim.mem, 0xFF, ECFG * MEMSIZE);
        memcpy(sim.chip, p + 2, 4);
        sim.known = 1;
        sim.romlen = get(p + 6, 3);
        sim.count = get(p + 13, 4);
        sim.bootlen = get(p + 25, 2);
        return ACK(1);
    case CMD_DOWNLOAD_DATA: return store(ROM, p, r);
    case CMD_DOWNLOAD_CONFIG: return store(CFG, p, r);
    case CMD_DOWNLOAD_EEDATA: return store(EE, p, r);
    case CMD_DOWNLOAD_BOOTROM: return store(BOOT, p, r);
    case CMD_DOWNLOAD_ENCRYPT_FILE: return store(ECFG, p, r);
    case CMD_DOWNLOAD_VERIFY: /* SendVerifyDownload: lengths 2..8 and 21, CRC-32 registers 9..20 */
        c = crc32(crc32(~0u, m, get(p + 2, 3)), sim.mem[BOOT], sim.bootlen);
        return ACK(c == get(p + 9, 4) && crc32(~0u, sim.mem[CFG], get(p + 5, 2)) == get(p + 13, 4)
            && crc32(~0u, sim.mem[EE], get(p + 7, 2) | p[21] << 16) == get(p + 17, 4));
    case CMD_DOWNLOAD_ENCRYPT_VERIFY: /* length 2..4, CRC-32 register 5..8 */
        if (crc32(~0u, sim.mem[ECFG], get(p + 2, 3)) != get(p + 5, 4)) return ACK(0);
        memcpy(sim.seen, sim.mem[ECFG] + 10, 9);
        return ACK(1);
    case CMD_READ_DATA: return fetch(ROM, p, r);
    case CMD_READ_CONFIG: return fetch(CFG, p, r);
    case CMD_READ_EEDATA: return fetch(EE, p, r);
    case CMD_READ_BOOTROM: return fetch(BOOT, p, r);
    case CMD_READ_MCUINFO: /* echo, ROM CRC-16 2..3, version minor 4 and major 5, writer count 6..7 */
        r[1] = CMD_READ_MCUINFO;
        put(r + 2, crc16(m, sim.romlen), 2);
        put(r + 4, env("WRITER_APP", 0x0102232D) >> 16, 2);
        put(r + 6, sim.count, 2);
        return 8;
    case CMD_END_WORK: sim.ended = p[2]; return ACK(1);
    case BOOT_UNLOCK: sim.unlocked = p[2] == 0x5A; return ACK(1); /* 0x5A before writing, 0xA5 after */
    case BOOT_ERASE:
        if (sim.unlocked) memset(sim.flash + p[2] * PAGE, 0xFF, PAGE);
        return ACK(sim.unlocked);
    case BOOT_WRITE: /* offset in the page 2..3, count 4, bytes from 5 */
        a = get(p + 2, 2);
        if (a + p[4] > PAGE || p[4] + 5 > p[0]) return ACK(0);
        memcpy(sim.page + a, p + 5, p[4]);
        return ACK(1);
    case BOOT_COMMIT:
        if (sim.unlocked) memcpy(sim.flash + p[2] * PAGE, sim.page, PAGE);
        memset(sim.page, 0xFF, PAGE);
        return ACK(sim.unlocked);
    case BOOT_VERIFY: /* address 2..5 (0x08 in byte 5 is the flash base), length 6..9, CRC 10..13 */
        a = get(p + 2, 3);
        n = get(p + 6, 4);
        if (a + n > sizeof sim.flash) return ACK(0);
        c = env("WRITER_HW", 2) >= (unsigned)ifs[i].type2 ? crc16(sim.flash + a, n) : ~crc32(~0u, sim.flash + a, n);
        return ACK(c == get(p + 10, 4));
    default: return ACK(1); /* 0x03 (the Lite's launch) */
    }
}

int sim_write(int i, const unsigned char *req)
{
    unsigned char p[64], r[64] = { 0 };
    int n;
    if (!sim_present(i)) return 0;
    memcpy(p, req, 64);
    pthread_mutex_lock(&lock);
    n = unframe(p) ? handle(i, p, r) : status(r, 0, 0xFF);
    if (n) frame(r, n);
    memcpy(sim.reply[i], r, 64);
    sim.pending[i] = 1;
    pthread_mutex_unlock(&lock);
    return 1;
}

int sim_read(int i, unsigned char *rep)
{
    int ok;
    if (!sim_present(i)) return 0;
    pthread_mutex_lock(&lock);
    if ((ok = sim.pending[i])) memcpy(rep, sim.reply[i], 64);
    sim.pending[i] = 0;
    pthread_mutex_unlock(&lock);
    return ok;
}
