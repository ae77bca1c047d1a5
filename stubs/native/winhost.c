/*
 * Stand-in for the Windows system DLLs the programs call (kernel32.dll GetSystemDirectory, setupapi.dll SetupDi*,
 * Mscms.dll WcsSetCalibrationManagementState) on machines without Windows. Built by the normal build as
 * stubs/native/lib/{kernel32,setupapi,Mscms}.dll and found through LD_LIBRARY_PATH.
 * The system folder is "/"; the device list holds the hardware IDs in env WINHOST_DEVICES (';'-separated), all present.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define SPDRP_HARDWAREID 1
#define REG_MULTI_SZ 7

typedef struct
{
    uint32_t cbSize;
    uint8_t classGuid[16];
    uint32_t devInst;
    void *reserved;
} SP_DEVINFO_DATA;

typedef struct
{
    int count;
    char *ids[64];
} DEVICE_LIST;

uint32_t GetSystemDirectory(uint16_t *buffer, uint32_t size)
{
    if (buffer == NULL || size < 2)
    {
        return 2;
    }
    buffer[0] = '/';
    buffer[1] = 0;
    return 1;
}

int WcsSetCalibrationManagementState(int managementEnabled)
{
    return 1;
}

/* The devices of WINHOST_DEVICES whose enumerator (the part before the first '\') is the one asked for. */
void *SetupDiGetClassDevs(const void *classGuid, const uint16_t *enumerator, void *hwndParent, uint32_t flags)
{
    DEVICE_LIST *list = calloc(1, sizeof(DEVICE_LIST));
    char wanted[64] = "";
    for (int i = 0; enumerator != NULL && enumerator[i] != 0 && i < 63; i++)
    {
        wanted[i] = (char)enumerator[i];
    }
    const char *devices = getenv("WINHOST_DEVICES");
    char *copy = strdup(devices != NULL ? devices : "");
    for (char *id = strtok(copy, ";"); id != NULL && list->count < 64; id = strtok(NULL, ";"))
    {
        size_t length = strlen(wanted);
        if (length == 0 || (strncasecmp(id, wanted, length) == 0 && id[length] == '\\'))
        {
            list->ids[list->count++] = strdup(id);
        }
    }
    free(copy);
    return list;
}

int SetupDiEnumDeviceInfo(void *deviceInfoSet, uint32_t memberIndex, SP_DEVINFO_DATA *deviceInfoData)
{
    DEVICE_LIST *list = deviceInfoSet;
    if (list == NULL || deviceInfoData == NULL || memberIndex >= (uint32_t)list->count)
    {
        return 0;
    }
    deviceInfoData->devInst = memberIndex;
    return 1;
}

/* The hardware ID as a UTF-16 multi-string. */
int SetupDiGetDeviceRegistryProperty(void *deviceInfoSet, SP_DEVINFO_DATA *deviceInfoData, uint32_t property,
                                     uint32_t *propertyRegDataType, uint8_t *propertyBuffer, uint32_t propertyBufferSize,
                                     uint32_t *requiredSize)
{
    DEVICE_LIST *list = deviceInfoSet;
    if (list == NULL || deviceInfoData == NULL || deviceInfoData->devInst >= (uint32_t)list->count || property != SPDRP_HARDWAREID)
    {
        return 0;
    }
    const char *id = list->ids[deviceInfoData->devInst];
    uint32_t needed = (uint32_t)(strlen(id) + 2) * 2;
    if (requiredSize != NULL)
    {
        *requiredSize = needed;
    }
    if (propertyRegDataType != NULL)
    {
        *propertyRegDataType = REG_MULTI_SZ;
    }
    if (propertyBuffer == NULL || propertyBufferSize < needed)
    {
        return 0;
    }
    memset(propertyBuffer, 0, needed);
    for (size_t i = 0; id[i] != 0; i++)
    {
        propertyBuffer[i * 2] = (uint8_t)id[i];
    }
    return 1;
}

int SetupDiDestroyDeviceInfoList(void *deviceInfoSet)
{
    DEVICE_LIST *list = deviceInfoSet;
    if (list == NULL)
    {
        return 0;
    }
    for (int i = 0; i < list->count; i++)
    {
        free(list->ids[i]);
    }
    free(list);
    return 1;
}
