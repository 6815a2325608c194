/* Stands in for the USB writer hardware: internal API of the simulated writer (writer.c), called by
   the DLL stand-ins hidapi.c (hidapi.dll) and winapi.c (hid.dll, setupapi.dll, kernel32.dll). */
#ifndef WRITER_H
#define WRITER_H

/* Interfaces are table indexes; only present ones may be opened or talked to. */
int sim_nth(int n);                       /* index of the n-th present interface, -1 past the last */
int sim_find(unsigned vid, unsigned pid); /* index of the present interface with these IDs, or -1 */
int sim_present(int i);
void sim_ids(int i, unsigned short *vid, unsigned short *pid);
int sim_write(int i, const unsigned char *req); /* takes a 64-byte request, queues the reply; 0 if absent */
int sim_read(int i, unsigned char *rep);        /* 1 and the 64-byte reply when one is pending */

#endif
