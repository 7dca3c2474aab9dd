/*
 * Stands in for the Windows Vista power scheme functions of powrprof.dll (PowerGetActiveScheme,
 * PowerSetActiveScheme, PowerEnumerate, PowerReadFriendlyName, PowerWriteFriendlyName,
 * PowerReadACValueIndex, PowerWriteACValueIndex, PowerDuplicateScheme, PowerDeleteScheme), as
 * 003_PMHelperVista/src/PowerMethod.cs imports them.
 *
 * One machine's schemes, kept in memory for the process: at first use Windows' three standard
 * schemes (Balanced, High performance, Power saver) under their well-known GUIDs, Balanced
 * active. Each scheme has a name and, per (subgroup, setting), an AC and a DC value; what is
 * written reads back, and a value never written reads as 0. A GUID handed back comes from
 * malloc, which Marshal.FreeHGlobal frees under Mono as LocalFree does on Windows.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <uchar.h>

#define MAX_SCHEMES 64
#define MAX_VALUES 32
#define NAME_LEN 128

#define ERROR_SUCCESS 0u
#define ERROR_FILE_NOT_FOUND 2u
#define ERROR_ACCESS_DENIED 5u
#define ERROR_INVALID_PARAMETER 87u
#define ERROR_ALREADY_EXISTS 183u
#define ERROR_MORE_DATA 234u
#define ERROR_NO_MORE_ITEMS 259u
#define ACCESS_SCHEME 16u

typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

struct value {
    int used;
    GUID subgroup, setting;
    uint32_t ac, dc;
};

struct scheme {
    int used;
    GUID id;
    uint16_t name[NAME_LEN];
    struct value values[MAX_VALUES];
};

static struct scheme schemes[MAX_SCHEMES];
static GUID active;
static int ready;

static const GUID balanced = { 0x381b4222, 0xf694, 0x41f0, { 0x96, 0x85, 0xff, 0x5b, 0xb2, 0x60, 0xdf, 0x2e } };
static const GUID high_performance = { 0x8c5e7fda, 0xe8bf, 0x4a96, { 0x9a, 0x85, 0xa6, 0xe2, 0x3a, 0x8c, 0x63, 0x5c } };
static const GUID power_saver = { 0xa1841308, 0x3541, 0x4fab, { 0xbc, 0x81, 0xf7, 0x15, 0x56, 0xf2, 0x0b, 0x4a } };

static int same(const GUID *a, const GUID *b)
{
    return memcmp(a, b, sizeof *a) == 0;
}

/* Copies a zero-terminated UTF-16 name of at most len units, cut to NAME_LEN - 1. */
static void set_name(struct scheme *s, const uint16_t *name, uint32_t len)
{
    uint32_t i;
    for (i = 0; i < len && name[i] && i < NAME_LEN - 1; i++)
        s->name[i] = name[i];
    s->name[i] = 0;
}

static struct scheme *add(const GUID *id)
{
    int i;
    for (i = 0; i < MAX_SCHEMES; i++) {
        if (!schemes[i].used) {
            memset(&schemes[i], 0, sizeof schemes[i]);
            schemes[i].used = 1;
            schemes[i].id = *id;
            return &schemes[i];
        }
    }
    return NULL;
}

static void add_standard(const GUID *id, const char16_t *name)
{
    set_name(add(id), (const uint16_t *)name, NAME_LEN);
}

static void init(void)
{
    if (ready)
        return;
    ready = 1;
    add_standard(&balanced, u"Balanced");
    add_standard(&high_performance, u"High performance");
    add_standard(&power_saver, u"Power saver");
    active = balanced;
}

static struct scheme *find(const GUID *id)
{
    int i;
    init();
    for (i = 0; id && i < MAX_SCHEMES; i++)
        if (schemes[i].used && same(&schemes[i].id, id))
            return &schemes[i];
    return NULL;
}

/* The slot of (subgroup, setting) in s, or a free one when create is set; NULL otherwise. */
static struct value *find_value(struct scheme *s, const GUID *subgroup, const GUID *setting, int create)
{
    int i;
    for (i = 0; i < MAX_VALUES; i++)
        if (s->values[i].used && same(&s->values[i].subgroup, subgroup) && same(&s->values[i].setting, setting))
            return &s->values[i];
    for (i = 0; create && i < MAX_VALUES; i++) {
        if (!s->values[i].used) {
            s->values[i].used = 1;
            s->values[i].subgroup = *subgroup;
            s->values[i].setting = *setting;
            return &s->values[i];
        }
    }
    return NULL;
}

static GUID *copy_guid(const GUID *id)
{
    GUID *p = malloc(sizeof *p);
    if (p)
        *p = *id;
    return p;
}

