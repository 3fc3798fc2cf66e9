/*
 * Plain stand-in for the Bae dental sensor driver (baeDentalApi.dll), which can't be had here:
 * one simulated sensor behind exactly the fiAPI_ calls that BaeWrapper imports, found under Mono
 * through the dllmap in NorviTo.dll.config. Arming simulates one exposure about a second later
 * and posts the driver's messages to the caller's window as Mono's own PostMessage does (an X11
 * ClientMessage). The 64 bytes of user data start zeroed: the sensor is unlicensed.
 */
#include <X11/Xlib.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

#include "../exposure.h"

#define FIAPI_OK 0
#define ERR_INVALID_PARM 24
#define ERR_INVALID_DEVID 25
#define ERR_USER_DATA_SIZE 47
#define ERR_USER_DATA_BOUNDARY 48

#define WM_USER 0x400
#define FIWM_XRAY_DETECTED 112
#define FIWM_IMAGE_READY 113

#define DEVICE_ID 1
#define FULL_WIDTH 1500
#define FULL_HEIGHT 1000
#define USER_DATA_SIZE 64
#define EXPOSURE_DELAY_MS 1000

#pragma pack(push, 4)
typedef struct {
    uint8_t devID;
    uint8_t port;
    char sn[128];
    char name[128];
    uint16_t width;
    uint16_t height;
} CAMERA_INFO_TS;
#pragma pack(pop)

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static unsigned long window;
static unsigned int messageBase;
static unsigned int captureMode = 3, binningMode, integrationTime = 700, binningThreshold = 500;
static unsigned short clusterThreshold = 3;
static int dynamicLineCorrection = 1;
/* Counts arm and disarm calls, so that a pending exposure knows whether it still holds. */
static unsigned long armCount;
static int armed;
static uint8_t userData[USER_DATA_SIZE];

static void post(unsigned long wParam, unsigned long lParam)
{
    Display *display = XOpenDisplay(NULL);
    if (!display)
        return;
    XEvent event;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.display = display;
    event.xclient.window = window;
    event.xclient.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = (long)window;
    event.xclient.data.l[1] = (long)messageBase;
    event.xclient.data.l[2] = (long)wParam;
    event.xclient.data.l[3] = (long)lParam;
    XSendEvent(display, window, False, NoEventMask, &event);
    XFlush(display);
    XCloseDisplay(display);
}

static void *exposure(void *arg)
{
    unsigned long count = (unsigned long)arg;
    usleep(EXPOSURE_DELAY_MS * 1000);
    pthread_mutex_lock(&lock);
    int happens = armed && armCount == count && window != 0;
    if (happens)
        armed = 0;
    pthread_mutex_unlock(&lock);
    if (happens) {
        post(FIWM_XRAY_DETECTED, DEVICE_ID);
        post(FIWM_IMAGE_READY, DEVICE_ID);
    }
    return NULL;
}

unsigned int fiAPI_Initialize(void *caller, unsigned int msgBase, int loadCorrData)
{
    pthread_mutex_lock(&lock);
    window = (unsigned long)caller;
    messageBase = msgBase ? msgBase : WM_USER;
    dynamicLineCorrection = loadCorrData;
    pthread_mutex_unlock(&lock);
    return FIAPI_OK;
}

unsigned int fiAPI_Exit(void)
{
    pthread_mutex_lock(&lock);
    window = 0;
    messageBase = 0;
    armed = 0;
    armCount++;
    pthread_mutex_unlock(&lock);
    return FIAPI_OK;
}

unsigned int fiAPI_EnumerateDevices(CAMERA_INFO_TS *devList, unsigned int maxCount, int *count)
{
    if (!devList || !count)
        return ERR_INVALID_PARM;
    *count = 0;
    if (maxCount == 0)
        return FIAPI_OK;
    memset(devList, 0, sizeof *devList);
    devList->devID = DEVICE_ID;
    strcpy(devList->sn, "SIM0000001");
    strcpy(devList->name, "Simulated Bae sensor");
    devList->width = FULL_WIDTH;
    devList->height = FULL_HEIGHT;
    *count = 1;
    return FIAPI_OK;
}

unsigned int fiAPI_SetTriggerMode(uint8_t devID, unsigned int mode)
{
    if (devID != DEVICE_ID)
        return ERR_INVALID_DEVID;
    if (mode > 1)
        return ERR_INVALID_PARM;
    pthread_mutex_lock(&lock);
    armed = mode == 0;
    unsigned long count = ++armCount;
    pthread_mutex_unlock(&lock);
    if (mode == 0) {
        pthread_t thread;
        if (pthread_create(&thread, NULL, exposure, (void *)count) == 0)
            pthread_detach(thread);
    }
    return FIAPI_OK;
}

