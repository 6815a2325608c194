/* Stands in for the Windows DLLs belmeto's Winapi imports to reach the writer: hid.dll (HidD_*,
   HidP_*), setupapi.dll (SetupDi*), kernel32.dll (CreateFile, ReadFile, WriteFile, CloseHandle) and
   user32.dll (LockWindowUpdate). The HID interfaces are the simulated writer's (writer.c). */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include "writer.h"

typedef struct { unsigned d1; unsigned short d2, d3; unsigned char d4[8]; } GUID;
typedef struct { int cbSize; GUID guid; int flags; intptr_t reserved; } IFACE_DATA; /* SP_DEVICE_INTERFACE_DATA */
typedef struct { int size; unsigned short vid, pid, version; } ATTRIBUTES;          /* HIDD_ATTRIBUTES */
typedef struct { short usage, usagePage, inLen, outLen, featureLen, reserved[17], counts[10]; } CAPS; /* HIDP_CAPS */

#define HIDP_STATUS_SUCCESS 0x00110000
#define HANDLE0 0x100 /* the handle of interface i is HANDLE0 + i */
static char devinfo;  /* the device information set */

static char *path(int i, char *buf)
{
    unsigned short vid, pid;
    sim_ids(i, &vid, &pid);
    sprintf(buf, "\\\\?\\hid#vid_%04x&pid_%04x#writer", vid, pid);
    return buf;
}

static int dev(intptr_t h) { return h >= HANDLE0 && sim_present(h - HANDLE0) ? h - HANDLE0 : -1; }

void HidD_GetHidGuid(GUID *g)
{
    static const GUID hid = { 0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
    *g = hid;
}

int HidD_GetAttributes(int h, ATTRIBUTES *a)
{
    int i = dev(h);
    if (i < 0) return 0;
    sim_ids(i, &a->vid, &a->pid);
    a->version = 0x0100;
    return 1;
}

int HidD_GetPreparsedData(int h, int *preparsed)
{
    if (dev(h) < 0) return 0;
    *preparsed = h;
    return 1;
}

int HidD_FreePreparsedData(int preparsed) { return dev(preparsed) >= 0; }

int HidP_GetCaps(int preparsed, CAPS *c)
{
    memset(c, 0, sizeof *c);
    c->usagePage = (short)0xFF00;
    c->usage = 1;
    c->inLen = c->outLen = 65;
    return HIDP_STATUS_SUCCESS;
}

int HidP_GetValueCaps(int type, unsigned char *caps, short *len, int preparsed) { *len = 0; return HIDP_STATUS_SUCCESS; }

void *SetupDiGetClassDevs(GUID *g, int enumerator, void *parent, int flags) { return &devinfo; }

int SetupDiEnumDeviceInterfaces(void *set, void *info, GUID *g, unsigned n, IFACE_DATA *d)
{
    int i = sim_nth(n);
    if (set != &devinfo || i < 0) return 0;
    d->guid = *g;
    d->flags = 1; /* SPINT_ACTIVE */
    d->reserved = i;
    return 1;
}

/* Fills the device path as a NUL-terminated char string at offset 4 of detail. */
int SetupDiGetDeviceInterfaceDetail(void *set, IFACE_DATA *d, char *detail, int size, int *required, void *info)
{
    char p[64];
    int need;
    if (set != &devinfo || !sim_present(d->reserved)) return 0;
    need = 4 + strlen(path(d->reserved, p)) + 1;
    *required = need;
    if (!detail || size < need) return 0;
    strcpy(detail + 4, p);
    return 1;
}

int SetupDiDestroyDeviceInfoList(void *set) { return set == &devinfo; }

int CreateFile(const char *name, unsigned access, unsigned share, int security, int disposition, int flags, int templ)
{
    char p[64];
    for (int n = 0, i; (i = sim_nth(n)) >= 0; n++) if (!strcmp(name, path(i, p))) return HANDLE0 + i;
    return -1;
}

/* A 65-byte report: byte 0 the report ID, then the 64-byte request. */
int WriteFile(intptr_t h, const unsigned char *buf, int n, unsigned *written, void *overlapped)
{
    int i = dev(h);
    if (i < 0 || n < 65 || !sim_write(i, buf + 1)) return 0;
    *written = n;
    return 1;
}

int ReadFile(intptr_t h, unsigned char *buf, int n, unsigned *read, void *overlapped)
{
    int i = dev(h);
    if (i < 0 || n < 65 || !sim_read(i, buf + 1)) return 0;
    buf[0] = 0;
    *read = 65;
    return 1;
}

int CloseHandle(int h) { return dev(h) >= 0; }

/* There is no window freezing on X11. */
int LockWindowUpdate(void *hwnd) { return 1; }
