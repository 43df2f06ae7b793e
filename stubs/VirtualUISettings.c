/* Stand-in for the web server's settings library (Thinfinity.VirtualUI.Settings.dll), for running
 * this program where the server is not installed. The build puts it beside the program under that
 * name. DllGetInstance hands out one COM object for the IServer of stubs/VirtualUISettings.cs and
 * the objects behind it; each vtable follows the member order there. What it is told is kept in
 * memory; Save writes it to VirtualUI.Settings.txt beside this library, and a new instance or Load
 * reads that file back. The licence server is not rebuilt: Activate always refuses. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef uint16_t WCHAR;
typedef WCHAR *BSTR;
typedef int16_t VARIANT_BOOL;
typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;

#define S_OK 0
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define SETTINGS_FILE "VirtualUI.Settings.txt"

/* Every object starts with its vtable and the last byte of its interface's Guid. */
typedef struct { void **vtbl; uint8_t kind; } Object;

static HRESULT QueryInterface(Object *self, const GUID *iid, void **out)
{
    static const GUID unknown = { 0, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
    static const GUID ours = { 0x5A1E0001, 0x7E17, 0x4E0A, { 0x9C, 0, 0, 0, 0, 0, 0, 0 } };
    if (memcmp(iid, &unknown, sizeof(GUID)) == 0 || (memcmp(iid, &ours, sizeof(GUID) - 1) == 0 && iid->data4[7] == self->kind))
    {
        *out = self;
        return S_OK;
    }
    *out = NULL;
    return E_NOINTERFACE;
}

/* The objects live as long as the library, so counting references frees nothing. */
static uint32_t AddRef(Object *self) { (void)self; return 1; }
static uint32_t Release(Object *self) { (void)self; return 1; }

#define IUNKNOWN (void *)QueryInterface, (void *)AddRef, (void *)Release

/* Strings are kept as NUL-terminated UTF-16; a BSTR handed out is a malloc'd block that starts
 * with the byte length, and the caller frees it. */
static size_t wlen(const WCHAR *s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    return n;
}

static WCHAR *wdup(const WCHAR *s)
{
    size_t n = wlen(s);
    WCHAR *copy = malloc((n + 1) * sizeof(WCHAR));
    if (n)
        memcpy(copy, s, n * sizeof(WCHAR));
    copy[n] = 0;
    return copy;
}

static BSTR bstr(const WCHAR *s)
{
    size_t n = wlen(s);
    uint32_t *block = malloc(sizeof(uint32_t) + (n + 1) * sizeof(WCHAR));
    block[0] = (uint32_t)(n * sizeof(WCHAR));
    if (n)
        memcpy(block + 1, s, n * sizeof(WCHAR));
    ((WCHAR *)(block + 1))[n] = 0;
    return (BSTR)(block + 1);
}

static void put_utf8(FILE *f, const WCHAR *s)
{
    for (; s && *s; s++)
    {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80)
            fputc((int)c, f);
        else if (c < 0x800)
            fprintf(f, "%c%c", 0xC0 | (c >> 6), 0x80 | (c & 0x3F));
        else if (c < 0x10000)
            fprintf(f, "%c%c%c", 0xE0 | (c >> 12), 0x80 | ((c >> 6) & 0x3F), 0x80 | (c & 0x3F));
        else
            fprintf(f, "%c%c%c%c", 0xF0 | (c >> 18), 0x80 | ((c >> 12) & 0x3F), 0x80 | ((c >> 6) & 0x3F), 0x80 | (c & 0x3F));
    }
}

static WCHAR *from_utf8(const char *s)
{
    const unsigned char *p = (const unsigned char *)s;
    WCHAR *out = malloc((strlen(s) + 1) * sizeof(WCHAR)), *o = out;
    while (*p)
    {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more == 3 ? 0x07 : more == 2 ? 0x0F : more == 1 ? 0x1F : 0x7F;
        for (; more && (*p & 0xC0) == 0x80; more--)
            c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000)
        {
            *o++ = (WCHAR)(0xD800 + ((c - 0x10000) >> 10));
            c = 0xDC00 + ((c - 0x10000) & 0x3FF);
        }
        *o++ = (WCHAR)c;
    }
    *o = 0;
    return out;
}

