/*
 * Stand-in for the three functions of Windows' kernel32.dll that this code base imports, for
 * running under Mono on Linux (found through the dllmap in NorviTo.dll.config):
 *   GetPrivateProfileString / WritePrivateProfileString - the Win32 INI file calls, as
 *   CaptureSettings uses them: both a section and a key are always given.
 *   RtlMoveMemory - memmove.
 * Section and key names match without regard to case, and spaces around keys and values are
 * dropped, as on Windows.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Reads the whole file into a NUL-terminated buffer, or returns NULL when it can't be read. */
static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *text = malloc(size + 1);
    size_t got = fread(text, 1, size, f);
    text[got] = '\0';
    fclose(f);
    return text;
}

/* The line's start and length without surrounding spaces or the line ending. */
static void trim(const char **start, size_t *len)
{
    while (*len && isspace((unsigned char)**start)) { (*start)++; (*len)--; }
    while (*len && isspace((unsigned char)(*start)[*len - 1])) (*len)--;
}

static int same_name(const char *s, size_t len, const char *name)
{
    return strlen(name) == len && strncasecmp(s, name, len) == 0;
}

/*
 * Finds the key in the section. On return *section_end points just past the section's last
 * line (NULL when the section is absent); when the key is found, its line's start and end
 * and the value's start and length are set and 1 is returned.
 */
static int find_key(const char *text, const char *section, const char *key,
                    const char **section_end, const char **line_start, const char **line_end,
                    const char **value, size_t *value_len)
{
    int in_section = 0;
    *section_end = NULL;
    for (const char *p = text; *p; ) {
        const char *eol = strchr(p, '\n');
        const char *next = eol ? eol + 1 : p + strlen(p);
        const char *s = p;
        size_t len = (eol ? eol : next) - p;
        trim(&s, &len);
        if (len >= 2 && s[0] == '[' && s[len - 1] == ']') {
            in_section = same_name(s + 1, len - 2, section);
            if (in_section)
                *section_end = next;
        } else if (in_section) {
            const char *eq = memchr(s, '=', len);
            if (len)
                *section_end = next;
            if (eq) {
                const char *k = s;
                size_t klen = eq - s;
                trim(&k, &klen);
                if (same_name(k, klen, key)) {
                    *value = eq + 1;
                    *value_len = s + len - (eq + 1);
                    trim(value, value_len);
                    *line_start = p;
                    *line_end = next;
                    return 1;
                }
            }
        }
        p = next;
    }
    return 0;
}

unsigned int GetPrivateProfileString(const char *lpAppName, const char *lpKeyName,
                                     const char *lpDefault, char *lpReturnedString,
                                     unsigned int nSize, const char *lpFileName)
{
    const char *value = lpDefault ? lpDefault : "";
    size_t len = strlen(value);
    const char *section_end, *line_start, *line_end;
    char *text = read_file(lpFileName);

    if (text)
        find_key(text, lpAppName, lpKeyName, &section_end, &line_start, &line_end, &value, &len);
    if (nSize == 0)
        len = 0;
    else {
        if (len > nSize - 1)
            len = nSize - 1;
        memcpy(lpReturnedString, value, len);
        lpReturnedString[len] = '\0';
    }
    free(text);
    return (unsigned int)len;
}

int WritePrivateProfileString(const char *lpAppName, const char *lpKeyName,
                              const char *lpString, const char *lpFileName)
{
    char *text = read_file(lpFileName);
    const char *old = text ? text : "";
    const char *section_end, *line_start, *line_end, *value;
    size_t value_len;

    int found = find_key(old, lpAppName, lpKeyName, &section_end, &line_start, &line_end, &value, &value_len);
    FILE *f = fopen(lpFileName, "wb");

    if (f && found) {
        /* Replace the value in place. */
        fwrite(old, 1, line_start - old, f);
        fprintf(f, "%s=%s\n", lpKeyName, lpString);
        fputs(line_end, f);
    } else if (f && section_end) {
        /* Add the key at the end of its section. */
        fwrite(old, 1, section_end - old, f);
        if (section_end > old && section_end[-1] != '\n')
            fputc('\n', f);
        fprintf(f, "%s=%s\n", lpKeyName, lpString);
        fputs(section_end, f);
    } else if (f) {
        /* Add the section and the key at the end of the file. */
        size_t len = strlen(old);
        fputs(old, f);
        if (len && old[len - 1] != '\n')
            fputc('\n', f);
        fprintf(f, "[%s]\n%s=%s\n", lpAppName, lpKeyName, lpString);
    }
    free(text);
    if (!f)
        return 0;
    return fclose(f) == 0;
}

void RtlMoveMemory(void *destination, const void *source, int length)
{
    memmove(destination, source, (size_t)length);
}
