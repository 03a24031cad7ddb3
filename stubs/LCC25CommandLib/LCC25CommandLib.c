/*
 * LCC25CommandLib.c - device SIMULATOR for the LCC25 liquid-crystal controller.
 *
 * This is a stand-in for the device's native command library, written for this
 * project so that the plugin's P/Invoke layer (LCC25CommandProvider.cs) can be
 * exercised on Linux under Mono without hardware or the real Windows DLL. It is
 * not derived from the real library; it only implements the functions the C#
 * code calls, with the same names and cdecl C signatures.
 *
 * Build (Mono loads it by this exact file name from beside the test assembly):
 *
 *     gcc -shared -fPIC -o LCC25CommandLib_win32.dll LCC25CommandLib.c
 *
 * Choosing the simulated devices:
 *
 *     LCC25_SIM_SERIALS=SN001,SN002     two devices, ports SIM1 and SIM2
 *     LCC25_SIM_SERIALS unset or empty  no devices
 *
 * The variable is read anew on every call, so a test can make devices appear or
 * disappear while the process runs (under Mono, Environment.SetEnvironmentVariable
 * changes the real process environment). Empty entries and serials longer than
 * MAX_SERIAL characters are ignored. A handle whose serial is no longer listed
 * behaves like an unplugged device: every call on it fails, but Close still frees it.
 *
 * Status convention: 0 = success, nonzero = error. Open returns a handle >= 0
 * (a slot index) or -1.
 */

#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define HARDWARE_VERSION "1.0.0"
#define MAX_HANDLES 8
#define MAX_SERIAL 63
#define ID_BUFFER 256 /* the caller of GetId passes 256 bytes */

#define DEFAULT_VOLTAGE1 5.0
#define DEFAULT_VOLTAGE2 10.0
#define DEFAULT_FREQUENCY 10.0
#define DEFAULT_OUTPUT_MODE 1
#define DEFAULT_OUTPUT_ENABLE 0
#define DEFAULT_EXT_MODULATION 0
#define DEFAULT_REMOTE 0

enum { OK = 0, ERR_HANDLE = 1, ERR_UNPLUGGED = 2, ERR_RANGE = 3, ERR_ARG = 4 };

typedef struct {
    int in_use;
    char serial[MAX_SERIAL + 1];
    double voltage1, voltage2, frequency;
    int output_mode, output_enable, ext_modulation, remote;
} Device;

static Device table[MAX_HANDLES];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* ---- the device list from LCC25_SIM_SERIALS ---------------------------- */

/* Finds the next usable serial at or after *pos; sets *start and *len, and advances *pos. */
static int next_serial(const char **pos, const char **start, size_t *len)
{
    const char *p = *pos;
    while (p && *p) {
        const char *end = strchr(p, ',');
        size_t n = end ? (size_t)(end - p) : strlen(p);
        const char *tok = p;
        p = end ? end + 1 : p + n;
        if (n > 0 && n <= MAX_SERIAL) {
            *pos = p;
            *start = tok;
            *len = n;
            return 1;
        }
    }
    *pos = p;
    return 0;
}

static int is_listed(const char *serial)
{
    const char *pos = getenv("LCC25_SIM_SERIALS"), *tok;
    size_t n;
    while (next_serial(&pos, &tok, &n))
        if (strlen(serial) == n && strncmp(serial, tok, n) == 0)
            return 1;
    return 0;
}

int List(unsigned char *b, int size)
{
    const char *pos, *tok;
    size_t n, used = 0;
    int count = 0;
    char entry[MAX_SERIAL + 80];

    if (b == NULL || size <= 0)
        return 0;
    b[0] = '\0';
    pthread_mutex_lock(&lock);
    pos = getenv("LCC25_SIM_SERIALS");
    while (next_serial(&pos, &tok, &n)) {
        int len = snprintf(entry, sizeof entry, "%s%.*s,SIMULATOR&DEVICE&LCC25&Thorlabs&SIM%d",
                           count ? "," : "", (int)n, tok, count + 1);
        if (used + (size_t)len + 1 > (size_t)size)
            break; /* only whole entries, always NUL-terminated */
        memcpy(b + used, entry, (size_t)len + 1);
        used += (size_t)len;
        count++;
    }
    pthread_mutex_unlock(&lock);
    return count;
}

/* ---- handles ------------------------------------------------------------ */

static void set_defaults(Device *d)
{
    d->voltage1 = DEFAULT_VOLTAGE1;
    d->voltage2 = DEFAULT_VOLTAGE2;
    d->frequency = DEFAULT_FREQUENCY;
    d->output_mode = DEFAULT_OUTPUT_MODE;
    d->output_enable = DEFAULT_OUTPUT_ENABLE;
    d->ext_modulation = DEFAULT_EXT_MODULATION;
    d->remote = DEFAULT_REMOTE;
}