/* A random version 4 GUID. */
static void new_guid(GUID *id)
{
    FILE *f = fopen("/dev/urandom", "rb");
    if (!f || fread(id, sizeof *id, 1, f) != 1) {
        uint8_t *b = (uint8_t *)id;
        size_t i;
        for (i = 0; i < sizeof *id; i++)
            b[i] = (uint8_t)rand();
    }
    if (f)
        fclose(f);
    id->Data3 = (uint16_t)((id->Data3 & 0x0fff) | 0x4000);
    id->Data4[0] = (uint8_t)((id->Data4[0] & 0x3f) | 0x80);
}

uint32_t PowerGetActiveScheme(void *root, GUID **activeId)
{
    init();
    *activeId = copy_guid(&active);
    return *activeId ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
}

uint32_t PowerSetActiveScheme(void *root, const GUID *id)
{
    if (!find(id))
        return ERROR_FILE_NOT_FOUND;
    active = *id;
    return ERROR_SUCCESS;
}

/* Schemes only (ACCESS_SCHEME): index n gives the n-th scheme in slot order. */
uint32_t PowerEnumerate(void *root, const GUID *scheme, const GUID *subgroup, uint32_t access,
                        uint32_t index, GUID *buffer, uint32_t *size)
{
    int i;
    init();
    if (access != ACCESS_SCHEME)
        return ERROR_INVALID_PARAMETER;
    for (i = 0; i < MAX_SCHEMES; i++) {
        if (schemes[i].used && index-- == 0) {
            if (!buffer || *size < sizeof *buffer) {
                *size = sizeof *buffer;
                return ERROR_MORE_DATA;
            }
            *buffer = schemes[i].id;
            *size = sizeof *buffer;
            return ERROR_SUCCESS;
        }
    }
    return ERROR_NO_MORE_ITEMS;
}

/* Scheme names only. A null buffer asks for the size, in bytes with the terminating zero. */
uint32_t PowerReadFriendlyName(void *root, const GUID *id, const GUID *subgroup, const GUID *setting,
                               uint8_t *buffer, uint32_t *size)
{
    struct scheme *s = find(id);
    uint32_t need = 0;
    if (!s)
        return ERROR_FILE_NOT_FOUND;
    if (subgroup || setting)
        return ERROR_INVALID_PARAMETER;
    while (s->name[need])
        need++;
    need = (need + 1) * 2;
    if (buffer && *size < need) {
        *size = need;
        return ERROR_MORE_DATA;
    }
    if (buffer)
        memcpy(buffer, s->name, need);
    *size = need;
    return ERROR_SUCCESS;
}

uint32_t PowerWriteFriendlyName(void *root, const GUID *id, const GUID *subgroup, const GUID *setting,
                                const uint8_t *buffer, uint32_t size)
{
    struct scheme *s = find(id);
    if (!s)
        return ERROR_FILE_NOT_FOUND;
    if (subgroup || setting)
        return ERROR_INVALID_PARAMETER;
    set_name(s, (const uint16_t *)buffer, size / 2);
    return ERROR_SUCCESS;
}

uint32_t PowerReadACValueIndex(void *root, const GUID *id, const GUID *subgroup, const GUID *setting,
                               uint32_t *value)
{
    struct scheme *s = find(id);
    struct value *v;
    if (!s)
        return ERROR_FILE_NOT_FOUND;
    v = find_value(s, subgroup, setting, 0);
    *value = v ? v->ac : 0;
    return ERROR_SUCCESS;
}

uint32_t PowerWriteACValueIndex(void *root, const GUID *id, const GUID *subgroup, const GUID *setting,
                                uint32_t value)
{
    struct scheme *s = find(id);
    struct value *v;
    if (!s)
        return ERROR_FILE_NOT_FOUND;
    v = find_value(s, subgroup, setting, 1);
    if (!v)
        return ERROR_INVALID_PARAMETER;
    v->ac = value;
    return ERROR_SUCCESS;
}

/*
 * Copies name and values. *destination names the copy's GUID; when it is null a new GUID is
 * made and handed back there.
 */
uint32_t PowerDuplicateScheme(void *root, const GUID *source, GUID **destination)
{
    struct scheme *from = find(source), *to;
    GUID id;
    if (!from)
        return ERROR_FILE_NOT_FOUND;
    if (*destination) {
        id = **destination;
        if (find(&id))
            return ERROR_ALREADY_EXISTS;
    } else {
        new_guid(&id);
    }
    to = add(&id);
    if (!to)
        return ERROR_INVALID_PARAMETER;
    memcpy(to->name, from->name, sizeof to->name);
    memcpy(to->values, from->values, sizeof to->values);
    if (!*destination)
        *destination = copy_guid(&id);
    return ERROR_SUCCESS;
}

/* The active scheme cannot be deleted. */
uint32_t PowerDeleteScheme(void *root, const GUID *id)
{
    struct scheme *s = find(id);
    if (!s)
        return ERROR_FILE_NOT_FOUND;
    if (same(id, &active))
        return ERROR_ACCESS_DENIED;
    s->used = 0;
    return ERROR_SUCCESS;
}
