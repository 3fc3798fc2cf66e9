/*
 * Plain stand-in for the e2v sensor driver (IO_XRayUSB_MD_VC80.dll), which can't be had here:
 * one simulated sensor of type eDemoniac600 behind exactly the XRay_ calls that e2vWrapper
 * makes, found under Mono through the dllmap in NorviTo.dll.config. A call returns nonzero on
 * success and 0 on failure, with the reason from XRay_GetLastError. An armed sensor has its
 * image ready about a second later. The EEPROM block starts zeroed: the sensor is unlicensed.
 * The registered callbacks are kept but never called.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/time.h>
#include <unistd.h>

#include "../exposure.h"

#define XRAY_ERR_NONE 0
#define XRAY_ERR_INVALID_HANDLE -1
#define XRAY_ERR_INVALID_PARAM -2
#define XRAY_ERR_FILE_ACCESS -8
#define XRAY_ERR_USB_DEVICE_NOT_CONNECTED -11
#define XRAY_ERR_TIMED_OUT -13
#define XRAY_ERR_INVALID_MODE -14

#define NAME_SIZE 260
#define DEVICE_NAME "XRAYUSB-SIM-0"
#define SENSOR_TYPE 2 /* eDemoniac600 */
#define FULL_WIDTH 1050
#define FULL_HEIGHT 1580
#define EXPOSURE_DELAY_MS 1000
#define MAX_HANDLES 8

#pragma pack(push, 1)
typedef struct {
    char pcDeviceName[NAME_SIZE];
    char pcModelName[32];
    uint8_t LinkSpeedUsb;
    uint8_t cInUse;
    int32_t eSensorType;
} XRay_DEVICE_INFO;

typedef struct {
    uint8_t pcUserName[16];
    uint8_t pcSpare1[16];
    uint8_t pcSpare2[32];
} XRay_EEPROM_INFO;

typedef struct {
    uint16_t usWidth;
    uint16_t usHeight;
    uint8_t pcChipNumber[3];
    uint8_t pcChipVersion[1];
    uint8_t pcClientCode[2];
    uint8_t pcClientVar[2];
    uint8_t pcSerialNumber[4];
    uint8_t pcID[4];
    uint8_t pcLaserUnicID[8];
    XRay_EEPROM_INFO EepromInfo;
} XRay_SENSOR_INFO;

typedef struct {
    int32_t nIntegerMode;
    int32_t nIntegrationTime;
    int32_t nBiningMode;
    int32_t nTriggerMode;
    int32_t nTriggeringLevel;
    int32_t nChainOffsetSelection;
    int32_t nManualChainOffset;
    int32_t nAutoRearm;
    int32_t nGain;
    int32_t nReserved[8];
} XRay_PARAM_DEMONIAC_600;
#pragma pack(pop)

/* One open handle: the handle value is the address of its slot. */
typedef struct {
    int open;
    XRay_PARAM_DEMONIAC_600 params;
    int armed;
    long long readyAt;
    void *callback;
} Handle;

static Handle handles[MAX_HANDLES];
static XRay_EEPROM_INFO eeprom;
static const uint8_t serialNumber[4] = { 0x00, 0x0F, 0x42, 0x41 };
static void *plugCallback;
static int lastError = XRAY_ERR_NONE;

static int fail(int error)
{
    lastError = error;
    return 0;
}

static Handle *find(void *hDevice)
{
    for (int i = 0; i < MAX_HANDLES; i++)
        if (hDevice == &handles[i] && handles[i].open)
            return &handles[i];
    return NULL;
}

static long long now_ms(void)
{
    struct timeval tv;
    gettimeofday(&tv, NULL);
    return (long long)tv.tv_sec * 1000 + tv.tv_usec / 1000;
}

static int width_of(Handle *h) { return h->params.nBiningMode ? FULL_WIDTH / 2 : FULL_WIDTH; }
static int height_of(Handle *h) { return h->params.nBiningMode ? FULL_HEIGHT / 2 : FULL_HEIGHT; }

int XRay_SearchDevices(char *pDeviceList, int *pDeviceCount, unsigned int ulFlags)
{
    if (!pDeviceList || !pDeviceCount || *pDeviceCount < 1)
        return fail(XRAY_ERR_INVALID_PARAM);
    memset(pDeviceList, 0, NAME_SIZE);
    strcpy(pDeviceList, DEVICE_NAME);
    *pDeviceCount = 1;
    return 1;
}

int XRay_GetDeviceInfo(const char *pcDeviceName, XRay_DEVICE_INFO *pDeviceInfo)
{
    if (!pDeviceInfo)
        return fail(XRAY_ERR_INVALID_PARAM);
    if (!pcDeviceName || strcmp(pcDeviceName, DEVICE_NAME) != 0)
        return fail(XRAY_ERR_USB_DEVICE_NOT_CONNECTED);
    memset(pDeviceInfo, 0, sizeof *pDeviceInfo);
    strcpy(pDeviceInfo->pcDeviceName, DEVICE_NAME);
    strcpy(pDeviceInfo->pcModelName, "Simulated 600");
    pDeviceInfo->LinkSpeedUsb = 1;
    for (int i = 0; i < MAX_HANDLES; i++)
        pDeviceInfo->cInUse |= handles[i].open;
    pDeviceInfo->eSensorType = SENSOR_TYPE;
    return 1;
}

