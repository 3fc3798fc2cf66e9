using BitFactory.Logging;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace NorviTo.Wrappers
{
    /// <summary>
    /// Wraps the vendor dental sensor driver: every driver call's return code goes through
    /// CheckXrayReturn, so any nonzero code is logged and thrown as an exception, which aborts the
    /// calling method partway through.
    /// </summary>
    public class BaeWrapper : IXrayWrapper
    {
        #region Event Messages

        // I-API return code definitions
        const uint FIAPI_OK = 0;
        const uint ERR_WAIT_OBJ = 1;
        const uint ERR_CTRL_EP = 2;
        const uint ERR_USB_DEV = 3;
        const uint ERR_CTRLEP_RD = 4;
        const uint ERR_CTRLEP_WR = 5;
        const uint ERR_CYPRESS_DEV = 6;
        const uint ERR_MUTEX = 7;
        const uint ERR_TIMING_FILE = 8;
        const uint ERR_FPGA_RD = 9;
        const uint ERR_FPGA_WR = 10;
        const uint ERR_BULK_EP = 11;
        const uint ERR_INTR_EP = 12;
        const uint ERR_BULK_XFER = 13;
        const uint ERR_INTR_XFER = 14;
        const uint ERR_API_WINDOW = 15;
        const uint ERR_PKT_SIZE = 16;
        const uint ERR_POLL_TIMER = 17;
        const uint ERR_ALLOC_MEM = 18;
        const uint ERR_INVALID_FOLDER = 19;
        const uint ERR_NEW_DEVICE = 20;
        const uint ERR_OLD_DEVICE = 21;
        const uint ERR_CF_FLAT = 22;
        const uint ERR_MULT_INST = 23;
        const uint ERR_INVALID_PARM = 24;
        const uint ERR_INVALID_DEVID = 25;
        const uint ERR_FLAT_NOT_LOAD = 26;
        const uint ERR_DARK_NOT_LOAD = 27;
        const uint ERR_DFM_NOT_LOAD = 28;
        const uint ERR_CAM_NOT_IDLE = 29;
        const uint ERR_CAM_NOT_IMG_RDY = 30;
        const uint ERR_TIMEOUT_IMG_RDY = 31;
        const uint ERR_TIMEOUT_FLASH = 32;
        const uint ERR_FPGA_FILE = 33;
        const uint ERR_FPGA_FILE_ERR = 34;
        const uint ERR_MCU_FILE = 35;
        const uint ERR_INVALID_SN = 36;

        const uint ERR_BUF_SIZE = 37;
        const uint ERR_FLASH_ERASE = 38;
        const uint ERR_FLASH_WRITE = 39;
        const uint ERR_FLASH_READ = 40;
        const uint ERR_FUNC_NOT_SUPPORT = 41;
        const uint ERR_SAVE_FILE = 42;
        const uint ERR_OPEN_FILE = 43;
        const uint ERR_CORR_FLASH_DATA = 44;
        const uint ERR_CORR_FLASH_CRC = 45;
        const uint ERR_IMAGE_ALREADY_READ = 46;

        const uint ERR_USER_DATA_SIZE = 47;
        const uint ERR_USER_DATA_BOUNDARY = 48;
        const uint ERR_FLASH_EEPROM_UPDATE = 49;
        const uint ERR_FLASH_EEPROM_CRC_DIFF = 50;

        // Messages defined by I-API after the application registers 
        // with I-API by calling fiAPI_Initialize(PPAPI_PARM_newInst) 

        const uint FIWM_DEV_PLUGIN = 100;	// 100	Device Plug-in message 
        const uint FIWM_DEV_UNPLUG = 101;	// 101	Device Unplug message 
        const uint FIWM_ENUM_TF = 105;	// 105	Default Timing file not found message 
        const uint FIWM_ENUM_CF = 106;	// 106	Default flat file / offset file not found message 


        // Messages defined by I-API during capture process (X-ray must be in READY mode) 
        const uint FIWM_XRAY_READY = 110;	// 110	X-ray is switched into READY state 
        const uint FIWM_XRAY_DISARMED = 111;	// 111	Disarmed message 
        const uint FIWM_XRAY_DETECTED = 112;	// 112	X-ray detect message (nLparam param is device id) 
        const uint FIWM_IMAGE_READY = 113;	// 113	Image is ready for readout (nLparam param is device id)
        const uint FIWM_IMAGE_XFER = 114;	// 114	Image is starting to transfer from the device 
        const uint FIWM_IMAGE_READOUT = 115;	// 115  Image has completely transfered from the device 
        // Messages that indicates some hardware problem or failure 

        const uint FIWM_HW_ERROR = 120;	// 120	I-API detects hardware failure 
        const uint FIWM_DEV_SUSPEND = 125;	// 125	I-API detects device suspend (bus issue) 
        const uint FIWM_DEV_OVERCURRENT = 130;	// 130 USB board detects overcurrent. 
        const uint FIWM_ENUMERATION_COMPLETE = 150;	// 150 Device enumeration thread has finished. 
        const uint FIWM_STATUS_START = 160;	// 160 Front panel link to upgrade FPGA is established
        const uint FIWM_STATUS_STEP = 161;	// 161 Front panel reports status during upgrade FPGA proccess
        const uint FIWM_NON_USB_20 = 170; 	// 170 USB is not 2.0 or faster.
        #endregion

        #region Constants
        const uint MAX_INT_TIME = 2500;		// Maximum value of the integration time (in msec) 
        const uint MIN_INT_TIME = 1;			// Minimum value of the integration time (in msec) 
        const uint MAX_DEV_NUM = 15;
        const int MAX_NAME_LEN = 128;

        const uint DEF_QRY_BUF_SIZE = 256;
        //--- Capture mode definitions --- 
        //    API_CAP_RAW				- raw image (gains and offsets are not applied to pixel values)
        //    API_CAP_DARK				- dark reference image
        //    API_CAP_FLAT				- flat (white) reference image
        //    API_CAP_CORRECTED			- corrected image (gains and offsets are applied to pixel values)
        //    API_CAP_TEST				- capture pattern from vidicon output
        //    API_CAP_CURVED			- (reserved)
        //    API_CAP_HORZ				- (reserved)
        //    API_CAP_VERT				- (reserved)
        const uint API_CAP_RAW = 0;
        const uint API_CAP_DARK = 1;
        const uint API_CAP_FLAT = 2;
        const uint API_CAP_CORRECTED = 3;
        const uint API_CAP_TEST = 4;
        const uint API_CAP_CURVED = 5;
        const uint API_CAP_HORZ = 6;
        const uint API_CAP_VERT = 7;


        //--- Binning mode --- 
        const uint API_BIN_1X1 = 0;		// camera will operate in 1X1 Standard Resolution     
        const uint API_BIN_2X2 = 1;		// camera will operate in 2X2 Binning 

        //--- Dynamic line correction mode --- 
        const uint API_DLC_OFF = 0;		// Dynamic line correction is off 
        const uint API_DLC_ON = 1;		// Dynamic line correction is on 

        //--- Trigger mode for camera xray detect --- 
        const uint API_TRIG_ARM_XRAY = 0;		// Arm Xray on API_CAP_CORRECTED capture mode 
        const uint API_TRIG_DISARM_XRAY = 1;	// Disarm Xray on any capture mode 

        // Default value for: integration time, binning threshold, cluster threshold 
        const uint DEF_INT_TIME = 700;
        const uint DEF_BIN_THRES = 500;
        const uint DEF_CLUST_THRES = 3;

        //--------------- Definitions for 2008NG camera features ------------ 
        //--- Gain mode definitions (default normal gain mode) --- 
        const uint API_GAINMODE_LG = 0;
        const uint API_GAINMODE_HG = 1;

        //--- Log definition -- 
        const uint API_LOG_OFF = 0;
        const uint API_LOG_ON = 1;

        // log severity 
        const uint API_LOG_LEVEL_VERBOSE = 0;
        const uint API_LOG_LEVEL_TRACE = 1;
        const uint API_LOG_LEVEL_DEBUG = 2;
        const uint API_LOG_LEVEL_INFO = 3;
        const uint API_LOG_LEVEL_WARN = 4;
        const uint API_LOG_LEVEL_ERROR = 5;
        const uint API_LOG_LEVEL_FATAL = 6;

        const uint API_LOG_MEDIA_DBGWND = 1; // write to debug window
        const uint API_LOG_MEDIA_FILE = 2; // write to file
        const uint API_LOG_BOTH = 3; // write to both
        #endregion

        #region Structures
        /// <summary>
        /// Layout must match the driver's native structure exactly (ANSI strings, 4-byte packing);
        /// changing field order, sizes or packing corrupts every entry returned by enumeration.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
        private struct CAMERA_INFO_TS
        {
            public byte devID;
            public byte port;
            /// <summary>
            /// Fixed 128-character inline buffers; the marshaler truncates at the first null, so sn
            /// and name never exceed MAX_NAME_LEN - 1 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string sn;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_NAME_LEN)]
            public string name;
            public ushort width;
            public ushort height;
        };
        #endregion

        #region Library Imports
        #region Initialization

        /// <summary>
        /// Resets old USB devices and creates a hidden window to receive messages.
        /// </summary>
        /// <param name="caller">Handle to the window, or 0 for console-based applications.</param>
        /// <param name="msgBase">Base ID for the messages the API sends. 0 defaults to WM_USER.</param>
        /// <param name="loadCorrData">Value that specifies the starting behavior of the Dynamic Line Correction (DLC) feature of the X-ray detector, as a bool.
        /// <list type="bullet">
        /// <item>true - enables DLC, which automatically masks defective pixels (dots) by interpolating new values for them. Any previous user-specified masking is ignored.</item>
        /// <item>false - does not enable DLC, which allows manual user filtering of defective pixels. Any previously-masked defective pixels are unmasked.</item>
        /// </list></param>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_TIMING_FILE<br />
        /// API_ERR_CORR_DATA<br />
        /// API_ERR_UTILITY_DEVICE<br />
        /// API_ERR_CTRL_ENDPOINT<br />
        /// API_ERR_USB_DEVICE<br />
        /// API_ERR_CTRLEP_TIMEOUT<br />
        /// API_ERR_CTRLEP_PIPEERROR<br />
        /// API_ERR_CYPRESS_DEV<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_ALLOC_MEM<br />
        /// API_ERR_NEW_DEVICE<br />
        /// API_ERR_OLD_DEVICE<br />
        /// API_ERR_MULTIPLE_INSTANCES<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_COMPAT_MULT_INST<br />
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_Initialize(IntPtr caller, uint msgBase, [MarshalAs(UnmanagedType.Bool)] bool loadCorrData = true);

        /// <summary>
        /// Closes the hidden window, which disables messaging from the API and effectively closes the API.
        /// </summary>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_API_WINDOW (internal)
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_Exit();
        #endregion

        #region Hardware Configuration and Control
        /// <summary>
        /// Obtains information about available devices.
        /// </summary>
        /// <param name="devList">List of CAMERA_INFO_TS structures containing the device identifier, port number, name, width, and height of each device.</param>
        /// <param name="maxCount">Maximum number of structures to copy to the <c>devList</c> array, default: API_MAX_DEV_NUM (15)</param>
        /// <param name="count">Number of devices copied to the <c>devList</c> array.</param>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_PARAMETERS - device array is NULL<br />
        /// API_ERR_MUTEX<br />
        /// API_FUNC_NOT_SUPPORT
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_EnumerateDevices([Out] CAMERA_INFO_TS[] devList, uint maxCount, ref int count);

        /// <summary>
        /// Sets the device in normal or standby mode.
        /// </summary>
        /// <param name="devID">The device id.</param>
        /// <param name="mode">The capture mode, API_TRIG_ARM_XRAY or DISARM.</param>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_INVALID_DEVID<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_FUNC_NOT_SUPPORT (reserved for compatibility)
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_SetTriggerMode(byte devID, uint mode);

        /// <summary>
        /// Specifies exposure (integration) time.
        /// </summary>
        /// <param name="devID">The device id.</param>
        /// <param name="IntegrationTime">The desired exposure time in msec; can be between API_MAX_INT_TIME and API_MIN_INT_TIME.</param>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_FUNC_NOT_SUPPORT (reserved for compatibility)
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_SetIntegrationTime(byte devID, uint IntegrationTime);

        /// <summary>
        /// Chooses a capture mode for the X-ray detector.
        /// </summary>
        /// <param name="devID">The device id.</param>
        /// <param name="mode">The capture mode.</param>
        /// • The normal mode is CAP_MODE_CORRECTED. In the normal mode the API places gain (quantum efficiency) and offset correction parameters onto the raw image at a pixel level. Also in this mode, the S/N ratio of the images will decrease as the API collapses the image from 12 bits to 8 bits.<br />
        /// • CAP_MODE_RAW: Includes the gain (quantum efficiency) and offset correction parameters (12-bits).<br />
        /// • CAP_MODE_DARK_REF: Returns a dark reference image (12-bits).<br />
        /// • CAP_MODE_FLAT_REF: Returns a flat field (x-ray) reference image (12-bits).<br />
        /// • CAP_MODE_TEST: Returns a gray corrected test pattern image (8-bits). Can be used if more than one gain calibration file is present to determine which is more loaded.<br />
        /// • CAP_MODE_FULL: Reserved -- do not use.<br />
        /// • CAP_MODE_HORZ_SLICE: Reserved -- do not use.<br />
        /// • CAP_MODE_VERT_SLICE: Reserved -- do not use.<br />
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_INVALID_DEVID<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_FUNC_NOT_SUPPORT (reserved for compatibility)
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_SetCaptureMode(byte devID, uint mode);

        /// <summary>
        /// Configures the camera for 1x1 Standard Resolution or 2x2 Binning.
        /// </summary>
        /// <param name="devID">The device id.</param>
        /// <param name="mode">The camera mode<br /> • API_BIN_1X1 = 0, or<br /> • API_BIN_2X2 = 1 </param>
        /// <returns> 
        /// API_OK - success<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_INVALID_DEVID<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_FUNC_NOT_SUPPORT (reserved for compatibility)
        /// </returns>
        /// <example>
        /// fiAPI_SetBinningMode(devID, API_BIN_1X1)
        /// </example>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_SetBinningMode(byte devID, uint mode);

        /// <summary>
        /// Queries API for the binning mode.
        /// </summary>
        /// <param name="devID">The device id.</param>
        /// <param name="mode">The binning mode, API_BIN_1X1 or API_BIN_2X2.</param>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_INVALID_DEVID<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_FUNC_NOT_SUPPORT (reserved for compatibility)
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_QueryBinningMode(byte devID, out uint mode);

        /// <summary>
        /// Sets sensor parameters for the Autonomous Exposure Control (AEC) feature.
        /// </summary>
        /// <param name="devID">The device id.</param>
        /// <param name="BinningThreshold">Value for use in 2x2 Binning (internal use only; recommended not to reset this from default settings).</param>
        /// <param name="Pixel_cluster_counter_threshold">Number of clustered pixels required to detect x-rays (recommended not to reset this from default settings).<br />This feature allows AEC sensor pixels to accumulate until they reach a high enough level to trigger acquisition of an x-ray image. It is recommended that only AEC pixels be used when starting an x-ray image acquisition. Pixels are not grouped into 2x2 blocks when performing this function.The API automatically converts an AEC pixel address to the appropriate 1x1 Standard Resolution or 2x2 Binning digital pixel address in firmware. Returns API_ERR_INVALID_DEVID if called with an invalid device ID.</param>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_INVALID_DEVID<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_FUNC_NOT_SUPPORT (reserved for compatibility)
        /// </returns>
        /// <example>
        /// <code>
        /// fiAPI_SetTriggerParameters(devID, (DEF_BIN_THRES = 500), (DEF_CLUST_THRES = 3))
        /// </code>
        /// </example>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_SetTriggerParameters(byte devID, uint BinningThreshold, ushort Pixel_cluster_counter_threshold);

        /// <summary>
        /// Toggles Dynamic Line Correction (DLC) feature in the API.
        /// </summary>
        /// <param name="devID">The device id.</param>
        /// <param name="on">Specifies the on-off state of the DLC feature, as a bool.
        /// <list type="bullet">
        /// <item>true - enables DLC, which automatically masks defective pixels (dots) by interpolating new values for them. Any previous user-specified masking is ignored.</item>
        /// <item>false - does not enable DLC, which allows manual user filtering of defective pixels. Any previously-masked defective pixels are unmasked.</item>
        /// </list>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_INVALID_DEVID<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_FUNC_NOT_SUPPORT (reserved for compatibility)<br />
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_SetDynamicLineCorrection(byte devID, [MarshalAs(UnmanagedType.Bool)] bool on);

        /// <summary>
        /// Transfers an image from the detector, as requested by one of the three modes listed under the <c>fiAPI_SetCaptureMode</c> function.
        /// The modes include no corrections (raw image), partially corrected (dark reference) images, and fully corrected images.
        /// </summary>
        /// <param name="devID">The device id.</param>
        /// <param name="imgBuf">Pointer to a memory buffer where the API writes pixel data. The buffer must be large enough to accept the width * height of the image, and must be allocated by the calling application.</param>
        /// <param name="width">Width of the acquired image in pixels.</param>
        /// <param name="height">Height of the acquired image in pixels.</param>
        /// <param name="cornerBitmap">Pointer to the 20-bit corner bitmap in the acquired image. Used for an internal configuration purpose.</param>
        /// <param name="swTrig">Setting of the software trigger; true to trigger capture of a dark reference image before acquiring the desired image, false to disable this trigger setting.</param>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_INVALID_DEVID<br />
        /// API_ERR_IMAGE_ALREADY_READ<br />
        /// API_ERR_CAM_NOT_IDLE<br />
        /// API_ERR_CAM_NOT_IMG_READY<br />
        /// API_ERR_TIMEOUT_FLASH<br />
        /// API_ERR_TIMEOUT_IMG_READY<br />
        /// API_ERR_CTRL_ENDPOINT<br />
        /// API_ERR_FPGA_READ<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_USB_DEVICE<br />
        /// API_ERR_MUTEX<br />
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_GetImage(byte devID, IntPtr imgBuf, uint width, uint height, IntPtr cornerBitmap, [MarshalAs(UnmanagedType.Bool)] bool swTrig = false);
        #endregion

        #region Logging
        /// <summary>
        /// Log to debug window<br />
        /// Log to a log file<br />
        /// Both
        /// </summary>
        /// <param name="mode">Logging mode, one of the following: API_LOG_ON, API_LOG_OFF.</param>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_FPGA_WRITE<br />
        /// API_ERR_FUNC_NOT_SUPPORT<br />
        /// API_ERR_SAVE_FILE<br />
        /// API_ERR_INTERNAL - internal memory allocation error
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_EnableLog(uint mode);

        /// <summary>
        /// Sets log severity to Verbose, Debug, Error (default)
        /// </summary>
        /// <param name="level">Tbe level to set. Valid values: API_LOG_LEVEL_DEBUG, API_LOG_LEVEL_ERROR (default), API_LOG_LEVEL_VERBOSE</param>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_FILE - fails to open log file in current folder<br />
        /// API_ERR_PARAMETERS - invalid media type<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_INTERNAL - other internal failure
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_SetLogLevel(uint level);

        /// <summary>
        /// Selects the media for logging debugging messages.
        /// </summary>
        /// <param name="media">Type of media.<br />
        /// <list type="bullet">
        /// <item>1; Use debug window as logging media (default).</item>
        /// <item>2; Use file as logging media (user can call fiAPI_SetLogFileFolder() to specify the log file folder; if the log file folder is not specified, API saves log files in the same folder as the API executable).</item>
        /// <item>3; Use both debug windows and file as logging media.</item>
        /// </list></param>
        /// <param name="logFilePath">Path to log file (file name has .log extension). If it is NULL, the API shall use Iapi.log for log file name.</param>
        /// <param name="addTimeStamp">Setting to add the time stamp to the log file name, as true to add the timestamp or false to not add the timestamp.</param>
        /// <param name="splitFile">Setting to switch to a new file when the log file reaches a size limit, as true to switch to a new file or false to not switch to a new file.</param>
        /// <param name="fsLimit">Log file size limit in bytes; when the log file reaches this limit, the API sets the file to read-only, adds the time stamp to the extension, and opens a new log file (if splitFile is true).</param>
        /// <param name="appendTs2File">Append a time stamp to the log file; "YYYYMMDD-HHMMSS-mmm" (calendar date, plus 24 hour clock time down to milliseconds)</param>
        /// <returns>
        /// API_OK-success<br />
        /// API_ERR_FILE - fails to open log file in current folder<br />
        /// API_ERR_PARAMETERS - invalid media type<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_INTERNAL - other internal failure
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_SetLogMedia(uint media, [MarshalAs(UnmanagedType.LPStr)] string logFilePath, [MarshalAs(UnmanagedType.Bool)] bool addTimeStamp = false, [MarshalAs(UnmanagedType.Bool)] bool splitFile = false, uint fsLimit = (2048 * 1024), [MarshalAs(UnmanagedType.Bool)] bool appendTs2File = false);

        /// <summary>
        /// Sets location where log file is stored.
        /// </summary>
        /// <param name="folder">Folder in which log file is stored.</param>
        /// <returns>
        /// API_OK-success<br />
        /// API_ERR_INVALID_FOLDER - invalid folder<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_INTERNAL - other internal failure
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_SetLogFileFolder([MarshalAs(UnmanagedType.LPStr)] string folder);
        #endregion

        #region Dentistry Specific Settings
        /// <summary>
        /// Sets the correction file folder containing the gain and offset correction file.
        /// </summary>
        /// <param name="folder">Path to the correction file folder; the API saves the camera's gain and offset correction data in this folder if the capture mode is set to API_CAP_CORRECTED and the method is called with a success status. Set an empty path (null pointer) to set the path to the current folder.</param>
        /// <returns>
        /// API_OK - success, or no sensor is present<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_INVALID_PATH<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_FUNC_NOT_SUPPORT
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_SetCorrectionFileFolder([MarshalAs(UnmanagedType.LPStr)] string folder);

        /// <summary>
        /// Writes back up to 64 bytes of user data to the correction data block in the flash memory of the sensor.
        /// </summary>
        /// <param name="devID">The device id.</param>
        /// <param name="offset">Byte offset to write; must be between 0 and 64.</param>
        /// <param name="buffer">User data buffer.</param>
        /// <param name="bufSize">Buffer size; must be between 1 byte and 64 bytes.</param>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_INVALID_DEVID<br />
        /// API_ERR_USER_DATA_SIZE<br />
        /// API_ERR_USER_DATA_BOUNDARY<br />
        /// API_ERR_CORR_FLASH_CRC<br />
        /// API_ERR_FLASH_READ<br />
        /// API_ERR_FLASH_EEPROM_UPDATE<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_FUNC_NOT_SUPPORT (reserved for compatibility)
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_WriteUserData(byte devID, uint offset, [In] byte[] buffer, uint bufSize);

        /// <summary>
        /// Reads up to 64 bytes of user data. Only written to the correction data block in the flash memory of the detector.
        /// </summary>
        /// <param name="devID">The device id.</param>
        /// <param name="offset">Byte offset to read; must be between 0 and 64</param>
        /// <param name="buffer">User data buffer.</param>
        /// <param name="bufSize">Buffer size; must be between 1 byte and 64 bytes</param>
        /// <returns>
        /// API_OK - success<br />
        /// API_ERR_MUTEX<br />
        /// API_ERR_INVALID_DEVID<br />
        /// API_ERR_USER_DATA_SIZE<br />
        /// API_ERR_USER_DATA_BOUNDARY<br />
        /// API_ERR_CORR_FLASH_CRC<br />
        /// API_ERR_FLASH_READ<br />
        /// API_ERR_PARAMETERS<br />
        /// API_ERR_FUNC_NOT_SUPPORT (reserved for compatibility)
        /// </returns>
        [DllImport("baeDentalApi.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static uint fiAPI_ReadUserData(byte devID, uint offset, [Out] byte[] buffer, uint bufSize);
        #endregion
        #endregion

        #region Events and Methods

        public event EventHandler PlugIn;
        public event EventHandler UnPlug;
        public event EventHandler TimingFileLoadFailure;
        public event EventHandler CorrectionFileLoadFailure;
        public event EventHandler XrayReady;
        public event EventHandler Disarmed;
        public event EventHandler XrayDetected;
        public event EventHandler<DeviceEventArgs> ImageReady;
        public event EventHandler ImageTransfer;
        public event EventHandler ImageReadout;
        public event EventHandler HardwareError;
        public event EventHandler DeviceSuspended;
        public event EventHandler DeviceOverCurrent;
        public event EventHandler EnumerationComplete;
        public event EventHandler NonUsb20;

        /// <summary>
        /// Starts empty so DeviceIds, ArmDevices and DisarmDevices do nothing before the first
        /// enumeration instead of failing on null.
        /// </summary>
        private CAMERA_INFO_TS[] DeviceList { get; set; } = new CAMERA_INFO_TS[0];

        /// <summary>
        /// Set before calling any method that logs; every wrapper method that calls the driver
        /// writes through it, and it is never checked for null.
        /// </summary>
        public CompositeLogger Logger { private get; set; }

        /// <summary>
        /// Gets an array of device ids for all enumerated detectors.
        /// </summary>
        public byte[] DeviceIds
        {
            // Returns a fresh copy on every read, so callers cannot alter DeviceList through the
            // returned array.
            get
            {
                var ids = new byte[DeviceList.Length];
                for(int i = 0; i < DeviceList.Length; i++)
                {
                    ids[i] = DeviceList[i].devID;
                }

                return ids;
            }
        }

        /// <summary>
        /// Takes the message id in wParam and the device id in lParam; unknown ids are ignored, and
        /// only ImageReady carries the device id on to subscribers.
        /// </summary>
        public void WndProc(uint wParam, uint lParam)
        {
            switch(wParam)
            {
                case FIWM_DEV_PLUGIN:
                    PlugIn?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_DEV_UNPLUG:
                    UnPlug?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_ENUM_TF:
                    TimingFileLoadFailure?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_ENUM_CF:
                    CorrectionFileLoadFailure?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_XRAY_READY:
                    XrayReady?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_XRAY_DISARMED:
                    Disarmed?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_XRAY_DETECTED:
                    XrayDetected?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_IMAGE_READY:
                    // Narrows the device id to a byte, matching the byte devID used by every
                    // driver call.
                    ImageReady?.Invoke(this, new DeviceEventArgs { DeviceId = (byte)lParam });
                    break;
                case FIWM_IMAGE_XFER:
                    ImageTransfer?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_IMAGE_READOUT:
                    ImageReadout?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_HW_ERROR:
                    HardwareError?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_DEV_SUSPEND:
                    DeviceSuspended?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_DEV_OVERCURRENT:
                    DeviceOverCurrent?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_ENUMERATION_COMPLETE:
                    EnumerationComplete?.Invoke(this, EventArgs.Empty);
                    break;
                case FIWM_NON_USB_20:
                    NonUsb20?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }

        /// <summary>
        /// Starts the X-ray HAL as well as enables diagnostic logging.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="message"></param>
        public void Initialize(IntPtr handle, uint message)
        {
            // Enable diagnostic logging for I-API if requested.
            if(CaptureSettings.EnableDiagnosticLogging)
            {
                // Set the log media target to a file, set the log level to trace, and enable logging.
                uint logReturnCode = fiAPI_SetLogMedia(API_LOG_MEDIA_FILE, System.IO.Path.Combine(CaptureSettings.UserAppDataPath, "BAE.log"), true, false, (2048 * 1024), false);
                CheckXrayReturn(logReturnCode, nameof(fiAPI_SetLogMedia));

                // Set the log folder to the user's application data folder.
                logReturnCode = fiAPI_SetLogFileFolder(CaptureSettings.UserAppDataPath);
                CheckXrayReturn(logReturnCode, nameof(fiAPI_SetLogFileFolder));

                logReturnCode = fiAPI_SetLogLevel(API_LOG_LEVEL_TRACE);
                CheckXrayReturn(logReturnCode, nameof(fiAPI_SetLogLevel));

                logReturnCode = fiAPI_EnableLog(API_LOG_ON);
                CheckXrayReturn(logReturnCode, nameof(fiAPI_EnableLog));
            }

            // Set the correction file folder to the common application data folder.
            uint returnCode = fiAPI_SetCorrectionFileFolder(CaptureSettings.CommonAppDataPath);
            CheckXrayReturn(returnCode, nameof(fiAPI_SetCorrectionFileFolder));

            // Passing true starts the driver with Dynamic Line Correction enabled; ArmDevice later
            // applies the configured setting per device.
            returnCode = fiAPI_Initialize(handle, message, true);
            CheckXrayReturn(returnCode, nameof(fiAPI_Initialize));
        }

        /// <summary>
        /// Closes the HAL and releases all resources in use.
        /// </summary>
        public void Free()
        {
            // Throws if the driver reports an error on exit, so callers that must continue
            // shutting down need to catch it.
            uint returnCode = fiAPI_Exit();
            CheckXrayReturn(returnCode, nameof(fiAPI_Exit));
        }

        /// <summary>
        /// Enumerates X-ray detectors and populates the "DeviceList" variable.
        /// </summary>
        public void EnumerateDevices()
        {
            // The driver writes at most MAX_DEV_NUM (15) entries; the array must hold that many
            // because maxCount is passed as the same constant.
            var devices = new CAMERA_INFO_TS[MAX_DEV_NUM];
            int count = 0;

            uint returnCode = fiAPI_EnumerateDevices(devices, MAX_DEV_NUM, ref count);
            CheckXrayReturn(returnCode, nameof(fiAPI_EnumerateDevices));

            Logger.LogInfo($"Enumerated {count} sensors.");
            for(int i = 0; i < count; i++)
            {
                Logger.LogInfo($"Enumerated device ID: {devices[i].devID} SN: {devices[i].sn}");
            }

            // Trims the unfilled tail so DeviceList holds only real devices; with count 0 the list
            // becomes empty.
            Array.Resize(ref devices, count);
            DeviceList = devices;
        }

        /// <summary>
        /// Arms X-ray to receive exposure from the generator.
        /// </summary>
        /// <param name="deviceId">Id of the device.</param>
        public void ArmDevice(byte deviceId)
        {
            // GetSerialNumber throws if deviceId was not enumerated, so arming requires a prior
            // EnumerateDevices that found this device.
            Logger.LogInfo($"Arming device ID: {deviceId} SN: {GetSerialNumber(deviceId)}");
            // All settings are applied first and the trigger is armed last, so the sensor never
            // waits for exposure with stale mode, binning or timing.
            uint returnCode = fiAPI_SetCaptureMode(deviceId, API_CAP_CORRECTED);
            CheckXrayReturn(returnCode, nameof(fiAPI_SetCaptureMode));

            returnCode = fiAPI_SetBinningMode(deviceId, CaptureSettings.BinnedCapture ? API_BIN_2X2 : API_BIN_1X1);
            CheckXrayReturn(returnCode, nameof(fiAPI_SetBinningMode));

            returnCode = fiAPI_SetDynamicLineCorrection(deviceId, CaptureSettings.DynamicLineCorrection);
            CheckXrayReturn(returnCode, nameof(fiAPI_SetDynamicLineCorrection));

            // The driver accepts only MIN_INT_TIME to MAX_INT_TIME (1 to 2500 ms); a value outside
            // that range fails the call and aborts arming.
            returnCode = fiAPI_SetIntegrationTime(deviceId, CaptureSettings.IntegrationTime);
            CheckXrayReturn(returnCode, nameof(fiAPI_SetIntegrationTime));

            // When this is off, the sensor keeps whatever trigger thresholds it already has; the
            // defaults are DEF_BIN_THRES (500) and DEF_CLUST_THRES (3).
            if(CaptureSettings.SetTriggerParameters)
            {
                returnCode = fiAPI_SetTriggerParameters(deviceId, CaptureSettings.BinningThreshold, CaptureSettings.ClusterCounterThreshold);
                CheckXrayReturn(returnCode, nameof(fiAPI_SetTriggerParameters));
            }

            returnCode = fiAPI_SetTriggerMode(deviceId, API_TRIG_ARM_XRAY);
            CheckXrayReturn(returnCode, nameof(fiAPI_SetTriggerMode));
        }

        /// <summary>
        /// Arms all X-ray detectors.
        /// </summary>
        public void ArmDevices()
        {
            // Stops at the first device that fails, leaving later devices unarmed.
            foreach(var device in DeviceList)
            {
                ArmDevice(device.devID);
            }
        }

        /// <summary>
        /// Disarms all X-ray detectors.
        /// </summary>
        public void DisarmDevices()
        {
            // As with arming, one failed device stops the loop and leaves the remaining devices
            // armed.
            foreach(var device in DeviceList)
            {
                Logger.LogInfo($"Disarming device ID: {device.devID} SN: {device.sn}");
                uint returnCode = fiAPI_SetTriggerMode(device.devID, API_TRIG_DISARM_XRAY);
                CheckXrayReturn(returnCode, nameof(fiAPI_SetTriggerMode));
            }
        }

        /// <summary>
        /// Transfers an image from the detector identified by the given device id.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <returns>The transferred <c>Bitmap</c> image.</returns>
        public Bitmap TransferImage(byte deviceId)
        {
            // Both pointers start as zero so the finally block can free them unconditionally;
            // FreeHGlobal on IntPtr.Zero does nothing.
            var buffer = IntPtr.Zero;
            var cornerBitmap = IntPtr.Zero;

            try
            {
                // Throws InvalidOperationException when the id was not enumerated; the finally
                // block still runs.
                var device = DeviceList.First(d => d.devID == deviceId);
                Logger.LogInfo($"Transferring image from device ID: {device.devID} SN: {device.sn}");

                int width = device.width;
                int height = device.height;

                // Binning is read back from the driver rather than taken from settings, so the
                // buffer matches the mode the device is actually in.
                uint returnCode = fiAPI_QueryBinningMode(device.devID, out uint mode);
                CheckXrayReturn(returnCode, nameof(fiAPI_QueryBinningMode));

                if(mode == API_BIN_2X2)
                {
                    // With 2x2 binning each dimension is halved using integer division, e.g. 1500
                    // x 1000 becomes 750 x 500, and odd sizes round down.
                    width /= 2;
                    height /= 2;
                }

                // Two bytes per pixel for 16-bit samples, e.g. 750 x 500 x 2 = 750,000 bytes; the
                // driver requires the caller to allocate this buffer.
                buffer = Marshal.AllocHGlobal(width * height * sizeof(UInt16));
                // One byte per pixel is allocated for the corner bitmap, e.g. 375,000 bytes at 750
                // x 500.
                cornerBitmap = Marshal.AllocHGlobal(width * height);

                returnCode = fiAPI_GetImage(device.devID, buffer, (uint)width, (uint)height, cornerBitmap);
                CheckXrayReturn(returnCode, nameof(fiAPI_GetImage));

                // Runs on the raw 16-bit buffer before it is converted to 8 bits, so it must
                // finish before the buffer is freed in finally.
                AutoExposure.Apply(buffer, cornerBitmap, width, height);

                var transferred = BitmapUtility.Create8BppIndexedGrayBitmap(width, height, buffer);
                // Inverts the 8-bit gray levels of the finished bitmap before it is returned.
                BitmapUtility.Invert(transferred);

                return transferred;
            }
            finally
            {
                // The returned bitmap must not depend on these buffers, because they are freed as
                // soon as the method returns.
                Marshal.FreeHGlobal(buffer);
                Marshal.FreeHGlobal(cornerBitmap);
            }
        }

        /// <summary>
        /// Verifies if a license is present on the specified X-ray detector.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="licenseType">The license identifier.</param>
        /// <returns>True if the license contains the requested content data, else false.</returns>
        public bool VerifyLicense(byte deviceId, string licenseType)
        {
            // Throws when the device was not enumerated, unlike WriteLicense, which passes the id
            // straight to the driver.
            var device = DeviceList.First(d => d.devID == deviceId);
            // Reads the first 16 bytes of the sensor's user data; the match is exact and
            // length-sensitive, so a candidate only matches if its UTF-8 bytes are exactly 16
            // long.
            var deviceDataBuffer = new byte[16];

            uint returnCode = fiAPI_ReadUserData(device.devID, 0, deviceDataBuffer, (uint)deviceDataBuffer.Length);
            CheckXrayReturn(returnCode, nameof(fiAPI_ReadUserData));

            // The licenseType argument is not used; only the entries in this list are checked.
            var validLicenseData = new List<string>();
            validLicenseData.Add("RealCloudImaging");

            foreach(var validData in validLicenseData)
            {
                var validDataBuffer = new UTF8Encoding().GetBytes(validData);
                if(deviceDataBuffer.SequenceEqual(validDataBuffer))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes a license to the specified X-ray detector.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="userData">The license data.</param>
        public void WriteLicense(byte deviceId, byte[] userData)
        {
            // The driver accepts only 1 to 64 bytes at an offset of 0 to 64; anything outside that
            // range fails and throws. An empty or null array is not checked here.
            var returnCode = fiAPI_WriteUserData(deviceId, 0, userData, (uint)userData.Length);
            CheckXrayReturn(returnCode, nameof(fiAPI_WriteUserData));
        }

        /// <summary>
        /// Gets the serial number (sn) of the detector identified by the given device id.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <returns>The serial number of the X-ray device.</returns>
        public string GetSerialNumber(byte deviceId)
        {
            var device = DeviceList.First(d => d.devID == deviceId);
            return device.sn;
        }

        private void CheckXrayReturn(uint returnCode, string function)
        {
            // Successful calls are logged at debug level so that tracing the driver call sequence
            // does not flood the normal log.
            if(returnCode == FIAPI_OK)
            {
                Logger.LogDebug($"X-ray {function} returned: {returnCode}");
            }
            else
            {
                Logger.LogError($"X-ray {function} returned: {returnCode}");
                // The exception has no message or error code; only the error log line above
                // records which function failed and what code it returned.
                throw new Exception();
            }
        }
        #endregion
    }
}
