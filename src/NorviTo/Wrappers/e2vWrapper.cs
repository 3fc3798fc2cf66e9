/*
 * Wraps a native USB X-ray sensor library behind IXrayWrapper: it finds sensors, arms them, polls
 * for captured images and turns each raw frame into an 8-bit grayscale bitmap. Initialize
 * registers a plug/unplug callback and hooks the polling timer, and Free undoes both.
 * EnumerateDevices fills the Devices array, whose indexes are the byte device ids every other
 * public method takes. ArmDevice opens a handle, pushes capture parameters, loads an optional
 * correction file and arms the sensor, then starts a 250 ms timer whose tick polls each device and
 * raises ImageReady, after which TransferImage reads the frame. Sensor EEPROM data also supplies
 * serial numbers and a 16-byte license hash.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using BitFactory.Logging;
using Timer=System.Windows.Forms.Timer;

namespace NorviTo.Wrappers
{
    /// <summary>
    /// Each Device entry owns its native handle between ArmDevice and DisarmDevices; a zero Handle
    /// marks a device that is not open.
    /// </summary>
    public class e2vWrapper : IXrayWrapper
    {
        /// <summary>
        /// Shape of the plug/unplug notification handed to XRay_RegisterCallBackPlugDevice; the
        /// native side passes one XRay_CALLBACK by reference.
        /// </summary>
        private delegate void pfnCallBack(ref XRay_CALLBACK pCallBackInfo, int nCallBackCount);

        /// <summary>
        /// Shape of the per-device event callback registered for an open handle; CallBack is
        /// forwarded only for EVENT_XRAY_DETECTED.
        /// </summary>
        private delegate void pfnDeviceCallBack(int nEventId, byte[] pCallbackData, uint unSize);

        /// <summary>
        /// Sequential with Pack = 1 so the managed layout is a 260-character ANSI name followed
        /// directly by a 4-byte state, with no padding between them.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1,
            CharSet = CharSet.Ansi)]
        private struct XRay_CALLBACK
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string pcDeviceName;
            public int nState;
        }

        /// <summary>
        /// Filled by XRay_GetDeviceInfo; ArmDevice reads eSensorType from it to choose the
        /// parameter layout and the sensor mask.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1,
            CharSet = CharSet.Ansi)]
        private struct XRay_DEVICE_INFO
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string pcDeviceName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string pcModelName;

            public Byte LinkSpeedUsb;

            public Byte cInUse;
            public tSensorType eSensorType;
        }

        /// <summary>
        /// Marshalled as an int, so eDemoniac900 = 0, eDemoniac750 = 1 and eDemoniac600 = 2 must
        /// match the native values in that order.
        /// </summary>
        public enum tSensorType
        {
            eDemoniac900,
            eDemoniac750,
            eDemoniac600
        };

        /// <summary>
        /// 64-byte writable EEPROM block (16 + 16 + 32); pcSpare1 holds the 16-byte MD5 license
        /// hash that VerifyLicense checks and WriteLicense stores.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1,
            CharSet = CharSet.Ansi)]
        private struct XRay_EEPROM_INFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] pcUserName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] pcSpare1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] pcSpare2;
        }


        /// <summary>
        /// Seventeen packed ints (68 bytes); ArmDevice uses this layout only when the device
        /// reports eDemoniac600.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        private struct XRay_PARAM_DEMONIAC_600
        {
            public int nIntegerMode;
            public int nIntegrationTime;
            public int nBiningMode;
            public int nTriggerMode;
            public int nTriggeringLevel;
            public int nChainOffsetSelection;
            public int nManualChainOffset;
            public int nAutoRearm;
            public int nGain;
            public int nReserved1;
            public int nReserved2;
            public int nReserved3;
            public int nReserved4;
            public int nReserved5;
            public int nReserved6;
            public int nReserved7;
            public int nReserved8;
        }

        /// <summary>
        /// Same seventeen-int layout as the 600 struct; ArmDevice sends it for every sensor type
        /// other than eDemoniac600.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        private struct XRay_PARAM_DEMONIAC_900
        {
            public int nIntegerMode;
            public int nIntegrationTime;
            public int nBiningMode;
            public int nTriggerMode;
            public int nTriggeringLevel;
            public int nChainOffsetSelection;
            public int nManualChainOffset;
            public int nAutoRearm;
            public int nGain;
            public int nReserved1;
            public int nReserved2;
            public int nReserved3;
            public int nReserved4;
            public int nReserved5;
            public int nReserved6;
            public int nReserved7;
            public int nReserved8;
        }

        /// <summary>
        /// Field order and array sizes fix the byte layout read by XRay_GetSensorInfo; usWidth and
        /// usHeight size the image and mask in TransferImage, and the 4-byte pcSerialNumber feeds
        /// GetE2VSerial.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1,
            CharSet = CharSet.Ansi)]
        private struct XRay_SENSOR_INFO
        {
            public UInt16 usWidth;

            public UInt16 usHeight;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] pcChipNumber;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] pcChipVersion;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] pcClientCode;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] pcClientVar;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] pcSerialNumber;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] pcID;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] pcLaserUnicID;

            /// <summary>
            /// Embedded by value, so XRay_SetSensorInfo can be given just this part after it has
            /// been edited.
            /// </summary>
            public XRay_EEPROM_INFO EepromInfo;
        }

        /// <summary>
        /// Single 32-bit status word.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1,
            CharSet = CharSet.Ansi)]
        private struct XRay_STATUS
        {
            public UInt32 ulStatus;
        }

        #region DLLIMPORT

        private const string _IO_XRAYUSB_H = "";
        private const string EXPORT_IMPORT_IO_XRAYUSB = "__declspec(dllimport)";

        /// <summary>
        /// Return codes of the native calls; this class compares results with XRAY_ERR_NONE and
        /// XRAY_ERR_TIMED_OUT.
        /// </summary>
        private const int XRAY_ERR_NONE = 0;
        private const int XRAY_ERR_INVALID_HANDLE = -1;
        private const int XRAY_ERR_INVALID_PARAM = -2;
        private const int XRAY_WARNING_MORE_DEVICE_FOUND = -3;
        private const int XRAY_ERR_DEVICE_REMOVED = -4;
        private const int XRAY_ERR_DEVICE_USED_BY_ANOTHER_PROCESS = -5;
        private const int XRAY_ERR_DEVICE_USED_BY_SAME_PROCESS = -6;
        private const int XRAY_ERR_ACCESS_DENIED = -7;
        private const int XRAY_ERR_FILE_ACCESS = -8;
        private const int XRAY_ERR_USB_TRANSFER_FAILED = -9;
        private const int XRAY_ERR_USB_EEPROM_NOT_ENABLED = -10;
        private const int XRAY_ERR_USB_DEVICE_NOT_CONNECTED = -11;
        private const int XRAY_ERR_INVALID_FIRMWARE_FILE = -12;
        private const int XRAY_ERR_TIMED_OUT = -13;
        private const int XRAY_ERR_INVALID_MODE = -14;

        private const int XRAY_AUTO_TEST_1 = 1;

        /// <summary>
        /// Values of XRay_CALLBACK.nState that CallBack maps to PlugIn and UnPlug; any other state
        /// raises nothing.
        /// </summary>
        private const int XRAY_USB_PLUGGED_DEVICE = 0;
        private const int XRAY_USB_UNPLUGGED_DEVICE = 1;

        private const int CHIP_ID = 1;
        private const int LREADOUT = 2;
        private const int TREADOUT = 3;
        private const int FB_FRAME_ROI_0C = 4;
        private const int FB_FRAME_ROI_0L = 5;
        private const int FRAME_CFG = 6;
        private const int GAIN_OFFSET = 7;
        private const int FB_REAL_TINT = 8;
        private const int FB_TWAIT = 9;
        private const int AMC_THRESHOLD = 10;

        /// <summary>
        /// Bit flags for XRay_SearchDevices: low byte picks sensor models, bits 8–11 pick free or
        /// in-use devices; EnumerateDevices combines 900, 600 and all devices.
        /// </summary>
        private const int XRAY_FLAGS_SENSOR_IO_900 = 0x00000001;
        private const int XRAY_FLAGS_SENSOR_IO_750 = 0x00000002;
        private const int XRAY_FLAGS_SENSOR_IO_600 = 0x00000004;
        private const int XRAY_FLAGS_ALL_SENSORS = 0x000000FF;
        private const int XRAY_FLAGS_FREE_DEVICES = 0x00000100;
        private const int XRAY_FLAGS_USED_DEVICES = 0x00000200;
        private const int XRAY_FLAGS_ALL_DEVICES = 0x00000F00;

        /// <summary>
        /// Arm modes for XRay_ArmDevice; ArmDevice always uses XRAY_USB_NORMAL.
        /// </summary>
        private const int XRAY_USB_NORMAL = 0;
        private const int XRAY_USB_LIGHT_IMAGE_ONLY = 1;
        private const int XRAY_USB_DARK_IMAGE_ONLY = 2;
        private const int XRAY_USB_TEST_IMAGE = 3;

        private const int XRAY_USB_TEST_FAILED = 0x00000000;
        private const int XRAY_USB_TEST_SUCCESS = 0x00000001;

        private const int XRAY_USB_STDBY = 0;
        private const int XRAY_USB_WAITING = 1;
        private const int XRAY_USB_IMG_ACQ = 2;
        private const int XRAY_USB_CHAIN_OFFST = 3;

        private const int FULL_SPEED = 0;
        private const int HIGH_SPEED = 1;

        /// <summary>
        /// Event id delivered to DeviceCallBack that is turned into XrayDetected.
        /// </summary>
        private const int EVENT_XRAY_DETECTED = 0x00000001;

        /// <summary>
        /// All imports use the Cdecl calling convention of the native library; strings go in as
        /// ANSI LPStr and structs by reference.
        /// </summary>
        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_SearchDevices(IntPtr pDeviceList, ref int pDeviceCount, uint ulFlags);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetDeviceInfo([MarshalAs(UnmanagedType.LPStr), In] string pcDeviceName,
            ref XRay_DEVICE_INFO pDeviceInfo);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_OpenDevice([MarshalAs(UnmanagedType.LPStr), In] string pcDeviceName,
            ref IntPtr hDevice);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_CloseDevice(IntPtr hDevice);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetSensorInfo(IntPtr hDevice, ref XRay_SENSOR_INFO pSensorInfo);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_SetSensorInfo(IntPtr hDevice, XRay_EEPROM_INFO EepromInfo);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetStatus(IntPtr hDevice, ref XRay_STATUS pStatus);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetParameters(IntPtr hDevice, IntPtr pParams, tSensorType eSensorType);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_SetParameters(IntPtr hDevice, IntPtr pParams, tSensorType eSensorType);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_ArmDevice(IntPtr hDevice, int nMode);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_DisarmDevice(IntPtr hDevice);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_WaitForImage(IntPtr hDevice, int nTimeout);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetImageFileSize(IntPtr hDevice, ref int pFileSize);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetContextualDatasSize(IntPtr hDevice, ref int pFileSize);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetImageFile(IntPtr hDevice, IntPtr pImageFile, int nBufferImageSize,
            IntPtr pContextualDatas, int nContextualDatasSize);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetLastError();

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetLastErrorText(IntPtr pcBuffer, int nBufferSize);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_RegisterCallBackPlugDevice(pfnCallBack pCallBack);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_UnregisterCallBack(pfnCallBack pCallBack);

        /// <summary>
        /// Takes a MulticastDelegate so any delegate can be passed; ArmDevice passes the
        /// pfnDeviceCallBack held in Device.CallBack.
        /// </summary>
        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_RegisterDeviceCallback(IntPtr hDevice, MulticastDelegate pCallBack);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_UnregisterDeviceCallback(IntPtr hDevice, pfnDeviceCallBack pCallBack);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_LoadCorrectionImageFile(IntPtr hDevice,
            [MarshalAs(UnmanagedType.LPStr), In] string pcCorrectionImageFile);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_ApplyCorrectionToImage(IntPtr hDevice,
            [MarshalAs(UnmanagedType.LPStr), In] string pcImageFile, int nBinning);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_AutoTest(IntPtr hDevice, int nAutoTestMode, ref int pnTestResult);

        #endregion

        /// <summary>
        /// Per-sensor state keyed by Name; EnumerateDevices reuses these objects across
        /// re-enumeration.
        /// </summary>
        private class Device
        {
            public string Name;
            public IntPtr Handle;
            public XRay_DEVICE_INFO Info;
            public XRay_SENSOR_INFO SensorInfo;
            /// <summary>
            /// Holding the delegate here keeps it reachable for as long as native code may call it;
            /// DisarmDevices passes the same instance to unregister before clearing it.
            /// </summary>
            public pfnDeviceCallBack CallBack;
        }

        /// <summary>
        /// Windows Forms timer, so Tick runs on the UI thread; it is started by ArmDevice and
        /// stopped by DisarmDevices and at the start of each tick.
        /// </summary>
        private readonly Timer _armedTimer = new Timer {Interval = 250};

        /// <summary>
        /// Starts empty so DeviceIds, ArmDevices and DisarmDevices work before the first
        /// enumeration.
        /// </summary>
        private Device[] Devices { get; set; } = new Device[0];

        /// <summary>
        /// Must be set before any device call, since every call path logs through it without a null
        /// check.
        /// </summary>
        public CompositeLogger Logger {private get; set; }

        /// <summary>
        /// Ids are just positions 0..n-1 in Devices, so they stay valid only until the next
        /// EnumerateDevices reorders or shrinks the array.
        /// </summary>
        public byte[] DeviceIds
        {
            get
            {
                var ids = new byte[Devices.Length];
                for (var i = 0; i < Devices.Length; i++) ids[i] = (byte) i;
                return ids;
            }
        }

        public event EventHandler PlugIn;
        public event EventHandler UnPlug;

        /// <summary>
        /// These accessors discard every handler, so subscribers to this event and to the other
        /// empty-accessor events below are never called.
        /// </summary>
        public event EventHandler TimingFileLoadFailure {
            add { }
            remove { }
        }

        public event EventHandler CorrectionFileLoadFailure {
            add { }
            remove { }
        }

        public event EventHandler XrayReady;
        public event EventHandler Disarmed;
        public event EventHandler XrayDetected;
        public event EventHandler<DeviceEventArgs> ImageReady;
        public event EventHandler ImageTransfer;

        public event EventHandler ImageReadout {
            add { }
            remove { }
        }

        public event EventHandler HardwareError;

        public event EventHandler DeviceSuspended {
            add { }
            remove { }
        }

        public event EventHandler DeviceOverCurrent {
            add { }
            remove { }
        }

        public event EventHandler EnumerationComplete;

        public event EventHandler NonUsb20 {
            add { }
            remove { }
        }

        /// <summary>
        /// Empty: plug notifications come through the native callback rather than window messages.
        /// </summary>
        public void WndProc(uint wParam, uint lParam) { }

        /// <summary>
        /// Must run before EnumerateDevices and ArmDevice so the timer tick is hooked and plug
        /// events are reported.
        /// </summary>
        public void Initialize(IntPtr handle, uint message)
        {
            _armedTimer.Tick += _armedTimer_Tick;

            // Storing the delegate in a field keeps it alive while the native library holds it;
            // Free unregisters this same instance.
            _callBackDelegate = CallBack;
            var returnCode = XRay_RegisterCallBackPlugDevice(_callBackDelegate);
            CheckXrayReturn(returnCode, "XRay_RegisterCallBackPlugDevice");
        }

        /// <summary>
        /// Unregister failures are logged without throwing so teardown always reaches the timer
        /// unhook.
        /// </summary>
        public void Free()
        {
            var returnCode = XRay_UnregisterCallBack(_callBackDelegate);
            CheckXrayReturn(returnCode, "XRay_UnregisterCallBack", false);

            _callBackDelegate = null;

            _armedTimer.Tick -= _armedTimer_Tick;
        }

        /// <summary>
        /// Rebuilds Devices from the native search and raises EnumerationComplete; a failing search
        /// throws before Devices is touched.
        /// </summary>
        public void EnumerateDevices()
        {
            // 520 bytes is two 260-byte name slots, which matches the capacity of 2 passed as
            // count.
            var deviceList = Marshal.AllocHGlobal(520);

            try
            {
                // In: number of slots in deviceList; out: number of names the search wrote, which
                // drives the decoding loop.
                var count = 2;
                var flags = XRAY_FLAGS_SENSOR_IO_900 | XRAY_FLAGS_SENSOR_IO_600 | XRAY_FLAGS_ALL_DEVICES;

                var returnCode = XRay_SearchDevices(deviceList, ref count, (uint) flags);
                CheckXrayReturn(returnCode, "XRay_SearchDevices");

                Logger.LogInfo($"Enumerated {count} sensors.");

                var deviceNames = new string[count];
                for (var i = 0; i < count; i++)
                {
                    // Names sit in fixed 260-byte slots, so slot i starts at i * 260; for i = 1
                    // that is base + 260, and PtrToStringAnsi reads up to the first null.
                    var offset = new IntPtr(deviceList.ToInt64() + i * 260);
                    deviceNames[i] = Marshal.PtrToStringAnsi(offset);
                }

                // Existing Device objects with a matching name are carried over, so a device that
                // is still armed keeps its handle, callback and sensor info.
                var oldDevices = Devices;
                Devices = new Device[deviceNames.Length];

                for (var i = 0; i < deviceNames.Length; i++)
                {
                    var oldDevice = oldDevices.FirstOrDefault(d => d.Name == deviceNames[i]);
                    Devices[i] = oldDevice ?? new Device {Name = deviceNames[i]};
                }

                EnumerationComplete?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                Marshal.FreeHGlobal(deviceList);
            }
        }

        /// <summary>
        /// Order matters: open, register callback, read device info, send parameters, read sensor
        /// info, load correction file, arm, then start polling. Any failing step throws and leaves
        /// later steps undone; the handle opened so far stays in device.Handle.
        /// </summary>
        public void ArmDevice(byte deviceId)
        {
            var device = Devices[deviceId];

            Logger.LogInfo($"Arming {device.Name}");
            var returnCode = XRay_OpenDevice(device.Name, ref device.Handle);
            CheckXrayReturn(returnCode, "XRay_OpenDevice");

            // Kept on the Device so the delegate outlives this method and DisarmDevices can
            // unregister the same instance.
            device.CallBack = DeviceCallBack;
            returnCode = XRay_RegisterDeviceCallback(device.Handle, device.CallBack);
            CheckXrayReturn(returnCode, "XRay_RegisterDeviceCallback");

            var deviceInfo = new XRay_DEVICE_INFO();
            returnCode = XRay_GetDeviceInfo(device.Name, ref deviceInfo);
            CheckXrayReturn(returnCode, "XRay_GetDeviceInfo");

            device.Info = deviceInfo;

            // Unmanaged copy of the parameter struct; it is freed in the finally block whether or
            // not XRay_SetParameters succeeds.
            var param = IntPtr.Zero;

            try
            {
                // Both branches fill the same fields from CaptureSettings (binning 1 or 0, gain,
                // integration time, trigger level) and leave trigger mode, auto-rearm and chain
                // offset at 0; only the struct type differs.
                if (deviceInfo.eSensorType == tSensorType.eDemoniac600)
                {
                    var demoniac = new XRay_PARAM_DEMONIAC_600
                    {
                        nAutoRearm = 0,
                        nBiningMode = CaptureSettings.BinnedCapture ? 1 : 0,
                        nChainOffsetSelection = 0,
                        nGain = CaptureSettings.SensorGain,
                        nIntegerMode = 0,
                        nIntegrationTime = (int) CaptureSettings.IntegrationTime,
                        nManualChainOffset = 0,
                        nTriggeringLevel = CaptureSettings.TriggeringLevel,
                        nTriggerMode = 0
                    };

                    param = Marshal.AllocHGlobal(Marshal.SizeOf(demoniac));
                    Marshal.StructureToPtr(demoniac, param, false);
                }
                else
                {
                    var demoniac = new XRay_PARAM_DEMONIAC_900
                    {
                        nAutoRearm = 0,
                        nBiningMode = CaptureSettings.BinnedCapture ? 1 : 0,
                        nChainOffsetSelection = 0,
                        nGain = CaptureSettings.SensorGain,
                        nIntegerMode = 0,
                        nIntegrationTime = (int)CaptureSettings.IntegrationTime,
                        nManualChainOffset = 0,
                        nTriggeringLevel = CaptureSettings.TriggeringLevel,
                        nTriggerMode = 0
                    };

                    param = Marshal.AllocHGlobal(Marshal.SizeOf(demoniac));
                    Marshal.StructureToPtr(demoniac, param, false);
                }

                // The sensor type is passed along so the native side knows which parameter layout
                // the pointer holds.
                returnCode = XRay_SetParameters(device.Handle, param, deviceInfo.eSensorType);
                CheckXrayReturn(returnCode, "XRay_SetParameters");
            }
            finally
            {
                // DestroyStructure needs the same type that was marshalled, so the type is chosen
                // by the same test as the allocation above.
                var paramType = deviceInfo.eSensorType == tSensorType.eDemoniac600
                    ? typeof(XRay_PARAM_DEMONIAC_600)
                    : typeof(XRay_PARAM_DEMONIAC_900);

                Marshal.DestroyStructure(param, paramType);
                Marshal.FreeHGlobal(param);
            }

            // Cached on the Device so TransferImage and GetSensorInfo can use width, height and
            // serial without reopening the device.
            var sensorInfo = new XRay_SENSOR_INFO();
            returnCode = XRay_GetSensorInfo(device.Handle, ref sensorInfo);
            CheckXrayReturn(returnCode, "XRay_GetSensorInfo");

            device.SensorInfo = sensorInfo;

            // Decimal serial with no padding, e.g. bytes 01 02 03 04 give 16909060 and the file
            // name 16909060.raw.
            var correctionFileName = GetE2VSerial(sensorInfo.pcSerialNumber).ToString(CultureInfo.InvariantCulture);

            // Path is CorrectionFilesFolder + serial with the extension forced to .raw; a missing
            // file is logged and throws CorrectionFileException before the device is armed.
            if (CaptureSettings.UseCorrectionFiles)
            {
                var file = Path.ChangeExtension(Path.Combine(CaptureSettings.CorrectionFilesFolder,
                    correctionFileName), ".raw");

                if (!File.Exists(file))
                {
                    Logger.LogError($"Invalid correction file path: {file}");
                    throw new CorrectionFileException();
                }

                returnCode = XRay_LoadCorrectionImageFile(device.Handle, file);
                CheckXrayReturn(returnCode, "XRay_LoadCorrectionImageFile", false);
                if(returnCode == XRAY_ERR_NONE) throw new CorrectionFileException();
            }

            // Armed in normal mode; XrayReady is raised once per armed device.
            returnCode = XRay_ArmDevice(device.Handle, XRAY_USB_NORMAL);
            CheckXrayReturn(returnCode, "XRay_ArmDevice");

            XrayReady?.Invoke(this, EventArgs.Empty);

            // ArmDevices arms several devices in a row, so only the first one starts the shared
            // polling timer.
            if (_armedTimer.Enabled) return;
            _armedTimer.Start();
        }

        /// <summary>
        /// Closes everything first so no handle is reopened on top of an open one; an exception
        /// while arming one device stops the rest from being armed.
        /// </summary>
        public void ArmDevices()
        {
            DisarmDevices();
            for (byte i = 0; i < Devices.Length; i++) ArmDevice(i);
        }

        /// <summary>
        /// Leaves the Device entries in Devices but returns each to the unopened state, so a later
        /// GetSensorInfo reopens it for a fresh read.
        /// </summary>
        public void DisarmDevices()
        {
            // Stopped first so a tick cannot poll handles that are being closed.
            _armedTimer.Stop();

            foreach (var device in Devices)
            {
                // Devices never armed have a zero handle and are skipped, so no Disarmed event is
                // raised for them.
                if (device.Handle == IntPtr.Zero) continue;

                var returnCode = XRay_DisarmDevice(device.Handle);
                CheckXrayReturn(returnCode, "XRay_DisarmDevice", false);

                returnCode = XRay_UnregisterDeviceCallback(device.Handle, device.CallBack);
                CheckXrayReturn(returnCode, "XRay_UnregisterDeviceCallback", false);

                returnCode = XRay_CloseDevice(device.Handle);
                CheckXrayReturn(returnCode, "XRay_CloseDevice", false);

                // Cleared in this order after closing so a zero Handle reliably means there is no
                // open device and no registered callback.
                device.Handle = IntPtr.Zero;
                device.Info = new XRay_DEVICE_INFO();
                device.SensorInfo = new XRay_SENSOR_INFO();
                device.CallBack = null;

                // Raised once for each device that was closed.
                Disarmed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads the pending frame of an armed device into a temporary buffer, applies AutoExposure
        /// with a corner mask, and returns a new bitmap; the caller owns and must dispose it.
        /// </summary>
        public Bitmap TransferImage(byte deviceId)
        {
            var eSensorType = Devices[deviceId].Info.eSensorType;
            var width = Devices[deviceId].SensorInfo.usWidth;
            var height = Devices[deviceId].SensorInfo.usHeight;

            var size = 0;
            var returnCode = XRay_GetImageFileSize(Devices[deviceId].Handle, ref size);
            CheckXrayReturn(returnCode, "XRay_GetImageFileSize");

            // Buffer size comes from the native library, not from width * height; both this buffer
            // and the mask are freed in the finally block even if a later step throws.
            var imageData = Marshal.AllocHGlobal(size);
            var sensorMask = CreateSensorMask(eSensorType, width, height);

            try
            {
                // Passing IntPtr.Zero and size 0 for the contextual data asks for the image only.
                returnCode = XRay_GetImageFile(Devices[deviceId].Handle, imageData, size, IntPtr.Zero, 0);
                CheckXrayReturn(returnCode, "XRay_GetImageFile");

                ImageTransfer?.Invoke(this, EventArgs.Empty);
                
                // Width and height come from the cached SensorInfo, so the device must have been
                // armed by ArmDevice for these to be non-zero.
                AutoExposure.Apply(imageData, sensorMask, width, height, true);

                var bitmap = BitmapUtility.Create8BppIndexedGrayBitmap(width, height, imageData);
                BitmapUtility.Invert(bitmap);
                // Rotate180FlipX is the same as a vertical flip, so rows end up in reverse order
                // while columns keep their order.
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

                return bitmap;
            }
            finally
            {
                Marshal.FreeHGlobal(imageData);
                Marshal.FreeHGlobal(sensorMask);
            }
        }

        /// <summary>
        /// Rebuilds the expected hash from the sensor serial and the license type and compares it
        /// with the 16 bytes in EEPROM pcSpare1. Example: serial 16909060 and "TWAIN" hash the
        /// UTF-8 text "0016909060_BAE_Dental".
        /// </summary>
        public bool VerifyLicense(byte deviceId, string licenseType)
        {
            var info = GetSensorInfo(deviceId);
            // D10 pads to ten digits, unlike the correction file name, so the hashed text depends
            // on this exact format.
            var serialNumber = GetE2VSerial(info.pcSerialNumber).ToString("D10", CultureInfo.InvariantCulture);

            string license;
            // Only "AUTOMATION" and "TWAIN" are recognised, case-sensitively; any other value
            // returns false without touching the hash.
            switch (licenseType)
            {
                case "AUTOMATION":
                    license = serialNumber + "_RCI_Dental";
                    break;
                case "TWAIN":
                    license = serialNumber + "_BAE_Dental";
                    break;
                default: return false;
            }

            // MD5 yields 16 bytes, the same length as pcSpare1, so SequenceEqual can match only
            // when the stored bytes are exactly this hash.
            var plaintext = new UTF8Encoding().GetBytes(license);
            byte[] md5Bytes;

            using (var md5 = new MD5CryptoServiceProvider())
            {
                try
                {
                    md5Bytes = md5.ComputeHash(plaintext);
                }
                finally
                {
                    md5.Clear();
                }
            }

            return info.EepromInfo.pcSpare1.SequenceEqual(md5Bytes);
        }

        /// <summary>
        /// Opens its own handle, so it works on a device whether or not it is armed; for
        /// VerifyLicense to pass, userData must be the 16-byte hash built there.
        /// </summary>
        public void WriteLicense(byte deviceId, byte[] userData)
        {
            var handle = IntPtr.Zero;

            var returnCode = XRay_OpenDevice(Devices[deviceId].Name, ref handle);
            CheckXrayReturn(returnCode, "XRay_OpenDevice");

            var sensorInfo = new XRay_SENSOR_INFO();
            returnCode = XRay_GetSensorInfo(handle, ref sensorInfo);
            CheckXrayReturn(returnCode, "XRay_GetSensorInfo");

            // Only pcSpare1 changes; the other EEPROM fields are written back with the values just
            // read.
            sensorInfo.EepromInfo.pcSpare1 = userData;
            returnCode = XRay_SetSensorInfo(handle, sensorInfo.EepromInfo);
            CheckXrayReturn(returnCode, "XRay_SetSensorInfo");

            returnCode = XRay_CloseDevice(handle);
            CheckXrayReturn(returnCode, "XRay_CloseDevice");
        }

        /// <summary>
        /// Same ten-digit, zero-padded form that VerifyLicense hashes.
        /// </summary>
        public string GetSerialNumber(byte deviceId)
        {
            return GetE2VSerial(GetSensorInfo(deviceId).pcSerialNumber).ToString("D10", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Held for the lifetime between Initialize and Free so the registered plug callback is not
        /// collected.
        /// </summary>
        private pfnCallBack _callBackDelegate;

        /// <summary>
        /// Called by the native library; nCallBackCount is not read, so only the first
        /// XRay_CALLBACK passed in is inspected.
        /// </summary>
        private void CallBack(ref XRay_CALLBACK pCallBackInfo, int nCallBackCount)
        {
            if (pCallBackInfo.nState == XRAY_USB_PLUGGED_DEVICE) PlugIn?.Invoke(this, EventArgs.Empty);
            else if (pCallBackInfo.nState == XRAY_USB_UNPLUGGED_DEVICE) UnPlug?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Events other than EVENT_XRAY_DETECTED and the callback data are ignored.
        /// </summary>
        private void DeviceCallBack(int nEventId, byte[] pCallbackData, uint unSize)
        {
            if (nEventId == EVENT_XRAY_DETECTED) XrayDetected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Polls each device in turn with a 50 ms wait. A return other than XRAY_ERR_NONE raises
        /// ImageReady for that device; XRAY_ERR_NONE with a last error other than
        /// XRAY_ERR_TIMED_OUT raises HardwareError. Either stops polling until the timer is started
        /// again; if neither happens the timer restarts.
        /// </summary>
        private void _armedTimer_Tick(object sender, EventArgs e)
        {
            // Stopped for the whole pass so ticks cannot overlap while up to 50 ms per device is
            // spent waiting.
            _armedTimer.Stop();

            var loop = true;
            // Devices are checked in index order and the first that raises an event ends the pass,
            // so later devices wait for the next start of the timer.
            for(var i = 0; i < Devices.Length; i++)
            {
                var returnCode = XRay_WaitForImage(Devices[i].Handle, 50);
                if(returnCode == XRAY_ERR_NONE)
                {
                    var error = XRay_GetLastError();
                    if (error != XRAY_ERR_TIMED_OUT)
                    {
                        loop = false;
                        Logger.LogError($"X-ray XRay_WaitForImage returned: {returnCode} Last error: {error}");
                        HardwareError?.Invoke(this, EventArgs.Empty);
                        break;
                    }
                }
                else
                {
                    loop = false;
                    ImageReady?.Invoke(this, new DeviceEventArgs{DeviceId = (byte)i});
                    break;
                }
            }

            // After ImageReady or HardwareError the timer stays stopped; it is started again only
            // by ArmDevice.
            if(!loop) return;

            _armedTimer.Start();
        }

        /// <summary>
        /// Returns the cached info for an open device, otherwise opens the device briefly, reads it
        /// and closes it again.
        /// </summary>
        private XRay_SENSOR_INFO GetSensorInfo(byte deviceId)
        {
            var info = new XRay_SENSOR_INFO();

            // A non-zero handle means ArmDevice has already cached SensorInfo for this device.
            if (Devices[deviceId].Handle != IntPtr.Zero)
            {
                info = Devices[deviceId].SensorInfo;
            }
            else
            {
                // Temporary handle that is closed again; a failure in between throws and skips the
                // close.
                var handle = IntPtr.Zero;

                var returnCode = XRay_OpenDevice(Devices[deviceId].Name, ref handle);
                CheckXrayReturn(returnCode, "XRay_OpenDevice");

                returnCode = XRay_GetSensorInfo(handle, ref info);
                CheckXrayReturn(returnCode, "XRay_GetSensorInfo");

                returnCode = XRay_CloseDevice(handle);
                CheckXrayReturn(returnCode, "XRay_CloseDevice");
            }

            return info;
        }

        /// <summary>
        /// Reads the bytes as one big-endian hex number: 01 02 03 04 becomes "01020304" and then
        /// 16909060. Four bytes always fit in a uint.
        /// </summary>
        private uint GetE2VSerial(IEnumerable<byte> bytes)
        {
            return uint.Parse(bytes.Aggregate(string.Empty, (current, t) => current + $"{t:X2}"), NumberStyles.HexNumber);
        }

        /// <summary>
        /// Logs the outcome of a native call under the given function name. The branch that reads
        /// XRay_GetLastError is the only one that can throw, and only when throwException is true;
        /// teardown callers pass false to keep going.
        /// </summary>
        private void CheckXrayReturn(int returnCode, string function, bool throwException = true)
        {
            if (returnCode != XRAY_ERR_NONE)
            {
                Logger.LogDebug($"X-ray {function} returned: {returnCode}");
            }
            else
            {
                var last = XRay_GetLastError();
                var message = $"X-ray {function} returned: {returnCode} Last error: {last}";
                Logger.LogError(message);
                if (throwException) throw new Exception(message);
            }

        }

        /// <summary>
        /// Builds a same-size mask with white triangles in fixed corner positions on a black
        /// background and returns it as unmanaged memory that TransferImage frees with FreeHGlobal.
        /// </summary>
        private IntPtr CreateSensorMask(tSensorType sensorType, int width, int height)
        {
            // A new 24-bit bitmap starts all black, so every pixel outside the triangles stays
            // unmasked.
            using (var bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (var graphics = Graphics.FromImage(bmp))
                {
                    Point[] upperLeft, upperRight, lowerLeft, lowerRight;

                    // eDemoniac900 masks all four corners and eDemoniac600 only the two lower
                    // ones; eDemoniac750 draws nothing and gives an all-black mask.
                    switch (sensorType)
                    {
                        case tSensorType.eDemoniac900:

                            upperLeft = new[]
                            {
                                new Point(120, 0),
                                new Point(0, 120),
                                new Point(0, 0)
                            };

                            upperRight = new[]
                            {
                                new Point(1247, 0),
                                new Point(1367, 120),
                                new Point(1367, 0)
                            };

                            lowerLeft = new[]
                            {
                                new Point(0, 1669),
                                new Point(226, 1895),
                                new Point(0, 1895)
                            };

                            lowerRight = new[]
                            {
                                new Point(1367, 1669),
                                new Point(1141, 1895),
                                new Point(1367, 1895)
                            };

                            // Binned capture halves each coordinate with integer division, e.g.
                            // (1367, 120) becomes (683, 60).
                            if (CaptureSettings.BinnedCapture)
                            {
                                for (var i = 0; i < upperLeft.Length; i++)
                                    upperLeft[i] = new Point(upperLeft[i].X / 2, upperLeft[i].Y / 2);

                                for (var i = 0; i < upperRight.Length; i++)
                                    upperRight[i] = new Point(upperRight[i].X / 2, upperRight[i].Y / 2);

                                for (var i = 0; i < lowerLeft.Length; i++)
                                    lowerLeft[i] = new Point(lowerLeft[i].X / 2, lowerLeft[i].Y / 2);

                                for (var i = 0; i < lowerRight.Length; i++)
                                    lowerRight[i] = new Point(lowerRight[i].X / 2, lowerRight[i].Y / 2);
                            }

                            // Drawing the outline before filling makes the triangle edges part of
                            // the mask as well as the interior.
                            graphics.DrawPolygon(Pens.White, upperLeft);
                            graphics.DrawPolygon(Pens.White, upperRight);
                            graphics.DrawPolygon(Pens.White, lowerLeft);
                            graphics.DrawPolygon(Pens.White, lowerRight);

                            graphics.FillPolygon(Brushes.White, upperLeft);
                            graphics.FillPolygon(Brushes.White, upperRight);
                            graphics.FillPolygon(Brushes.White, lowerLeft);
                            graphics.FillPolygon(Brushes.White, lowerRight);

                            break;

                        // Same steps as the 900 case, with only the two lower triangles.
                        case tSensorType.eDemoniac600:

                            lowerLeft = new[]
                            {
                                new Point(0, 1458),
                                new Point(121, 1579),
                                new Point(0, 1579)
                            };

                            lowerRight = new[]
                            {
                                new Point(1049, 1458),
                                new Point(928, 1579),
                                new Point(1049, 1579)
                            };

                            if (CaptureSettings.BinnedCapture)
                            {
                                for (var i = 0; i < lowerLeft.Length; i++)
                                    lowerLeft[i] = new Point(lowerLeft[i].X / 2, lowerLeft[i].Y / 2);

                                for (var i = 0; i < lowerRight.Length; i++)
                                    lowerRight[i] = new Point(lowerRight[i].X / 2, lowerRight[i].Y / 2);
                            }

                            graphics.DrawPolygon(Pens.White, lowerLeft);
                            graphics.DrawPolygon(Pens.White, lowerRight);

                            graphics.FillPolygon(Brushes.White, lowerLeft);
                            graphics.FillPolygon(Brushes.White, lowerRight);

                            break;
                    }
                }

                // The bitmap and Graphics are disposed on return; only the copied unmanaged buffer
                // leaves this method.
                return BitmapUtility.CopyMaskToPtr(bmp);
            }
        }
    }
}
