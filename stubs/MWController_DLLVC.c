/* Stand-in for the MW tag controller and its driver MWController_DLLVC.dll. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define MW_TAG_BUFFER_SIZE 100
#define TALK(...) { if (!port) return -1; __VA_ARGS__; return 0; }

static int port, device, attenuator, mode, count, outputs;
static unsigned int address = 1, interval;
static unsigned char tags[MW_TAG_BUFFER_SIZE][9];
static time_t clock_offset;
static void (*listener)(int);

int MW_Open(int number) { if (number < 1) return -1; port = number; return 0; }
int MW_Close(void) { port = 0; return 0; }

int MW_BootDevice(void) TALK(
    struct tm start = { .tm_year = 100, .tm_mday = 1, .tm_isdst = -1 };
    const char *text = getenv("MW_TAGS");
    char tag[20];
    int used;
    clock_offset = mktime(&start) - time(NULL);
    for (count = 0; text && count < MW_TAG_BUFFER_SIZE && sscanf(text, "%19s%n", tag, &used) == 1; count++, text += used)
    {
        if (strspn(tag, "0123456789abcdefABCDEF") != 18 || tag[18]) return -3;
        for (int i = 0; i < 9; i++) sscanf(tag + 2 * i, "%2hhx", &tags[count][i]);
    })

int MW_ChangeAddress(unsigned int value) TALK(address = value)
int MW_GetAddress(unsigned int *value) TALK(*value = address)
int MW_OpenDevice(unsigned int at) TALK(if (at != address) return -2; device = 1)
int MW_CloseDevice(void) TALK(device = 0)
int MW_ReadStatus(void) TALK(if (!device) return -2)
#define SETTING(name, type, variable) \
    int MW_Set##name(type value) TALK(variable = value) int MW_Get##name(int *value) TALK(*value = variable)
SETTING(Attenuator, int, attenuator)
SETTING(Interval, unsigned int, interval)
SETTING(Mode, int, mode)
int MW_SetClock(void) TALK(clock_offset = 0)

int MW_GetClock(int *year, int *month, int *day, int *hour, int *min, int *sec) TALK(
    time_t now = time(NULL) + clock_offset;
    char text[20];
    strftime(text, sizeof text, "%Y %m %d %H %M %S", localtime(&now));
    sscanf(text, "%d %d %d %d %d %d", year, month, day, hour, min, sec))

int MW_GetBuffer(int *nbr, unsigned char *ids, int size) TALK(
    *nbr = size < count ? size : count;
    memcpy(ids, tags, *nbr * 9);
    memmove(tags, tags[*nbr], (count -= *nbr) * 9))

int MW_RegisterListener(void (*callback)(int)) { listener = callback; return 0; }
int MW_UnregisterListener(void) { listener = NULL; return 0; }
int MW_Dispatch(void) TALK(if (listener && count) listener(count))

static int show(int value) TALK(fprintf(stderr, "MW outputs: %02X\n", outputs = value))
int MW_SetOutput(int output) { return show(outputs | 1 << output); }
int MW_ClearOutput(int output) { return show(outputs & ~(1 << output)); }
int MW_SetOutputPort(int value) { return show(value); }

void MW_GetVersionString(unsigned short *buf, int size)
{
    for (int i = 0; i < size && (buf[i] = i + 1 < size ? "MW stand-in 1.0"[i] : 0); i++);
}
