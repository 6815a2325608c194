/* Stands in for kernel32's GetPrivateProfileString / WritePrivateProfileString (ANSI), as belmeto's
   FileAssist imports them from "kernel32": INI reads and writes on the given path, `\` read as `/`
   (a relative path is relative to the current directory). Names compare case-insensitively. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static FILE *open_ini(const char *path, const char *mode)
{
    char p[strlen(path) + 1];
    for (int i = 0; (p[i] = path[i] == '\\' ? '/' : path[i]); i++) ;
    return fopen(p, mode);
}

/* Splits the file into lines in *buf (a '\r' stays on its line); returns the count. */
static int load(const char *path, char **buf, char ***lines)
{
    FILE *f = open_ini(path, "rb");
    long len;
    int n = 0;
    *buf = NULL;
    *lines = NULL;
    if (!f) return 0;
    fseek(f, 0, SEEK_END);
    len = ftell(f);
    rewind(f);
    *buf = malloc(len + 1);
    len = fread(*buf, 1, len, f);
    (*buf)[len] = 0;
    fclose(f);
    *lines = malloc((len + 1) * sizeof(char *));
    for (char *s = *buf; *s; n++) {
        (*lines)[n] = s;
        s += strcspn(s, "\n");
        if (*s) *s++ = 0;
    }
    return n;
}

static char *trim(char *s)
{
    char *e = s + strlen(s);
    while (isspace((unsigned char)*s)) s++;
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Kind of a line, parsed in tmp: 'S' [name], 'K' name=value, 'C' other text, 0 blank. */
static int kind(const char *line, char *tmp, char **name, char **val)
{
    char *s = trim(strcpy(tmp, line)), *e;
    if (*s == '[' && (e = strchr(s, ']'))) { *e = 0; *name = trim(s + 1); return 'S'; }
    if (!*s) return 0;
    if (*s == ';' || !(e = strchr(s, '='))) return 'C';
    *e = 0;
    *name = trim(s);
    *val = trim(e + 1);
    return 'K';
}

static int copy(char *ret, int size, const char *s)
{
    int n = strlen(s);
    if (n > size - 1) n = size - 1;
    memcpy(ret, s, n);
    ret[n] = 0;
    return n;
}

/* section NULL: the section names, key NULL: the section's key names, each NUL-terminated, the
   list ending in a second NUL; else the value or def. Returns the count copied without the last NUL. */
int GetPrivateProfileString(const char *sec, const char *key, const char *def, char *ret, int size, const char *path)
{
    char *buf, **lines, *name, *val;
    int n = load(path, &buf, &lines), in = 0, len = 0, found = 0;
    if (size < 2) return 0;
    for (int i = 0; i < n && !found; i++) {
        char tmp[strlen(lines[i]) + 1];
        int k = kind(lines[i], tmp, &name, &val);
        if (k == 'S') in = sec && !strcasecmp(name, sec);
        if ((k == 'S' && !sec) || (k == 'K' && in && !key)) {
            if (len < size - 1) len += copy(ret + len, size - 1 - len, name) + 1;
        } else if (k == 'K' && in && !strcasecmp(name, key)) found = 1, len = copy(ret, size, val);
    }
    if (!sec || !key) {
        if (len > size - 2) len = size - 2;
        ret[len] = ret[len + 1] = 0;
    } else if (!found) len = copy(ret, size, def ? def : "");
    free(lines);
    free(buf);
    return len;
}

/* Sets key=val in section (added at its end, or with a new section at the end of the file);
   val NULL deletes the key, key NULL the section. */
int WritePrivateProfileString(const char *sec, const char *key, const char *val, const char *path)
{
    char *buf, **lines, *name, *v;
    int n = load(path, &buf, &lines), hs = -1, se = n, last = -1, kl = -1, in = 0;
    const char *eol = n && strchr(lines[0], '\r') ? "\r\n" : "\n";
    FILE *f;
    for (int i = 0; i < n; i++) {
        char tmp[strlen(lines[i]) + 1];
        int k = kind(lines[i], tmp, &name, &v);
        if (k == 'S') {
            if (hs >= 0 && se == n) se = i;
            if ((in = hs < 0 && !strcasecmp(name, sec))) hs = i;
        }
        if (in && k) last = i;
        if (in && k == 'K' && key && kl < 0 && !strcasecmp(name, key)) kl = i;
    }
    if ((f = open_ini(path, "wb"))) {
        for (int i = 0; i < n; i++) {
            if (key ? i != kl : hs < 0 || i < hs || i >= se) fprintf(f, "%s\n", lines[i]);
            else if (key && val) fprintf(f, "%s=%s%s", key, val, eol);
            if (i == last && kl < 0 && key && val) fprintf(f, "%s=%s%s", key, val, eol);
        }
        if (hs < 0 && key && val) fprintf(f, "[%s]%s%s=%s%s", sec, eol, key, val, eol);
        fclose(f);
    }
    free(lines);
    free(buf);
    return f != NULL;
}