int XRay_OpenDevice(const char *pcDeviceName, void **hDevice)
{
    if (!hDevice)
        return fail(XRAY_ERR_INVALID_PARAM);
    if (!pcDeviceName || strcmp(pcDeviceName, DEVICE_NAME) != 0)
        return fail(XRAY_ERR_USB_DEVICE_NOT_CONNECTED);
    for (int i = 0; i < MAX_HANDLES; i++) {
        if (!handles[i].open) {
            memset(&handles[i], 0, sizeof handles[i]);
            handles[i].open = 1;
            handles[i].params.nIntegrationTime = 700;
            *hDevice = &handles[i];
            return 1;
        }
    }
    return fail(XRAY_ERR_INVALID_HANDLE);
}

int XRay_CloseDevice(void *hDevice)
{
    Handle *h = find(hDevice);
    if (!h)
        return fail(XRAY_ERR_INVALID_HANDLE);
    h->open = 0;
    return 1;
}

int XRay_GetSensorInfo(void *hDevice, XRay_SENSOR_INFO *pSensorInfo)
{
    Handle *h = find(hDevice);
    if (!h)
        return fail(XRAY_ERR_INVALID_HANDLE);
    if (!pSensorInfo)
        return fail(XRAY_ERR_INVALID_PARAM);
    memset(pSensorInfo, 0, sizeof *pSensorInfo);
    pSensorInfo->usWidth = (uint16_t)width_of(h);
    pSensorInfo->usHeight = (uint16_t)height_of(h);
    memcpy(pSensorInfo->pcSerialNumber, serialNumber, sizeof serialNumber);
    pSensorInfo->EepromInfo = eeprom;
    return 1;
}

int XRay_SetSensorInfo(void *hDevice, XRay_EEPROM_INFO EepromInfo)
{
    if (!find(hDevice))
        return fail(XRAY_ERR_INVALID_HANDLE);
    eeprom = EepromInfo;
    return 1;
}

int XRay_SetParameters(void *hDevice, const XRay_PARAM_DEMONIAC_600 *pParams, int eSensorType)
{
    Handle *h = find(hDevice);
    if (!h)
        return fail(XRAY_ERR_INVALID_HANDLE);
    if (!pParams || eSensorType != SENSOR_TYPE)
        return fail(XRAY_ERR_INVALID_PARAM);
    h->params = *pParams;
    return 1;
}

int XRay_ArmDevice(void *hDevice, int nMode)
{
    Handle *h = find(hDevice);
    if (!h)
        return fail(XRAY_ERR_INVALID_HANDLE);
    h->armed = 1;
    h->readyAt = now_ms() + EXPOSURE_DELAY_MS;
    return 1;
}

int XRay_DisarmDevice(void *hDevice)
{
    Handle *h = find(hDevice);
    if (!h)
        return fail(XRAY_ERR_INVALID_HANDLE);
    h->armed = 0;
    return 1;
}

/* Waits up to nTimeout ms for the armed sensor's image; nonzero once, when it is ready. */
int XRay_WaitForImage(void *hDevice, int nTimeout)
{
    Handle *h = find(hDevice);
    if (!h)
        return fail(XRAY_ERR_INVALID_HANDLE);
    if (!h->armed)
        return fail(XRAY_ERR_INVALID_MODE);
    long long wait = h->readyAt - now_ms();
    if (wait > nTimeout) {
        usleep((useconds_t)nTimeout * 1000);
        return fail(XRAY_ERR_TIMED_OUT);
    }
    if (wait > 0)
        usleep((useconds_t)wait * 1000);
    h->armed = 0;
    return 1;
}

int XRay_GetImageFileSize(void *hDevice, int *pFileSize)
{
    Handle *h = find(hDevice);
    if (!h)
        return fail(XRAY_ERR_INVALID_HANDLE);
    if (!pFileSize)
        return fail(XRAY_ERR_INVALID_PARAM);
    *pFileSize = width_of(h) * height_of(h) * 2;
    return 1;
}

int XRay_GetImageFile(void *hDevice, uint16_t *pImageFile, int nBufferImageSize, void *pContextualDatas,
                      int nContextualDatasSize)
{
    Handle *h = find(hDevice);
    if (!h)
        return fail(XRAY_ERR_INVALID_HANDLE);
    if (!pImageFile || nBufferImageSize < width_of(h) * height_of(h) * 2)
        return fail(XRAY_ERR_INVALID_PARAM);
    synthetic_exposure(pImageFile, width_of(h), height_of(h), h->params.nIntegrationTime / 700.0);
    return 1;
}

int XRay_GetLastError(void)
{
    return lastError;
}

int XRay_RegisterCallBackPlugDevice(void *pCallBack)
{
    plugCallback = pCallBack;
    return 1;
}

int XRay_UnregisterCallBack(void *pCallBack)
{
    plugCallback = NULL;
    return 1;
}

int XRay_RegisterDeviceCallback(void *hDevice, void *pCallBack)
{
    Handle *h = find(hDevice);
    if (!h)
        return fail(XRAY_ERR_INVALID_HANDLE);
    h->callback = pCallBack;
    return 1;
}

int XRay_UnregisterDeviceCallback(void *hDevice, void *pCallBack)
{
    Handle *h = find(hDevice);
    if (!h)
        return fail(XRAY_ERR_INVALID_HANDLE);
    h->callback = NULL;
    return 1;
}

int XRay_LoadCorrectionImageFile(void *hDevice, const char *pcCorrectionImageFile)
{
    if (!find(hDevice))
        return fail(XRAY_ERR_INVALID_HANDLE);
    FILE *f = pcCorrectionImageFile ? fopen(pcCorrectionImageFile, "rb") : NULL;
    if (!f)
        return fail(XRAY_ERR_FILE_ACCESS);
    fclose(f);
    return 1;
}
