/* Stand-in for the SetupAPI device-interface functions of setupapi.dll (Windows): SetupDiGetClassDevsW,
 * SetupDiEnumDeviceInterfaces, SetupDiGetDeviceInterfaceDetailW and SetupDiDestroyDeviceInfoList. The
 * machine has one device with a device interface: the simulated HART modem's function driver
 * (shared/hart_modem.h), always present. A set asked for with DIGCF_DEVICEINTERFACE and that interface
 * class holds its one interface; any other set is empty. Sizes (cbSize) are checked as Windows checks
 * them, and errors are reported through the last error (errno, which Mono keeps as the last Win32 error). */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#include "../shared/hart_modem.h"

#define DIGCF_DEVICEINTERFACE 0x10
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INVALID_USER_BUFFER 1784
#define SPINT_ACTIVE 1

typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

typedef struct { uint32_t cbSize; GUID InterfaceClassGuid; uint32_t Flags; uintptr_t Reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { uint32_t cbSize; GUID ClassGuid; uint32_t DevInst; uintptr_t Reserved; } SP_DEVINFO_DATA;

/* A device information set: how many interfaces it holds (0 or 1). */
typedef struct { uint32_t magic; int count; } DevInfoSet;

#define SET_MAGIC 0x53444953u

static const uint8_t modem_guid[16] = { HART_MODEM_FDO_GUID_BYTES };

static int fail(int error)
{
    errno = error;
    return 0;
}

static DevInfoSet *lookup(void *handle)
{
    DevInfoSet *set = handle;
    return (set != NULL && set != (void *)(intptr_t)-1 && set->magic == SET_MAGIC) ? set : NULL;
}

void *SetupDiGetClassDevsW(const GUID *class_guid, const uint16_t *enumerator, void *parent, uint32_t flags)
{
    DevInfoSet *set = calloc(1, sizeof *set);

    (void)enumerator;
    (void)parent;
    if (set == NULL)
    {
        errno = ENOMEM;
        return (void *)(intptr_t)-1;
    }
    set->magic = SET_MAGIC;
    set->count = (flags & DIGCF_DEVICEINTERFACE) && class_guid != NULL && memcmp(class_guid, modem_guid, 16) == 0;
    errno = 0;
    return set;
}

int SetupDiEnumDeviceInterfaces(void *handle, SP_DEVINFO_DATA *device, const GUID *interface_guid, uint32_t index, SP_DEVICE_INTERFACE_DATA *data)
{
    DevInfoSet *set = lookup(handle);

    (void)device;
    if (set == NULL)
        return fail(ERROR_INVALID_HANDLE);
    if (data == NULL || interface_guid == NULL)
        return fail(ERROR_INVALID_PARAMETER);
    if (data->cbSize != sizeof *data)
        return fail(ERROR_INVALID_USER_BUFFER);
    if ((int)index >= set->count || memcmp(interface_guid, modem_guid, 16) != 0)
        return fail(ERROR_NO_MORE_ITEMS);
    memcpy(&data->InterfaceClassGuid, modem_guid, 16);
    data->Flags = SPINT_ACTIVE;
    data->Reserved = (uintptr_t)set;
    errno = 0;
    return 1;
}

int SetupDiGetDeviceInterfaceDetailW(void *handle, const SP_DEVICE_INTERFACE_DATA *data, void *detail, uint32_t detail_size, uint32_t *required, SP_DEVINFO_DATA *device)
{
    static const char path[] = HART_MODEM_FDO_PATH;
    /* DWORD cbSize followed by the WCHAR path; the fixed part is 8 bytes with 64-bit packing, 6 without */
    const uint32_t fixed = sizeof(void *) == 8 ? 8 : 6;
    const uint32_t needed = 4 + (uint32_t)sizeof path * 2;
    DevInfoSet *set = lookup(handle);
    uint16_t *out;
    size_t i;

    if (set == NULL)
        return fail(ERROR_INVALID_HANDLE);
    if (data == NULL || data->Reserved != (uintptr_t)set)
        return fail(ERROR_INVALID_PARAMETER);
    if (required != NULL)
        *required = needed;
    if (detail == NULL || detail_size < needed)
        return fail(ERROR_INSUFFICIENT_BUFFER);
    if (*(uint32_t *)detail != fixed)
        return fail(ERROR_INVALID_USER_BUFFER);
    if (device != NULL)
    {
        if (device->cbSize != sizeof *device)
            return fail(ERROR_INVALID_USER_BUFFER);
        memset(&device->ClassGuid, 0, sizeof device->ClassGuid);
        device->DevInst = 1;
    }
    out = (uint16_t *)((char *)detail + 4);
    for (i = 0; i < sizeof path; i++)
        out[i] = (unsigned char)path[i];
    errno = 0;
    return 1;
}

int SetupDiDestroyDeviceInfoList(void *handle)
{
    DevInfoSet *set = lookup(handle);

    if (set == NULL)
        return fail(ERROR_INVALID_HANDLE);
    set->magic = 0;
    free(set);
    errno = 0;
    return 1;
}
