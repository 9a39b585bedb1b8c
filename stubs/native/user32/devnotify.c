/* Stand-in for the device-notification functions of user32.dll (Windows): RegisterDeviceNotificationW and
 * UnregisterDeviceNotification. A registration for a window and a device-interface (or port) filter is
 * accepted and handed back as a handle; no plug-and-play happens here, so no WM_DEVICECHANGE is ever sent
 * to the window. Errors are reported through the last error (errno, which Mono keeps as the last Win32
 * error). */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>

#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_DATA 13
#define ERROR_INVALID_PARAMETER 87
#define DBT_DEVTYP_PORT 3
#define DBT_DEVTYP_DEVICEINTERFACE 5

typedef struct { uint32_t size, devicetype, reserved; } DEV_BROADCAST_HDR;

typedef struct { uint32_t magic; void *recipient; uint32_t devicetype; } Registration;

#define REG_MAGIC 0x52474E44u

void *RegisterDeviceNotificationW(void *recipient, const DEV_BROADCAST_HDR *filter, uint32_t flags)
{
    Registration *reg;

    (void)flags;
    if (recipient == NULL)
    {
        errno = ERROR_INVALID_HANDLE;
        return NULL;
    }
    if (filter == NULL || filter->size < sizeof *filter)
    {
        errno = ERROR_INVALID_PARAMETER;
        return NULL;
    }
    if (filter->devicetype != DBT_DEVTYP_DEVICEINTERFACE && filter->devicetype != DBT_DEVTYP_PORT)
    {
        errno = ERROR_INVALID_DATA;
        return NULL;
    }
    reg = malloc(sizeof *reg);
    if (reg == NULL)
    {
        errno = ENOMEM;
        return NULL;
    }
    reg->magic = REG_MAGIC;
    reg->recipient = recipient;
    reg->devicetype = filter->devicetype;
    errno = 0;
    return reg;
}

int UnregisterDeviceNotification(void *handle)
{
    Registration *reg = handle;

    if (reg == NULL || reg->magic != REG_MAGIC)
    {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    reg->magic = 0;
    free(reg);
    errno = 0;
    return 1;
}