/* IBinding */
typedef struct { Object base; int32_t port; } Binding;
static HRESULT Binding_get_Port(Binding *self, int32_t *value) { *value = self->port; return S_OK; }
static HRESULT Binding_set_Port(Binding *self, int32_t value) { self->port = value; return S_OK; }
static void *binding_vtbl[] = { IUNKNOWN, (void *)Binding_get_Port, (void *)Binding_set_Port };

/* IRDS and IRDSAccounts */
typedef struct { Object base; WCHAR *userName, *password; int enabled; } Rds;
static HRESULT Rds_get_UserName(Rds *self, BSTR *value) { *value = bstr(self->userName); return S_OK; }
static HRESULT Rds_get_Password(Rds *self, BSTR *value) { *value = bstr(self->password); return S_OK; }
static void *rds_vtbl[] = { IUNKNOWN, (void *)Rds_get_UserName, (void *)Rds_get_Password };

typedef struct { Object base; Rds **items; int count; } RdsAccounts;

static Rds *rds_new(RdsAccounts *accounts)
{
    Rds *rds = calloc(1, sizeof(Rds));
    rds->base.vtbl = rds_vtbl;
    rds->base.kind = 5;
    accounts->items = realloc(accounts->items, (size_t)(accounts->count + 1) * sizeof(Rds *));
    accounts->items[accounts->count++] = rds;
    return rds;
}

static HRESULT RdsAccounts_get_Count(RdsAccounts *self, int32_t *value) { *value = self->count; return S_OK; }

static HRESULT RdsAccounts_get_Item(RdsAccounts *self, int32_t index, Rds **value)
{
    if (index < 0 || index >= self->count)
        return E_INVALIDARG;
    *value = self->items[index];
    return S_OK;
}

static HRESULT RdsAccounts_Add(RdsAccounts *self, BSTR userName, BSTR password, VARIANT_BOOL enabled, Rds **value)
{
    Rds *rds = rds_new(self);
    rds->userName = wdup(userName);
    rds->password = wdup(password);
    rds->enabled = enabled != 0;
    *value = rds;
    return S_OK;
}

static void *rds_accounts_vtbl[] = { IUNKNOWN, (void *)RdsAccounts_get_Count, (void *)RdsAccounts_get_Item, (void *)RdsAccounts_Add };

/* IProfile: the strings, then the numbers (IsDefault and Enabled travel as VARIANT_BOOL). */
enum { STRINGS = 9, NUMBERS = 5 };
static const char *string_names[STRINGS] = { "VirtualPath", "HomePage", "Name", "Arguments", "FileName", "StartDir", "IconData", "UserName", "Password" };
static const char *number_names[NUMBERS] = { "IsDefault", "Enabled", "IdleTimeout", "ProfileKind", "ScreenResolution" };
typedef struct { Object base; WCHAR *strings[STRINGS]; int32_t numbers[NUMBERS]; } Profile;

#define STRING_PROPERTY(i) \
    static HRESULT Profile_get_s##i(Profile *self, BSTR *value) { *value = bstr(self->strings[i]); return S_OK; } \
    static HRESULT Profile_set_s##i(Profile *self, BSTR value) { free(self->strings[i]); self->strings[i] = wdup(value); return S_OK; }
#define BOOL_PROPERTY(i) \
    static HRESULT Profile_get_n##i(Profile *self, VARIANT_BOOL *value) { *value = self->numbers[i] ? -1 : 0; return S_OK; } \
    static HRESULT Profile_set_n##i(Profile *self, VARIANT_BOOL value) { self->numbers[i] = value != 0; return S_OK; }
