/*
 * Stands in for the Windows XP power scheme functions of powrprof.dll (EnumPwrSchemes,
 * GetActivePwrScheme, SetActivePwrScheme, ReadPwrScheme, WritePwrScheme, DeletePwrScheme,
 * IsPwrHibernateAllowed, ReadProcessorPwrScheme, WriteProcessorPwrScheme), as
 * 004_PMHelperXP/src/PowerMethod.cs imports them.
 *
 * One machine's schemes, kept in memory for the process: at first use the six standard
 * Windows XP schemes, under their names on Chinese Windows XP, at indexes 0 to 5, scheme 0
 * active. Policies are kept as the bytes the caller hands in, in the Windows layouts
 * (POWER_POLICY 144 bytes, MACHINE_PROCESSOR_POWER_POLICY 156 bytes).
 */
#include <stdint.h>
#include <string.h>
#include <stdio.h>
#include <uchar.h>

#define MAX_SCHEMES 256
#define NAME_LEN 64

typedef struct { uint32_t Action, Flags, EventCode; } POWER_ACTION_POLICY;

typedef struct {
    uint32_t Revision;
    POWER_ACTION_POLICY IdleAc, IdleDc;
    uint32_t IdleTimeoutAc, IdleTimeoutDc;
    uint8_t IdleSensitivityAc, IdleSensitivityDc, ThrottlePolicyAc, ThrottlePolicyDc;
    uint32_t MaxSleepAc, MaxSleepDc, Reserved[2];
    uint32_t VideoTimeoutAc, VideoTimeoutDc, SpindownTimeoutAc, SpindownTimeoutDc;
    uint8_t OptimizeForPowerAc, OptimizeForPowerDc, FanThrottleToleranceAc, FanThrottleToleranceDc;
    uint8_t ForcedThrottleAc, ForcedThrottleDc;
} USER_POWER_POLICY;

typedef struct {
    uint32_t Revision, MinSleepAc, MinSleepDc, ReducedLatencySleepAc, ReducedLatencySleepDc;
    uint32_t DozeTimeoutAc, DozeTimeoutDc, DozeS4TimeoutAc, DozeS4TimeoutDc;
    uint8_t MinThrottleAc, MinThrottleDc, pad1[2];
    POWER_ACTION_POLICY OverThrottledAc, OverThrottledDc;
} MACHINE_POWER_POLICY;

typedef struct { USER_POWER_POLICY user; MACHINE_POWER_POLICY machine; } POWER_POLICY;

typedef struct {
    uint32_t Revision;
    uint8_t DynamicThrottle, Spare[3];
    uint32_t bitvector1, PolicyCount;
    uint8_t Policy[3][20];
} PROCESSOR_POWER_POLICY;

typedef struct {
    uint32_t Revision;
    PROCESSOR_POWER_POLICY ProcessorPolicyAc, ProcessorPolicyDc;
} MACHINE_PROCESSOR_POWER_POLICY;

_Static_assert(sizeof(POWER_POLICY) == 144, "POWER_POLICY as Windows lays it out");
_Static_assert(sizeof(MACHINE_PROCESSOR_POWER_POLICY) == 156, "MACHINE_PROCESSOR_POWER_POLICY as Windows lays it out");

typedef int (*PWRSCHEMESENUMPROC)(uint32_t index, uint32_t nameSize, uint16_t *name,
                                  uint32_t descSize, uint16_t *desc, POWER_POLICY *policy, uint32_t lParam);

struct scheme {
    int used;
    uint16_t name[NAME_LEN], desc[NAME_LEN];
    POWER_POLICY policy;
    MACHINE_PROCESSOR_POWER_POLICY processor;
};

static struct scheme schemes[MAX_SCHEMES];
static uint32_t active;
static int ready;

enum { ActionSleep = 2 };
enum { THROTTLE_NONE = 0, THROTTLE_DEGRADE = 2, THROTTLE_ADAPTIVE = 3 };

static void set_text(uint16_t *dst, const char16_t *src)
{
    int i = 0;
    for (; src && src[i] && i < NAME_LEN - 1; i++)
        dst[i] = src[i];
    dst[i] = 0;
}

static uint32_t text_size(const uint16_t *s)
{
    uint32_t n = 0;
    while (s[n])
        n++;
    return (n + 1) * 2;
}

static void set_processor(struct scheme *s, uint32_t ac, uint32_t dc)
{
    memset(&s->processor, 0, sizeof s->processor);
    s->processor.Revision = 1;
    s->processor.ProcessorPolicyAc.Revision = 1;
    s->processor.ProcessorPolicyAc.DynamicThrottle = ac;
    s->processor.ProcessorPolicyDc.Revision = 1;
    s->processor.ProcessorPolicyDc.DynamicThrottle = dc;
}

