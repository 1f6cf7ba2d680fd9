/* Stand-in for the two kernel32 profile calls that Program.cs imports, for running it under Mono
   on Linux as a preloaded library (LD_PRELOAD), on INI files of [section] and key=value lines. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* The whole file as a string; a missing file reads as empty. */
static char *load(const char *path) {
    FILE *f = fopen(path, "rb");
    long n = 0;
    char *t;
    if (f && !fseek(f, 0, SEEK_END)) n = ftell(f), rewind(f);
    t = calloc(n + 1, 1);
    if (f) fread(t, 1, n, f), fclose(f);
    return t;
}

static void trim(char **b, char **e) {
    while (*b < *e && isspace((unsigned char)**b)) ++*b;
    while (*e > *b && isspace((unsigned char)(*e)[-1])) --*e;
}

static int same(char *b, char *e, const char *name) {
    trim(&b, &e);
    return e - b == (long)strlen(name) && !strncasecmp(b, name, e - b);
}

/* 2: the section holds the key, whose line runs from *at to *end. 1: the section lacks it, and
   *at is where its line goes. 0: no such section, and *at is the end of the text. */
static int find(char *t, const char *section, const char *key, char **at, char **end) {
    int found = 0, in = 0;
    char *p = t, *e, *next, *r, *c;
    for (; *p; p = next) {
        e = p + strcspn(p, "\r\n");
        next = e + (*e == '\r');
        next += *next == '\n';
        r = p + strspn(p, " \t");
        if (*r == '[') {
            in = (c = memchr(r, ']', e - r)) && same(r + 1, c, section);
            if (in) found = 1, *at = next;
        } else if (in) {
            if ((c = memchr(p, '=', e - p)) && same(p, c, key)) return *at = p, *end = e, 2;
            if (r < e) *at = next;
        }
    }
    if (!found) *at = p;
    return found;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path) {
    char *t = load(path), *at, *end;
    int found = find(t, section, key, &at, &end);
    FILE *f = fopen(path, "wb");
    if (!f) return free(t), 0;
    fwrite(t, 1, at - t, f);
    if (found < 2 && at > t && at[-1] != '\n') fputc('\n', f);
    if (!found) fprintf(f, "[%s]\n", section);
    fprintf(f, found == 2 ? "%s=%s" : "%s=%s\n", key, value);
    fputs(found == 2 ? end : at, f);
    free(t);
    return fclose(f) == 0;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buffer, int size, const char *path) {
    char *t = load(path), *at, *end, *v = (char *)def;
    int n;
    if (find(t, section, key, &at, &end) == 2) v = memchr(at, '=', end - at) + 1, trim(&v, &end);
    else end = v + strlen(v);
    n = end - v < size ? end - v : size - 1;
    memcpy(buffer, v, n);
    buffer[n] = 0;
    free(t);
    return n;
}