#define INT_PROPERTY(i) \
    static HRESULT Profile_get_n##i(Profile *self, int32_t *value) { *value = self->numbers[i]; return S_OK; } \
    static HRESULT Profile_set_n##i(Profile *self, int32_t value) { self->numbers[i] = value; return S_OK; }
#define S(i) (void *)Profile_get_s##i, (void *)Profile_set_s##i
#define N(i) (void *)Profile_get_n##i, (void *)Profile_set_n##i

STRING_PROPERTY(0) STRING_PROPERTY(1) STRING_PROPERTY(2) STRING_PROPERTY(3) STRING_PROPERTY(4)
STRING_PROPERTY(5) STRING_PROPERTY(6) STRING_PROPERTY(7) STRING_PROPERTY(8)
BOOL_PROPERTY(0) BOOL_PROPERTY(1) INT_PROPERTY(2) INT_PROPERTY(3) INT_PROPERTY(4)

static void *profile_vtbl[] = { IUNKNOWN, S(0), S(1), S(2), S(3), S(4), S(5), S(6), S(7), S(8), N(0), N(1), N(2), N(3), N(4) };

/* IProfiles */
typedef struct { Object base; Profile **items; int count; } Profiles;

static Profile *profile_new(Profiles *profiles)
{
    Profile *profile = calloc(1, sizeof(Profile));
    int i;
    profile->base.vtbl = profile_vtbl;
    profile->base.kind = 7;
    for (i = 0; i < STRINGS; i++)
        profile->strings[i] = wdup(NULL);
    profiles->items = realloc(profiles->items, (size_t)(profiles->count + 1) * sizeof(Profile *));
    profiles->items[profiles->count++] = profile;
    return profile;
}

static HRESULT Profiles_get_Count(Profiles *self, int32_t *value) { *value = self->count; return S_OK; }

static HRESULT Profiles_get_Item(Profiles *self, int32_t index, Profile **value)
{
    if (index < 0 || index >= self->count)
        return E_INVALIDARG;
    *value = self->items[index];
    return S_OK;
}

static HRESULT Profiles_Add(Profiles *self, Profile **value) { *value = profile_new(self); return S_OK; }

static HRESULT Profiles_Delete(Profiles *self, Profile *profile)
{
    int i;
    for (i = 0; i < self->count; i++)
    {
        if (self->items[i] == profile)
        {
            memmove(self->items + i, self->items + i + 1, (size_t)(self->count - i - 1) * sizeof(Profile *));
            self->count--;
            return S_OK;
        }
    }
    return E_INVALIDARG;
}

static void *profiles_vtbl[] = { IUNKNOWN, (void *)Profiles_get_Count, (void *)Profiles_get_Item, (void *)Profiles_Add, (void *)Profiles_Delete };

/* ILicense */
typedef struct { Object base; int isTrial, active; WCHAR *customerId, *serial; } License;
static void save_settings(void);

static HRESULT License_get_IsTrial(License *self, VARIANT_BOOL *value) { *value = self->isTrial ? -1 : 0; return S_OK; }
static HRESULT License_set_IsTrial(License *self, VARIANT_BOOL value) { self->isTrial = value != 0; return S_OK; }
static HRESULT License_get_CustomerID(License *self, BSTR *value) { *value = bstr(self->customerId); return S_OK; }
static HRESULT License_set_CustomerID(License *self, BSTR value) { free(self->customerId); self->customerId = wdup(value); return S_OK; }
static HRESULT License_get_SerialStr(License *self, BSTR *value) { *value = bstr(self->serial); return S_OK; }
static HRESULT License_set_SerialStr(License *self, BSTR value) { free(self->serial); self->serial = wdup(value); return S_OK; }

static HRESULT License_Activate(License *self, BSTR customerId, BSTR serial, int32_t *code, BSTR *message, VARIANT_BOOL *value)
{
    WCHAR *text = from_utf8("The licence server here is a stand-in: activation is always refused.");
    (void)self; (void)customerId; (void)serial;
    *code = 1;
    *message = bstr(text);
    *value = 0;
    free(text);
    return S_OK;
}