/* Minutes on AC power; 0 is never. Hibernate counts from the start of idle. */
static void add_standard(uint32_t index, const char16_t *name, uint32_t display, uint32_t disk,
                         uint32_t standby, uint32_t hibernate, uint32_t ac, uint32_t dc)
{
    struct scheme *s = &schemes[index];
    POWER_POLICY *p = &s->policy;
    set_text(s->name, name);
    s->desc[0] = 0;
    memset(p, 0, sizeof *p);
    p->user.Revision = 1;
    p->user.IdleAc.Action = ActionSleep;
    p->user.IdleDc.Action = ActionSleep;
    p->user.IdleTimeoutAc = standby * 60;
    p->user.VideoTimeoutAc = display * 60;
    p->user.SpindownTimeoutAc = disk * 60;
    p->user.ForcedThrottleAc = 100;
    p->user.ForcedThrottleDc = 100;
    p->machine.Revision = 1;
    p->machine.DozeS4TimeoutAc = hibernate ? (hibernate - standby) * 60 : 0;
    set_processor(s, ac, dc);
    s->used = 1;
}

static void init(void)
{
    if (ready)
        return;
    ready = 1;
    add_standard(0, u"家用/办公桌", 20, 0, 0, 0, THROTTLE_NONE, THROTTLE_ADAPTIVE);
    add_standard(1, u"便携/膝上型", 15, 30, 20, 180, THROTTLE_ADAPTIVE, THROTTLE_ADAPTIVE);
    add_standard(2, u"演示", 0, 0, 0, 0, THROTTLE_ADAPTIVE, THROTTLE_DEGRADE);
    add_standard(3, u"一直开着", 20, 0, 0, 0, THROTTLE_NONE, THROTTLE_NONE);
    add_standard(4, u"最少电源管理", 15, 0, 0, 0, THROTTLE_ADAPTIVE, THROTTLE_ADAPTIVE);
    add_standard(5, u"最大电池", 15, 0, 20, 0, THROTTLE_ADAPTIVE, THROTTLE_DEGRADE);
    active = 0;
}

static struct scheme *find(uint32_t index)
{
    init();
    if (index >= MAX_SCHEMES || !schemes[index].used)
        return NULL;
    return &schemes[index];
}

/* Calls back once per scheme in index order, until the callback returns 0. */
int EnumPwrSchemes(PWRSCHEMESENUMPROC proc, uint32_t lParam)
{
    uint32_t i;
    init();
    for (i = 0; i < MAX_SCHEMES; i++) {
        struct scheme *s = &schemes[i];
        if (s->used && !proc(i, text_size(s->name), s->name, text_size(s->desc), s->desc, &s->policy, lParam))
            break;
    }
    return 1;
}

int GetActivePwrScheme(uint32_t *id)
{
    init();
    *id = active;
    return 1;
}

/* The policy pointers, which the callers leave null, are not read. */
int SetActivePwrScheme(uint32_t id, void *globalPolicy, void *policy)
{
    if (!find(id))
        return 0;
    active = id;
    return 1;
}

int ReadPwrScheme(uint32_t id, POWER_POLICY *policy)
{
    struct scheme *s = find(id);
    if (!s)
        return 0;
    memcpy(policy, &s->policy, sizeof *policy);
    return 1;
}

/* Writes at *id, creating the scheme when there is none there; *id keeps the index written. */
int WritePwrScheme(uint32_t *id, const char16_t *name, const char16_t *desc, const POWER_POLICY *policy)
{
    struct scheme *s;
    init();
    if (*id >= MAX_SCHEMES)
        return 0;
    s = &schemes[*id];
    if (!s->used)
        set_processor(s, THROTTLE_ADAPTIVE, THROTTLE_ADAPTIVE);
    set_text(s->name, name);
    set_text(s->desc, desc);
    memcpy(&s->policy, policy, sizeof *policy);
    s->used = 1;
    return 1;
}

int DeletePwrScheme(uint32_t id)
{
    struct scheme *s = find(id);
    if (!s)
        return 0;
    s->used = 0;
    return 1;
}

/* Hibernation is allowed where this machine's kernel offers suspend to disk. */
int IsPwrHibernateAllowed(void)
{
    char buf[128] = "";
    FILE *f = fopen("/sys/power/state", "r");
    if (!f)
        return 0;
    if (!fgets(buf, sizeof buf, f))
        buf[0] = 0;
    fclose(f);
    return strstr(buf, "disk") != NULL;
}

uint32_t ReadProcessorPwrScheme(uint32_t id, MACHINE_PROCESSOR_POWER_POLICY *policy)
{
    struct scheme *s = find(id);
    if (!s)
        return 0;
    memcpy(policy, &s->processor, sizeof *policy);
    return 1;
}

uint32_t WriteProcessorPwrScheme(uint32_t id, const MACHINE_PROCESSOR_POWER_POLICY *policy)
{
    struct scheme *s = find(id);
    if (!s)
        return 0;
    memcpy(&s->processor, policy, sizeof *policy);
    return 1;
}
