/* Stands in for the USB writer (the MCU programmer) that hidapi.dll and the Windows HID API reach: a
   simulated device that takes a 64-byte request and queues a 64-byte reply, both framed as belmeto's
   Usb.UsbSetProtocol / UsbCheckProtocol define. Its data lives in process memory.
   Settings: WRITER_VID, WRITER_PID (0x.. hex or decimal; default 0x1209 / 0x0010), WRITER_ABSENT=1
   (no device; read again at every call, so a running test can flip it). */
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include "writer.h"

enum { /* belmeto Global.CMD_*; 0x0A-0x0E (and 0x03) are boot-loader commands */
    CMD_READ_VERSION = 0x02, CMD_SEND_MCUTYPE = 0x20, CMD_DOWNLOAD_OPTION1, CMD_DOWNLOAD_DATA,
    CMD_DOWNLOAD_CONFIG, CMD_DOWNLOAD_EEDATA, CMD_DOWNLOAD_BOOTROM, CMD_DOWNLOAD_VERIFY,
    CMD_DOWNLOAD_ENCRYPT_FILE, CMD_DOWNLOAD_ENCRYPT_VERIFY, CMD_READ_DATA = 0x30, CMD_READ_CONFIG,
    CMD_READ_EEDATA, CMD_READ_BOOTROM, CMD_READ_MCUINFO, CMD_END_WORK
};

/* The interfaces the writer can present. layout picks the version reply its callers read. */
static struct iface { unsigned short vid, pid; int layout; } ifs[] = {
    { 0x1209, 0x0010, 0 }, /* the writer running its application (WRITER_VID / WRITER_PID) */
    { 0x1209, 0x0011, 1 }, /* boot loader of FormUpdate_Writer8 */
    { 0x1209, 0x0021, 1 }, /* boot loader of FormUpdate_Writer8Pro */
    { 0x1209, 0x0101, 0 }, /* boot loader of FormUpdate_Lite */
};
#define NIF (int)(sizeof ifs / sizeof ifs[0])

static struct {
    unsigned short boot;        /* 0: the application runs; else the PID of the boot loader presented */
    unsigned id, hw;            /* writer ID, hardware version */
    unsigned char app[4], bootver[4]; /* date word (little-endian), minor, major */
    unsigned char reply[NIF][64];
    int pending[NIF];
} sim = { 0, 12345678, 2, { 0x16, 0x22, 5, 1 }, { 0x76, 0x21, 0, 1 } }; /* V1.05-230615, V1.00-230110 */

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t once = PTHREAD_ONCE_INIT;

static unsigned env(const char *name, unsigned def)
{
    const char *s = getenv(name);
    return s && *s ? (unsigned)strtoul(s, NULL, 0) : def;
}

static void setup(void) { ifs[0].vid = env("WRITER_VID", 0x1209); ifs[0].pid = env("WRITER_PID", 0x0010); }

int sim_present(int i)
{
    pthread_once(&once, setup);
    if (i < 0 || i >= NIF || env("WRITER_ABSENT", 0)) return 0;
    return i == 0 ? !sim.boot : ifs[i].pid == sim.boot;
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

static void put32(unsigned char *r, unsigned v) { r[0] = v; r[1] = v >> 8; r[2] = v >> 16; r[3] = v >> 24; }

/* Status reply: byte 1, byte 2. Acknowledge is 0, 2. */
static int status(unsigned char *r, int b1, int b2) { r[1] = b1; r[2] = b2; return 3; }

/* Version reply, count 30, command echoed in byte 1, 32-bit values little-endian.
   Layout 0 (Run.SendReadVersionCmd, FormUpdate_Lite): ID 2..5, boot version 18..21,
   application version 22..25, hardware version 26..29.
   Layout 1 (FormUpdate_Writer8 / _Writer8Pro boot loaders): ID 14..17, hardware version 18..21,
   boot version 22..25, application version 26..29. */
static int version(int i, unsigned char *r)
{
    r[1] = CMD_READ_VERSION;
    if (ifs[i].layout) {
        put32(r + 14, sim.id); put32(r + 18, sim.hw); memcpy(r + 22, sim.bootver, 4); memcpy(r + 26, sim.app, 4);
    } else {
        put32(r + 2, sim.id); memcpy(r + 18, sim.bootver, 4); memcpy(r + 22, sim.app, 4); put32(r + 26, sim.hw);
    }
    return 30;
}

/* Answers the decoded request p (p[0] = count, p[1] = command) arriving on interface i into r
   (zeroed). Returns the count of a reply to frame, or 0 to send r as it is (raw data). */
static int handle(int i, const unsigned char *p, unsigned char *r)
{
    switch (p[1]) {
    case CMD_READ_VERSION: return version(i, r);
    default: return status(r, 0, 2);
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