/* Deactivating is an action on the licence, not a setting: it is written at once. */
static HRESULT License_Deactivate(License *self)
{
    self->active = 0;
    save_settings();
    return S_OK;
}

static void *license_vtbl[] = { IUNKNOWN, (void *)License_get_IsTrial, (void *)License_set_IsTrial, (void *)License_get_CustomerID,
    (void *)License_set_CustomerID, (void *)License_get_SerialStr, (void *)License_set_SerialStr, (void *)License_Activate, (void *)License_Deactivate };

/* IServer */
enum { SECTIONS = 4 };
static const char *section_names[SECTIONS] = { "General", "RDS", "Applications", "Licenses" };

typedef struct
{
    Object base;
    Binding binding;
    RdsAccounts rdsAccounts;
    Profiles profiles;
    License license;
    int hidden[SECTIONS];
} Server;

static Server server;

static char *settings_path(void)
{
    Dl_info info;
    char *folder, *path;
    dladdr((void *)&settings_path, &info);
    folder = strdup(info.dli_fname);
    path = malloc(strlen(folder) + sizeof(SETTINGS_FILE) + 1);
    sprintf(path, "%s/%s", dirname(folder), SETTINGS_FILE);
    free(folder);
    return path;
}

static void put_string(FILE *f, const char *name, const WCHAR *value)
{
    fprintf(f, "%s=", name);
    put_utf8(f, value);
    fputc('\n', f);
}

static void save_settings(void)
{
    char *path = settings_path();
    FILE *f = fopen(path, "w");
    int i, j;
    free(path);
    if (!f)
        return;
    fprintf(f, "Port=%d\n", server.binding.port);
    for (i = 0; i < SECTIONS; i++)
        fprintf(f, "Hide.%s=%d\n", section_names[i], server.hidden[i]);
    fprintf(f, "License.IsTrial=%d\nLicense.Active=%d\n", server.license.isTrial, server.license.active);
    put_string(f, "License.CustomerID", server.license.customerId);
    put_string(f, "License.SerialStr", server.license.serial);
    for (i = 0; i < server.profiles.count; i++)
    {
        fprintf(f, "[Profile]\n");
        for (j = 0; j < STRINGS; j++)
            put_string(f, string_names[j], server.profiles.items[i]->strings[j]);
        for (j = 0; j < NUMBERS; j++)
            fprintf(f, "%s=%d\n", number_names[j], server.profiles.items[i]->numbers[j]);
    }
    for (i = 0; i < server.rdsAccounts.count; i++)
    {
        fprintf(f, "[RDS]\n");
        put_string(f, "UserName", server.rdsAccounts.items[i]->userName);
        put_string(f, "Password", server.rdsAccounts.items[i]->password);
        fprintf(f, "Enabled=%d\n", server.rdsAccounts.items[i]->enabled);
    }
    fclose(f);
}

/* Sets the named value of the current part of the file: the server, a profile or an account. */
static void load_value(Profile *profile, Rds *rds, const char *name, const char *value)
{
    WCHAR **target = NULL;
    int i;
    if (profile)
    {
        for (i = 0; i < STRINGS; i++)
            if (strcmp(name, string_names[i]) == 0)
                target = &profile->strings[i];
        for (i = 0; i < NUMBERS; i++)
            if (strcmp(name, number_names[i]) == 0)
                profile->numbers[i] = atoi(value);
    }
    else if (rds)
    {
        if (strcmp(name, "UserName") == 0)
            target = &rds->userName;
        else if (strcmp(name, "Password") == 0)
            target = &rds->password;
        else if (strcmp(name, "Enabled") == 0)
            rds->enabled = atoi(value);
    }
    else
    {
        if (strcmp(name, "Port") == 0)
            server.binding.port = atoi(value);
        for (i = 0; i < SECTIONS; i++)
            if (strncmp(name, "Hide.", 5) == 0 && strcmp(name + 5, section_names[i]) == 0)
                server.hidden[i] = atoi(value);
        if (strcmp(name, "License.IsTrial") == 0)
            server.license.isTrial = atoi(value);
        else if (strcmp(name, "License.Active") == 0)
            server.license.active = atoi(value);
        else if (strcmp(name, "License.CustomerID") == 0)
            target = &server.license.customerId;
        else if (strcmp(name, "License.SerialStr") == 0)
            target = &server.license.serial;
    }
    if (target)
    {
        free(*target);
        *target = from_utf8(value);
    }
}