unsigned int fiAPI_SetIntegrationTime(uint8_t devID, unsigned int time)
{
    if (devID != DEVICE_ID)
        return ERR_INVALID_DEVID;
    if (time < 1 || time > 2500)
        return ERR_INVALID_PARM;
    integrationTime = time;
    return FIAPI_OK;
}

unsigned int fiAPI_SetCaptureMode(uint8_t devID, unsigned int mode)
{
    if (devID != DEVICE_ID)
        return ERR_INVALID_DEVID;
    if (mode > 7)
        return ERR_INVALID_PARM;
    captureMode = mode;
    return FIAPI_OK;
}

unsigned int fiAPI_SetBinningMode(uint8_t devID, unsigned int mode)
{
    if (devID != DEVICE_ID)
        return ERR_INVALID_DEVID;
    if (mode > 1)
        return ERR_INVALID_PARM;
    binningMode = mode;
    return FIAPI_OK;
}

unsigned int fiAPI_QueryBinningMode(uint8_t devID, unsigned int *mode)
{
    if (devID != DEVICE_ID)
        return ERR_INVALID_DEVID;
    if (!mode)
        return ERR_INVALID_PARM;
    *mode = binningMode;
    return FIAPI_OK;
}

unsigned int fiAPI_SetTriggerParameters(uint8_t devID, unsigned int binThreshold, unsigned short clusterCounter)
{
    if (devID != DEVICE_ID)
        return ERR_INVALID_DEVID;
    binningThreshold = binThreshold;
    clusterThreshold = clusterCounter;
    return FIAPI_OK;
}

unsigned int fiAPI_SetDynamicLineCorrection(uint8_t devID, int on)
{
    if (devID != DEVICE_ID)
        return ERR_INVALID_DEVID;
    dynamicLineCorrection = on;
    return FIAPI_OK;
}

/* The corner bitmap marks the sensor's rounded corners, outside its active area, with 0xFF. */
unsigned int fiAPI_GetImage(uint8_t devID, uint16_t *imgBuf, unsigned int width, unsigned int height,
                            uint8_t *cornerBitmap, int swTrig)
{
    if (devID != DEVICE_ID)
        return ERR_INVALID_DEVID;
    unsigned int binning = binningMode ? 2 : 1;
    if (!imgBuf || !cornerBitmap || width != FULL_WIDTH / binning || height != FULL_HEIGHT / binning)
        return ERR_INVALID_PARM;

    synthetic_exposure(imgBuf, (int)width, (int)height, integrationTime / 700.0);

    long radius = height / 6;
    for (long y = 0; y < height; y++) {
        for (long x = 0; x < width; x++) {
            long cx = x < radius ? radius : x >= (long)width - radius ? (long)width - radius - 1 : x;
            long cy = y < radius ? radius : y >= (long)height - radius ? (long)height - radius - 1 : y;
            int outside = (x - cx) * (x - cx) + (y - cy) * (y - cy) > radius * radius;
            cornerBitmap[y * width + x] = outside ? 0xFF : 0;
            if (outside)
                imgBuf[y * width + x] = 0;
        }
    }
    return FIAPI_OK;
}

unsigned int fiAPI_EnableLog(unsigned int mode)
{
    return FIAPI_OK;
}

unsigned int fiAPI_SetLogLevel(unsigned int level)
{
    return FIAPI_OK;
}

unsigned int fiAPI_SetLogMedia(unsigned int media, const char *logFilePath, int addTimeStamp, int splitFile,
                               unsigned int fsLimit, int appendTs2File)
{
    return FIAPI_OK;
}

unsigned int fiAPI_SetLogFileFolder(const char *folder)
{
    return FIAPI_OK;
}

unsigned int fiAPI_SetCorrectionFileFolder(const char *folder)
{
    return FIAPI_OK;
}

static unsigned int check_user_data(uint8_t devID, unsigned int offset, const uint8_t *buffer, unsigned int bufSize)
{
    if (devID != DEVICE_ID)
        return ERR_INVALID_DEVID;
    if (!buffer)
        return ERR_INVALID_PARM;
    if (bufSize < 1 || bufSize > USER_DATA_SIZE)
        return ERR_USER_DATA_SIZE;
    if (offset > USER_DATA_SIZE || offset + bufSize > USER_DATA_SIZE)
        return ERR_USER_DATA_BOUNDARY;
    return FIAPI_OK;
}

unsigned int fiAPI_WriteUserData(uint8_t devID, unsigned int offset, const uint8_t *buffer, unsigned int bufSize)
{
    unsigned int result = check_user_data(devID, offset, buffer, bufSize);
    if (result == FIAPI_OK)
        memcpy(userData + offset, buffer, bufSize);
    return result;
}

unsigned int fiAPI_ReadUserData(uint8_t devID, unsigned int offset, uint8_t *buffer, unsigned int bufSize)
{
    unsigned int result = check_user_data(devID, offset, buffer, bufSize);
    if (result == FIAPI_OK)
        memcpy(buffer, userData + offset, bufSize);
    return result;
}
