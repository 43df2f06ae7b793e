/* Stand-in for the three kernel32 functions this program calls (VirtualUISLibrary.cs and
 * IniFileHelper.cs), for running it under Mono where there is no Windows. stubs/mono.config maps
 * kernel32 to the library built from this file. Windows path separators are taken as '/'. */
#include <ctype.h>
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *unix_path(const char *path)
{
    char *copy = strdup(path), *c;
    for (c = copy; *c; c++)
        if (*c == '\\')
            *c = '/';
    return copy;
}

void *LoadLibrary(const char *dllToLoad)
{
    char *path = unix_path(dllToLoad);
    void *handle = dlopen(path, RTLD_NOW);
    free(path);
    return handle;
}

void *GetProcAddress(void *hModule, const char *procedureName)
{
    return hModule ? dlsym(hModule, procedureName) : NULL;
}

static char *trim(char *s)
{
    char *end = s + strlen(s);
    while (isspace((unsigned char)*s))
        s++;
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* Copies the value of key in [section] of the INI file, or def, into retVal (at most size - 1
 * characters); returns the length copied. Section and key names ignore case, as on Windows. */
int GetPrivateProfileString(const char *section, const char *key, const char *def, char *retVal, int size, const char *filePath)
{
    const char *value = def ? def : "";
    char *path = unix_path(filePath), line[1024], *found = NULL;
    FILE *file = fopen(path, "r");
    int inSection = 0;
    free(path);
    while (file && !found && fgets(line, sizeof line, file))
    {
        char *text = trim(line), *equals;
        if (*text == '[')
        {
            char *close = strchr(text, ']');
            if (close)
                *close = '\0';
            inSection = strcasecmp(trim(text + 1), section) == 0;
        }
        else if (inSection && (equals = strchr(text, '=')) != NULL)
        {
            *equals = '\0';
            if (strcasecmp(trim(text), key) == 0)
                found = trim(equals + 1);
        }
    }
    if (found)
        value = found;
    if (size <= 0)
        size = 1;
    snprintf(retVal, (size_t)size, "%s", value);
    if (file)
        fclose(file);
    return (int)strlen(retVal);
}