static void load_settings(void)
{
    char *path = settings_path(), *line = NULL;
    size_t size = 0;
    ssize_t length;
    Profile *profile = NULL;
    Rds *rds = NULL;
    FILE *f = fopen(path, "r");
    free(path);
    server.profiles.count = 0;
    server.rdsAccounts.count = 0;
    server.binding.port = 0;
    memset(server.hidden, 0, sizeof server.hidden);
    server.license.isTrial = 1;
    server.license.active = 0;
    free(server.license.customerId);
    free(server.license.serial);
    server.license.customerId = wdup(NULL);
    server.license.serial = wdup(NULL);
    while (f && (length = getline(&line, &size, f)) > 0)
    {
        char *equals;
        while (length > 0 && (line[length - 1] == '\n' || line[length - 1] == '\r'))
            line[--length] = '\0';
        if (strcmp(line, "[Profile]") == 0)
            profile = profile_new(&server.profiles), rds = NULL;
        else if (strcmp(line, "[RDS]") == 0)
            rds = rds_new(&server.rdsAccounts), profile = NULL;
        else if ((equals = strchr(line, '=')) != NULL)
        {
            *equals = '\0';
            load_value(profile, rds, line, equals + 1);
        }
    }
    free(line);
    if (f)
        fclose(f);
}

static HRESULT Server_get_Binding(Server *self, Binding **value) { *value = &self->binding; return S_OK; }
static HRESULT Server_get_Certificate(Server *self, Object **value) { (void)self; *value = NULL; return S_OK; }
static HRESULT Server_get_RDSAccounts(Server *self, RdsAccounts **value) { *value = &self->rdsAccounts; return S_OK; }
static HRESULT Server_get_Profiles(Server *self, Profiles **value) { *value = &self->profiles; return S_OK; }
static HRESULT Server_get_License(Server *self, License **value) { *value = &self->license; return S_OK; }
static HRESULT Server_Load(Server *self) { (void)self; load_settings(); return S_OK; }
static HRESULT Server_Save(Server *self) { (void)self; save_settings(); return S_OK; }

static HRESULT Server_HideSection(Server *self, int32_t section)
{
    if (section < 0 || section >= SECTIONS)
        return E_INVALIDARG;
    self->hidden[section] = 1;
    return S_OK;
}

static HRESULT Server_ShowSection(Server *self, int32_t section)
{
    if (section < 0 || section >= SECTIONS)
        return E_INVALIDARG;
    self->hidden[section] = 0;
    return S_OK;
}

static void *server_vtbl[] = { IUNKNOWN, (void *)Server_get_Binding, (void *)Server_get_Certificate, (void *)Server_get_RDSAccounts,
    (void *)Server_get_Profiles, (void *)Server_get_License, (void *)Server_Load, (void *)Server_Save, (void *)Server_HideSection, (void *)Server_ShowSection };

HRESULT DllGetInstance(Server **instance)
{
    if (!server.base.vtbl)
    {
        server.base = (Object){ server_vtbl, 1 };
        server.binding.base = (Object){ binding_vtbl, 2 };
        server.rdsAccounts.base = (Object){ rds_accounts_vtbl, 4 };
        server.profiles.base = (Object){ profiles_vtbl, 6 };
        server.license.base = (Object){ license_vtbl, 8 };
        load_settings();
    }
    *instance = &server;
    return S_OK;
}
