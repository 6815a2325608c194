/* Stands in for hidapi.dll as TALDAREN.USBHid.Core's NativeMethods imports it (cdecl): one device
   open at a time, found by VID/PID among the simulated writer's interfaces (writer.c). */
#include <string.h>
#include "writer.h"

static int cur = -1, nonblock;

int hid_init(void) { return 0; }
int hid_exit(void) { return 0; }

int OpenHid(unsigned short vid, unsigned short pid) { return (cur = sim_find(vid, pid)) < 0 ? -1 : 0; }

/* data[0] is the report ID, the 64-byte request follows. */
int WriteHid(const unsigned char *data, unsigned length)
{
    return length >= 65 && sim_write(cur, data + 1) ? (int)length : -1;
}

int ReadHid(unsigned char *data, unsigned length)
{
    unsigned char r[64];
    if (!sim_present(cur)) return -1;
    if (!sim_read(cur, r)) return nonblock ? 0 : -1;
    if (length > 64) length = 64;
    memcpy(data, r, length);
    return length;
}

int SetNonblockingHid(int nonblocking) { nonblock = nonblocking; return 0; }
int IsConnected(unsigned short vid, unsigned short pid) { return sim_find(vid, pid) < 0 ? -1 : 0; }
void CloseHid(void) { cur = -1; }
