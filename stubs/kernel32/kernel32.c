/*
 * Stand-in for KERNEL32's GetPrivateProfileStringW, the one Win32 call that Ini.IniFile makes,
 * so that the INI reader runs on Linux. The test project builds it as libKERNEL32.DLL.so, where
 * .NET looks for DllImport("KERNEL32.DLL"). It covers only what IniFile asks for: a section and
 * a key given, the file read from disk as single-byte text, names matched case-insensitively,
 * spaces trimmed, one pair of enclosing quotes dropped, the default taken when the section or
 * the key is missing, and the result cut to nSize - 1 characters and NUL-ended.
 */
#include <stdio.h>
#include <string.h>
#include <ctype.h>
#include <stdint.h>

typedef uint16_t WCHAR;

static int same_name(const char *s, size_t n, const WCHAR *w)
{
    size_t i;

    for (i = 0; i < n; i++, w++)
    {
        if (*w == 0 || *w > 0x7f || tolower((unsigned char)s[i]) != tolower(*w))
            return 0;
    }
    return *w == 0;
}

static void trim(char **s, size_t *n)
{
    while (*n > 0 && isspace((unsigned char)**s)) { (*s)++; (*n)--; }
    while (*n > 0 && isspace((unsigned char)(*s)[*n - 1])) (*n)--;
}

static int copy_out(const char *s, size_t n, WCHAR *out, int nSize)
{
    size_t i;

    if (nSize <= 0)
        return 0;
    if (n > (size_t)nSize - 1)
        n = (size_t)nSize - 1;
    for (i = 0; i < n; i++)
        out[i] = (unsigned char)s[i];
    out[n] = 0;
    return (int)n;
}

static int copy_default(const WCHAR *def, WCHAR *out, int nSize)
{
    int n = 0;

    if (nSize <= 0)
        return 0;
    while (def != NULL && def[n] != 0 && n < nSize - 1)
    {
        out[n] = def[n];
        n++;
    }
    out[n] = 0;
    return n;
}

static FILE *open_file(const WCHAR *name)
{
    char path[4096];
    size_t n = 0;

    /* UTF-16 to UTF-8, for the characters of the Basic Multilingual Plane */
    for (; *name != 0 && n < sizeof(path) - 4; name++)
    {
        if (*name < 0x80)
            path[n++] = (char)*name;
        else if (*name < 0x800)
        {
            path[n++] = (char)(0xc0 | (*name >> 6));
            path[n++] = (char)(0x80 | (*name & 0x3f));
        }
        else
        {
            path[n++] = (char)(0xe0 | (*name >> 12));
            path[n++] = (char)(0x80 | ((*name >> 6) & 0x3f));
            path[n++] = (char)(0x80 | (*name & 0x3f));
        }
    }
    path[n] = 0;
    return fopen(path, "rb");
}

int GetPrivateProfileStringW(const WCHAR *lpAppName, const WCHAR *lpKeyName, const WCHAR *lpDefault,
                             WCHAR *lpReturnedString, int nSize, const WCHAR *lpFileName)
{
    char line[4096];
    int inSection = 0;
    FILE *file = open_file(lpFileName);

    if (file == NULL)
        return copy_default(lpDefault, lpReturnedString, nSize);

    while (fgets(line, sizeof(line), file) != NULL)
    {
        char *s = line, *eq;
        size_t n = strlen(line);

        trim(&s, &n);
        if (n > 0 && s[0] == '[')
        {
            char *end = memchr(s, ']', n);
            char *name = s + 1;
            size_t len = end != NULL ? (size_t)(end - name) : 0;

            trim(&name, &len);
            inSection = end != NULL && same_name(name, len, lpAppName);
        }
        else if (inSection && (eq = memchr(s, '=', n)) != NULL)
        {
            char *value = eq + 1;
            size_t keyLen = (size_t)(eq - s), valueLen = n - keyLen - 1;

            trim(&s, &keyLen);
            if (!same_name(s, keyLen, lpKeyName))
                continue;
            trim(&value, &valueLen);
            if (valueLen >= 2 && (value[0] == '"' || value[0] == '\'') && value[valueLen - 1] == value[0])
            {
                value++;
                valueLen -= 2;
            }
            fclose(file);
            return copy_out(value, valueLen, lpReturnedString, nSize);
        }
    }

    fclose(file);
    return copy_default(lpDefault, lpReturnedString, nSize);
}
