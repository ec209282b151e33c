/*
 * Stand-in for Windows' kernel32, for Room under Mono on Linux.
 * Not Windows' library: it holds only GetPrivateProfileString, the one function of kernel32
 * that Room reaches (Config.GetConfig, DllImport "kernel32"). Built by Room.csproj into
 * libkernel32.so beside Room.exe, where Mono's DllImport finds it.
 *
 * It reads an .ini file: finds [section] and key=value (names compared without case,
 * blanks around them dropped), copies the value, or the default where there is none,
 * into the buffer cut to size - 1, and returns the length copied.
 * A backslash in the path is read as '/'.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
    return s;
}

static int copy_out(const char *value, char *buf, int size)
{
    int n;
    if (buf == NULL || size <= 0) return 0;
    n = (int)strlen(value);
    if (n > size - 1) n = size - 1;
    memcpy(buf, value, n);
    buf[n] = '\0';
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buf, int size, const char *path)
{
    char name[4096], line[4096], *p, *eq;
    int in_section = 0;
    FILE *f;

    snprintf(name, sizeof name, "%s", path ? path : "");
    for (p = name; *p; p++)
        if (*p == '\\') *p = '/';

    f = fopen(name, "r");
    if (f != NULL && section != NULL && key != NULL)
    {
        while (fgets(line, sizeof line, f) != NULL)
        {
            p = trim(line);
            if (*p == '[')
            {
                eq = strchr(p, ']');
                if (eq != NULL) *eq = '\0';
                in_section = strcasecmp(trim(p + 1), section) == 0;
                continue;
            }
            if (!in_section || (eq = strchr(p, '=')) == NULL) continue;
            *eq = '\0';
            if (strcasecmp(trim(p), key) == 0)
            {
                fclose(f);
                return copy_out(trim(eq + 1), buf, size);
            }
        }
    }
    if (f != NULL) fclose(f);
    return copy_out(def ? def : "", buf, size);
}
