/*
 * Stands in for CallNtPowerInformation of powrprof.dll (level ProcessorInformation) and for
 * GetSystemInfo of kernel32.dll, as 001_PMHelperCommon/src/NativeMethod.cs imports them.
 * Both answer from this machine: its processor count, and its clocks from
 * /sys/devices/system/cpu/cpuN/cpufreq where the machine has one (0 where it has none).
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define ProcessorInformation 11
#define STATUS_SUCCESS 0u
#define STATUS_NOT_IMPLEMENTED 0xC0000002u
#define STATUS_BUFFER_TOO_SMALL 0xC0000023u

typedef struct {
    uint32_t Number, MaxMhz, CurrentMhz, MhzLimit, MaxIdleState, CurrentIdleState;
} PROCESSOR_POWER_INFORMATION;

/* The Windows layout: the address fields and the processor mask are pointer-sized. */
typedef struct {
    uint16_t wProcessorArchitecture, wReserved;
    uint32_t dwPageSize;
    void *lpMinimumApplicationAddress, *lpMaximumApplicationAddress;
    uintptr_t dwActiveProcessorMask;
    uint32_t dwNumberOfProcessors, dwProcessorType, dwAllocationGranularity;
    uint16_t wProcessorLevel, wProcessorRevision;
} SYSTEM_INFO;

static uint32_t processor_count(void)
{
    long n = sysconf(_SC_NPROCESSORS_ONLN);
    return n > 0 ? (uint32_t)n : 1;
}

/* A cpufreq value in kHz as MHz, 0 when the file is missing. */
static uint32_t cpufreq_mhz(uint32_t cpu, const char *name)
{
    char path[96];
    unsigned long khz = 0;
    FILE *f;
    snprintf(path, sizeof path, "/sys/devices/system/cpu/cpu%u/cpufreq/%s", cpu, name);
    f = fopen(path, "r");
    if (!f)
        return 0;
    if (fscanf(f, "%lu", &khz) != 1)
        khz = 0;
    fclose(f);
    return (uint32_t)(khz / 1000);
}

uint32_t CallNtPowerInformation(uint32_t level, void *in, int32_t inSize, void *out, uint32_t outSize)
{
    uint32_t i, n = processor_count();
    PROCESSOR_POWER_INFORMATION *info = out;
    if (level != ProcessorInformation)
        return STATUS_NOT_IMPLEMENTED;
    if (outSize < n * sizeof *info)
        return STATUS_BUFFER_TOO_SMALL;
    for (i = 0; i < n; i++) {
        memset(&info[i], 0, sizeof info[i]);
        info[i].Number = i;
        info[i].MaxMhz = cpufreq_mhz(i, "cpuinfo_max_freq");
        info[i].CurrentMhz = cpufreq_mhz(i, "scaling_cur_freq");
        info[i].MhzLimit = cpufreq_mhz(i, "scaling_max_freq");
    }
    return STATUS_SUCCESS;
}

void GetSystemInfo(SYSTEM_INFO *info)
{
    uint32_t n = processor_count();
    memset(info, 0, sizeof *info);
#if defined(__x86_64__)
    info->wProcessorArchitecture = 9;   /* PROCESSOR_ARCHITECTURE_AMD64 */
#elif defined(__aarch64__)
    info->wProcessorArchitecture = 12;  /* PROCESSOR_ARCHITECTURE_ARM64 */
#endif
    info->dwPageSize = (uint32_t)sysconf(_SC_PAGESIZE);
    info->dwActiveProcessorMask = n >= sizeof(uintptr_t) * 8 ? ~(uintptr_t)0 : ((uintptr_t)1 << n) - 1;
    info->dwNumberOfProcessors = n;
    info->dwAllocationGranularity = 65536;
}