int Open(const char *serialNo, int nBaud, int timeout)
{
    int h = -1;
    (void)nBaud;
    (void)timeout;
    if (serialNo == NULL)
        return -1;
    pthread_mutex_lock(&lock);
    if (is_listed(serialNo)) {
        for (int i = 0; i < MAX_HANDLES; i++) {
            if (!table[i].in_use) {
                table[i].in_use = 1;
                strcpy(table[i].serial, serialNo); /* length checked by is_listed */
                set_defaults(&table[i]);
                h = i;
                break;
            }
        }
    }
    pthread_mutex_unlock(&lock);
    return h;
}

int Close(int hdl)
{
    int status = ERR_HANDLE;
    pthread_mutex_lock(&lock);
    if (hdl >= 0 && hdl < MAX_HANDLES && table[hdl].in_use) {
        table[hdl].in_use = 0;
        status = OK;
    }
    pthread_mutex_unlock(&lock);
    return status;
}

/* Locks the table and returns the live device for hdl, or NULL (lock released)
   with *status set. Every successful call must be paired with release(). */
static Device *acquire(int hdl, int *status)
{
    pthread_mutex_lock(&lock);
    if (hdl < 0 || hdl >= MAX_HANDLES || !table[hdl].in_use) {
        *status = ERR_HANDLE;
    } else if (!is_listed(table[hdl].serial)) {
        *status = ERR_UNPLUGGED;
    } else {
        *status = OK;
        return &table[hdl];
    }
    pthread_mutex_unlock(&lock);
    return NULL;
}

static void release(void) { pthread_mutex_unlock(&lock); }

int GetId(int hdl, unsigned char *d)
{
    int status;
    Device *dev;
    if (d == NULL)
        return ERR_ARG;
    if ((dev = acquire(hdl, &status)) == NULL)
        return status;
    /* The serial is at most MAX_SERIAL chars, so this always fits in 255 + NUL. */
    snprintf((char *)d, ID_BUFFER, "*idn?\rTHORLABS LCC25 %s %s\r> ", dev->serial, HARDWARE_VERSION);
    release();
    return OK;
}

/* ---- setters and getters ------------------------------------------------ */

/* Each setter checks the range (NaN fails the comparison) before storing. */
#define DEFINE_SETTER(name, type, field, lo, hi)            \
    int name(int hdl, type value)                           \
    {                                                       \
        int status;                                         \
        Device *dev;                                        \
        if (!(value >= (lo) && value <= (hi)))              \
            return ERR_RANGE;                               \
        if ((dev = acquire(hdl, &status)) == NULL)          \
            return status;                                  \
        dev->field = value;                                 \
        release();                                          \
        return OK;                                          \
    }

#define DEFINE_GETTER(name, type, field)                    \
    int name(int hdl, type *value)                          \
    {                                                       \
        int status;                                         \
        Device *dev;                                        \
        if (value == NULL)                                  \
            return ERR_ARG;                                 \
        if ((dev = acquire(hdl, &status)) == NULL)          \
            return status;                                  \
        *value = dev->field;                                \
        release();                                          \
        return OK;                                          \
    }

DEFINE_SETTER(SetVoltage1, double, voltage1, 0.0, 25.0)
DEFINE_SETTER(SetVoltage2, double, voltage2, 0.0, 25.0)
DEFINE_SETTER(SetModulationFrequency, double, frequency, 0.5, 150.0)
DEFINE_SETTER(SetOutputMode, int, output_mode, 0, 2)
DEFINE_SETTER(SetOutputEnable, int, output_enable, 0, 1)
DEFINE_SETTER(SetExternalModulation, int, ext_modulation, 0, 1)
DEFINE_SETTER(SetRemote, int, remote, 0, 1)

DEFINE_GETTER(GetVoltage1, double, voltage1)
DEFINE_GETTER(GetVoltage2, double, voltage2)
DEFINE_GETTER(GetModulationFrequency, double, frequency)
DEFINE_GETTER(GetOutputMode, int, output_mode)
DEFINE_GETTER(GetOutputEnable, int, output_enable)
DEFINE_GETTER(GetExternalModulation, int, ext_modulation)

int RestoreDefaultParameters(int hdl)
{
    int status;
    Device *dev;
    if ((dev = acquire(hdl, &status)) == NULL)
        return status;
    set_defaults(dev);
    release();
    return OK;
}
