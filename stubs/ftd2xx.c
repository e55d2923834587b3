/*
 * Stand-in for FTDI's D2XX driver (ftd2xx) and the FT232R/FT245 devices behind it,
 * so that Parallel.exe can run its device jobs where neither can be had.
 * Only the functions that Base.cs calls are here, with its signatures.
 *
 * The attached devices: the environment variable FTD2XX_DEVICES names a folder;
 * each file in it is one device, its name the serial number (16 characters at most),
 * its text the levels of the device's 8 pins as a number (e.g. 255).
 * The folder and the files are read again at each call.
 */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FT_OK 0
#define FT_INVALID_HANDLE 1
#define FT_DEVICE_NOT_FOUND 2
#define FT_DEVICE_NOT_OPENED 3

#define FT_LIST_BY_NUMBER_ONLY 0x80000000u
#define FT_LIST_BY_INDEX 0x40000000u

#define SERIAL_MAX 16
#define HANDLE_MAX 64

struct device {
    int open;
    char serial[SERIAL_MAX + 1];
    unsigned char mask;     /* 1 = output pin */
    unsigned char out;      /* last byte written */
    int levels;             /* pin levels last read from the file */
};

static struct device devices[HANDLE_MAX + 1];   /* handle 0 is never given */

static int is_device(const struct dirent *e)
{
    return e->d_name[0] != '.' && strlen(e->d_name) <= SERIAL_MAX;
}

/* the serial numbers of the attached devices, sorted; returns the count */
static int list_devices(struct dirent ***names)
{
    const char *dir = getenv("FTD2XX_DEVICES");
    int n;

    *names = NULL;
    if (dir == NULL || *dir == '\0') return 0;
    n = scandir(dir, names, is_device, alphasort);
    return n < 0 ? 0 : n;
}

static void free_list(struct dirent **names, int n)
{
    while (n > 0) free(names[--n]);
    free(names);
}

static void device_path(const char *serial, char *path, size_t size, const char *prefix)
{
    snprintf(path, size, "%s/%s%s", getenv("FTD2XX_DEVICES"), prefix, serial);
}

/* the levels of the pins as the file holds them; -1 when the device is gone,
   and the levels last read while the file is being written from outside */
static int read_levels(const char *serial, int last)
{
    char path[4096];
    FILE *f;
    int levels;

    if (getenv("FTD2XX_DEVICES") == NULL) return -1;
    device_path(serial, path, sizeof path, "");
    f = fopen(path, "r");
    if (f == NULL) return -1;
    if (fscanf(f, "%d", &levels) != 1) levels = last;
    fclose(f);
    return levels & 0xFF;
}

/* the output pins take the last byte written, the inputs keep what is set from outside */
static int write_levels(struct device *d)
{
    char path[4096], temp[4096];
    FILE *f;
    int levels = read_levels(d->serial, d->levels);

    if (levels < 0) return FT_DEVICE_NOT_FOUND;
    d->levels = (levels & ~d->mask) | (d->out & d->mask);
    device_path(d->serial, path, sizeof path, "");
    device_path(d->serial, temp, sizeof temp, ".");
    f = fopen(temp, "w");
    if (f == NULL) return FT_DEVICE_NOT_FOUND;
    fprintf(f, "%d\n", d->levels);
    fclose(f);
    return rename(temp, path) == 0 ? FT_OK : FT_DEVICE_NOT_FOUND;   /* never seen half written */
}

static struct device *get_device(int handle)
{
    if (handle < 1 || handle > HANDLE_MAX || !devices[handle].open) return NULL;
    return &devices[handle];
}

int FT_ListDevices(void *arg1, void *arg2, uint32_t flags)
{
    struct dirent **names;
    int n = list_devices(&names);
    int status = FT_OK;

    if (flags & FT_LIST_BY_NUMBER_ONLY) {
        *(int *)arg1 = n;
    } else if (flags & FT_LIST_BY_INDEX) {
        int index = (int)(intptr_t)arg1;
        if (index < 0 || index >= n) status = FT_DEVICE_NOT_FOUND;
        else strcpy((char *)arg2, names[index]->d_name);
    } else {
        status = FT_DEVICE_NOT_FOUND;
    }
    free_list(names, n);
    return status;
}

int FT_OpenEx(const char *serial, int flags, int *handle)
{
    int h, free_handle = 0, levels;

    (void)flags;
    if (serial == NULL || strlen(serial) > SERIAL_MAX) return FT_DEVICE_NOT_FOUND;
    levels = read_levels(serial, 0);
    if (levels < 0) return FT_DEVICE_NOT_FOUND;
    for (h = HANDLE_MAX; h >= 1; h--) {
        if (!devices[h].open) free_handle = h;
        else if (strcmp(devices[h].serial, serial) == 0) return FT_DEVICE_NOT_OPENED;   /* one opener at a time */
    }
    if (free_handle == 0) return FT_DEVICE_NOT_OPENED;
    memset(&devices[free_handle], 0, sizeof devices[free_handle]);
    devices[free_handle].open = 1;
    strcpy(devices[free_handle].serial, serial);
    devices[free_handle].levels = levels;
    *handle = free_handle;
    return FT_OK;
}

int FT_Close(int handle)
{
    struct device *d = get_device(handle);

    if (d == NULL) return FT_INVALID_HANDLE;
    d->open = 0;
    return FT_OK;
}

int FT_ResetDevice(int handle)
{
    struct device *d = get_device(handle);

    if (d == NULL) return FT_INVALID_HANDLE;
    d->mask = 0;
    return FT_OK;
}

int FT_SetBitMode(int handle, unsigned char mask, unsigned char mode)
{
    struct device *d = get_device(handle);

    (void)mode;
    if (d == NULL) return FT_INVALID_HANDLE;
    d->mask = mask;
    return write_levels(d);
}

int FT_Write(int handle, unsigned char *buffer, uint32_t length, uint32_t *written)
{
    struct device *d = get_device(handle);

    if (d == NULL) return FT_INVALID_HANDLE;
    if (length > 0) d->out = buffer[length - 1];
    *written = length;
    return write_levels(d);
}

int FT_GetBitMode(int handle, unsigned char *levels)
{
    struct device *d = get_device(handle);
    int read;

    if (d == NULL) return FT_INVALID_HANDLE;
    read = read_levels(d->serial, d->levels);
    if (read < 0) return FT_DEVICE_NOT_FOUND;
    d->levels = read;
    *levels = (unsigned char)((read & ~d->mask) | (d->out & d->mask));
    return FT_OK;
}
