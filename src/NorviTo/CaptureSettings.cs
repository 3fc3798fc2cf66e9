using System;
using System.Configuration;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace NorviTo
{
    /// <summary>
    /// Static INI-backed settings store. Each property maps to a key of the same name inside the
    /// section given by its SettingSection attribute. Every get reads the file again and every set
    /// writes it straight away, so nothing is cached in memory and a change made outside the
    /// program is seen on the next read.
    /// </summary>
    public static class CaptureSettings
    {
        private static string _userAppDataPath;
        private static string _commonAppDataPath;

        /// <summary>
        /// Gets the path for this application's user specific data files to be stored in.
        /// </summary>
        /// <value>
        /// The path for the current user.
        /// </value>
        public static string UserAppDataPath
        {
            get
            {
                // The path is resolved once and cached. The check is on empty rather than null
                // because the resolved path is never empty; the resolver throws in that case.
                if (string.IsNullOrEmpty(_userAppDataPath))
                {
                    _userAppDataPath = GetUserAppDataPath();
                }
                return _userAppDataPath;
            }
        }

        /// <summary>
        /// Gets the path for this application's global data files to be stored in.
        /// </summary>
        /// <value>
        /// The path for all users.
        /// </value>
        public static string CommonAppDataPath
        {
            get
            {
                // This uses the same lazy caching as the user path. The folder is created on the
                // first access.
                if (string.IsNullOrEmpty(_commonAppDataPath))
                {
                    _commonAppDataPath = GetCommonAppDataPath();
                }
                return _commonAppDataPath;
            }
        }

        /// <summary>
        /// Gets the path for the settings files.
        /// </summary>
        /// <value>
        /// The ini path.
        /// </value>
        private static string IniPath
        {
            // This is a relative subpath that gets appended to either data root, so the user and
            // shared files sit at the same relative location.
            get { return Path.Combine("GalneZo Imaging", "GEM Xray Capture"); }
        }

        /// <summary>
        /// Gets the name of the ini settings file.
        /// </summary>
        public static string IniFilename
        {
            get { return "Dental Xray Capture.ini"; }
        }

        /// <summary>
        /// This is the Win32 INI writer. A null key deletes the section and a null value deletes
        /// the key, so callers here always pass both.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        /// <summary>
        /// This returns the number of characters copied. That count is not used, and the buffer
        /// text is compared instead.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, System.Text.StringBuilder lpReturnedString, uint nSize, string lpFileName);

        #region general application settings

        /// <summary>
        /// Gets or sets the initial bounds for the NorviTo form.
        /// </summary>
        /// <value>
        /// The bounds.
        /// </value>
        [SettingSection("General")]
        [DefaultSettingValue("0, 0, 0, 0")]
        [UserScopedSetting()]
        public static System.Drawing.Rectangle Bounds
        {
            // The default of 0, 0, 0, 0 is an empty rectangle, which callers can treat as "no
            // saved placement".
            get { return (Rectangle)ReadPropertyValue("Bounds"); }
            set { WritePropertyValue("Bounds", value); }
        }

        /// <summary>
        /// Gets or sets the initial state for the NorviTo form.
        /// </summary>
        /// <value>
        /// The state of the window on startup.
        /// </value>
        [SettingSection("General")]
        [DefaultSettingValue("0")]
        [UserScopedSetting()]
        public static System.Windows.Forms.FormWindowState WindowState
        {
            get { return (FormWindowState)ReadPropertyValue("WindowState"); }
            set { WritePropertyValue("WindowState", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to automatically accept captured images.
        /// </summary>
        [SettingSection("General")]
        [DefaultSettingValue("True")]
        [UserScopedSetting()]
        public static bool AutoAcceptXray
        {
            get { return (bool)ReadPropertyValue("AutoAcceptXray"); }
            set { WritePropertyValue("AutoAcceptXray", value); }
        }


        /// <summary>
        /// Gets or sets the amount of time in seconds before automatically accepting captured xrays.
        /// </summary>
        [SettingSection("General")]
        [DefaultSettingValue("5")]
        [UserScopedSetting()]
        public static int AutoAcceptDelay
        {
            // This value is in seconds, while the automation timings below are compared by their
            // defaults in milliseconds.
            get { return (int)ReadPropertyValue("AutoAcceptDelay"); }
            set { WritePropertyValue("AutoAcceptDelay", value); }
        }

        #endregion

        #region automation settings

        /// <summary>
        /// Gets or sets if we should use International Teeth Numbering for the automated update process
        /// </summary>
        [SettingSection("Automation")]
        [DefaultSettingValue("False")]
        [UserScopedSetting()]
        public static bool UseInternationalTeeth
        {
            get { return (bool)ReadPropertyValue("UseInternationalTeeth"); }
            set { WritePropertyValue("UseInternationalTeeth", value); }
        }

        /// <summary>
        /// Gets or sets a the amount of time to pause before moving the mouse.
        /// </summary>
        [SettingSection("Automation")]
        [DefaultSettingValue("0")]
        [UserScopedSetting()]
        public static int AutomationPreDelay
        {
            get { return (int)ReadPropertyValue("AutomationPreDelay"); }
            set { WritePropertyValue("AutomationPreDelay", value); }
        }

        /// <summary>
        /// Gets or sets a the amount of time to pause between moving the mouse and pressing the screengrab keys.
        /// </summary>
        [SettingSection("Automation")]
        [DefaultSettingValue("500")]
        [UserScopedSetting()]
        public static int AutomationDelay
        {
            get { return (int)ReadPropertyValue("AutomationDelay"); }
            set { WritePropertyValue("AutomationDelay", value); }
        }

        /// <summary>
        /// Gets or sets the amount of time to pause between pressing the close window key and continuing the automation process. This should allow enough time for windows to physically close.
        /// </summary>
        [SettingSection("Automation")]
        [DefaultSettingValue("100")]
        [UserScopedSetting()]
        public static int CloseWindowDelay
        {
            get { return (int)ReadPropertyValue("CloseWindowDelay"); }
            set { WritePropertyValue("CloseWindowDelay", value); }
        }

        /// <summary>
        /// Gets or sets the X position of the point to move the mouse to for automation mode.
        /// </summary>
        /// <value>
        /// The automation point X.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("395")]
        [UserScopedSetting()]
        public static int AutomationPointX
        {
            get { return (int)ReadPropertyValue("AutomationPointX"); }
            set { WritePropertyValue("AutomationPointX", value); }
        }

        /// <summary>
        /// Gets or sets the Y position of the point to move the mouse to for automation mode.
        /// </summary>
        /// <value>
        /// The automation point Y.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("150")]
        [UserScopedSetting()]
        public static int AutomationPointY
        {
            get { return (int)ReadPropertyValue("AutomationPointY"); }
            set { WritePropertyValue("AutomationPointY", value); }
        }

        /// <summary>
        /// Gets or sets how long we wait after detecting the device's presence and then activating the capture software.
        /// </summary>
        /// <value>
        /// The device interval.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("1000")]
        [UserScopedSetting()]
        public static int DeviceInterval
        {
            get { return (int)ReadPropertyValue("DeviceInterval"); }
            set { WritePropertyValue("DeviceInterval", value); }
        }

        /// <summary>
        /// Gets or sets how long to wait after application/Window change
        /// </summary>
        /// <value>
        /// The window interval.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("500")]
        [UserScopedSetting()]
        public static int WindowInterval
        {
            get { return (int)ReadPropertyValue("WindowInterval"); }
            set { WritePropertyValue("WindowInterval", value); }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the automation process should either be configured or completed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the automation process has been configured or completed. Otherwise, <c>false</c>.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("False")]
        [UserScopedSetting()]
        public static bool IntervalCheckComplete
        {
            get { return (bool)ReadPropertyValue("IntervalCheckComplete"); }
            set { WritePropertyValue("IntervalCheckComplete", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to apply gamma during for the automation process.
        /// </summary>
        /// <value>
        ///   <c>true</c> if gamma should be applied; otherwise, <c>false</c>.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("True")]
        [UserScopedSetting()]
        public static bool AutomationApplyGamma
        {
            get { return (bool)ReadPropertyValue("AutomationApplyGamma"); }
            set { WritePropertyValue("AutomationApplyGamma", value); }
        }

        /// <summary>
        /// Gets or sets the amount of gamma to apply during for the automation process.
        /// </summary>
        /// <value>
        /// The amount of gamma to apply.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("80")]
        [UserScopedSetting()]
        public static int AutomationGammaAmount
        {
            get { return (int)ReadPropertyValue("AutomationGammaAmount"); }
            set { WritePropertyValue("AutomationGammaAmount", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to apply pre image smoothing during for the automation process.
        /// </summary>
        /// <value>
        ///   <c>true</c> if pre image smoothing should be applied; otherwise, <c>false</c>.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("False")]
        [UserScopedSetting()]
        public static bool AutomationApplyPreSmoothing
        {
            get { return (bool)ReadPropertyValue("AutomationApplyPreSmoothing"); }
            set { WritePropertyValue("AutomationApplyPreSmoothing", value); }
        }

        /// <summary>
        /// Gets or sets the amount of smoothing to apply during for the automation process.
        /// </summary>
        /// <value>
        /// The amount of smoothing to apply.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("3")]
        [UserScopedSetting()]
        public static int AutomationPreSmoothingStrength
        {
            get { return (int)ReadPropertyValue("AutomationPreSmoothingStrength"); }
            set { WritePropertyValue("AutomationPreSmoothingStrength", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to apply image sharpening during for the automation process.
        /// </summary>
        /// <value>
        ///   <c>true</c> if image sharpen should be applied; otherwise, <c>false</c>.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("False")]
        [UserScopedSetting()]
        public static bool AutomationApplySharpening
        {
            get { return (bool)ReadPropertyValue("AutomationApplySharpening"); }
            set { WritePropertyValue("AutomationApplySharpening", value); }
        }

        /// <summary>
        ///Gets or sets the amount of sharpening effect during for the automation process.
        /// </summary>
        /// <value>
        /// The amount of sharpen to apply.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("15")]
        [UserScopedSetting()]
        public static int AutomationSharpeningEffect
        {
            get { return (int)ReadPropertyValue("AutomationSharpeningEffect"); }
            set { WritePropertyValue("AutomationSharpeningEffect", value); }
        }

        /// <summary>
        /// Gets or sets the amount of sharpening strength to apply during for the automation process.
        /// </summary>
        /// <value>
        /// The amount of sharpen to apply.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("5")]
        [UserScopedSetting()]
        public static int AutomationSharpeningStrength
        {
            get { return (int)ReadPropertyValue("AutomationSharpeningStrength"); }
            set { WritePropertyValue("AutomationSharpeningStrength", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to automatically apply post image smoothing to all acquired images 
        /// </summary>
        [SettingSection("Automation")]
        [DefaultSettingValue("False")]
        [UserScopedSetting()]
        public static bool AutomationApplyPostSmoothing
        {
            get { return (bool)ReadPropertyValue("AutomationApplyPostSmoothing"); }
            set { WritePropertyValue("AutomationApplyPostSmoothing", value); }
        }

        /// <summary>
        /// Smoothing strength to apply to image before automation.
        /// </summary>
        [SettingSection("Automation")]
        [DefaultSettingValue("3")]
        [UserScopedSetting()]
        public static int AutomationPostSmoothingStrength
        {
            get { return (int)ReadPropertyValue("AutomationPostSmoothingStrength"); }
            set { WritePropertyValue("AutomationPostSmoothingStrength", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to save the updated measurement line 
        /// </summary>
        [SettingSection("Automation")]
        [DefaultSettingValue("True")]
        [UserScopedSetting()]
        public static bool WriteMeasurementLine
        {
            get { return (bool)ReadPropertyValue("WriteMeasurementLine"); }
            set { WritePropertyValue("WriteMeasurementLine", value); }
        }

        /// <summary>
        /// Gets or sets the number of days to save captures.
        /// </summary>
        /// <value>
        /// The number of days to save captures.
        /// </value>
        [SettingSection("Automation")]
        [DefaultSettingValue("30")]
        [UserScopedSetting()]
        public static int CaptureFolderRetention
        {
            get { return (int)ReadPropertyValue("CaptureFolderRetention"); }
            set { WritePropertyValue("CaptureFolderRetention", value); }
        }

        #endregion

        #region X-ray Specific Settings

        /// <summary>
        /// Gets or sets the orientation of the Xray Sensor.
        /// </summary>
        /// <value>
        /// The orientation of the Xray Sensor.
        /// </value>
        [SettingSection("Xray")]
        [DefaultSettingValue("0")]
        [UserScopedSetting()]
        public static int SensorOrientation
        {
            get { return (int)ReadPropertyValue("SensorOrientation"); }
            set { WritePropertyValue("SensorOrientation", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether teh Xray sensor should use binning.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the Xray sensor should use binning, otherwise <c>false</c>.
        /// </value>
        [SettingSection("Xray")]
        [DefaultSettingValue("True")]
        [UserScopedSetting()]
        public static bool BinnedCapture
        {
            get { return (bool)ReadPropertyValue("BinnedCapture"); }
            set { WritePropertyValue("BinnedCapture", value); }
        }

        /// <summary>
        /// Gets or sets the integration time of the sensor.
        /// </summary>
        /// <value>
        /// The integration time of the sensor.
        /// </value>
        [SettingSection("Xray")]
        [DefaultSettingValue("700")]
        [UserScopedSetting()]
        public static uint IntegrationTime
        {
            // As a uint, a negative value in the file does not parse and falls back to 700.
            get { return (uint)ReadPropertyValue("IntegrationTime"); }
            set { WritePropertyValue("IntegrationTime", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to apply dynamic line correction.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the sensor supports accepting Dynamic Line Correction; otherwise, <c>false</c>.
        /// </value>
        [SettingSection("Xray")]
        [DefaultSettingValue("True")]
        [UserScopedSetting()]
        public static bool DynamicLineCorrection
        {
            get { return (bool)ReadPropertyValue("DynamicLineCorrection"); }
            set { WritePropertyValue("DynamicLineCorrection", value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether to enable the capture of ISS Trigger and Line Strobe values over the serial port.
        /// </summary>
        /// <value>
        ///   <c>true</c> if these parameters should be provided, otherwise <c>false</c>.
        /// </value>
        [SettingSection("Xray")]
        [DefaultSettingValue("False")]
        [UserScopedSetting()]
        public static bool SetTriggerParameters
        {
            get { return (bool)ReadPropertyValue("SetTriggerParameters"); }
            set { WritePropertyValue("SetTriggerParameters", value); }
        }

        ///<summary>
        /// Gets or sets the binning threshold for determining when to engage binning of images during the capture process.
        /// </summary>
        [SettingSection("Xray")]
        [DefaultSettingValue("16")]
        [UserScopedSetting()]
        public static uint BinningThreshold
        {
            get { return (uint)ReadPropertyValue("BinningThreshold"); }
            set { WritePropertyValue("BinningThreshold", value); }
        }

        ///<summary>
        /// Gets or sets the ClusterCounterThreshold for determining when to engage binning of images during the capture process.
        /// </summary>
        [SettingSection("Xray")]
        [DefaultSettingValue("3")]
        [UserScopedSetting()]
        public static ushort ClusterCounterThreshold
        {
            // Values above 65535 do not convert to ushort and fall back to the default of 3.
            get { return (ushort)ReadPropertyValue("ClusterCounterThreshold"); }
            set { WritePropertyValue("ClusterCounterThreshold", value); }
        }

        /// <summary>
        /// Gets or sets the sensor gain, as the index into the gain list of the e2v dialogs.
        /// </summary>
        [SettingSection("Xray")]
        [DefaultSettingValue("0")]
        [UserScopedSetting()]
        public static int SensorGain
        {
            get { return (int)ReadPropertyValue("SensorGain"); }
            set { WritePropertyValue("SensorGain", value); }
        }

        /// <summary>
        /// Gets or sets the triggering level of the sensor in mV.
        /// </summary>
        [SettingSection("Xray")]
        [DefaultSettingValue("250")]
        [UserScopedSetting()]
        public static int TriggeringLevel
        {
            get { return (int)ReadPropertyValue("TriggeringLevel"); }
            set { WritePropertyValue("TriggeringLevel", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to load the sensor's correction file when arming.
        /// </summary>
        [SettingSection("Xray")]
        [DefaultSettingValue("False")]
        [UserScopedSetting()]
        public static bool UseCorrectionFiles
        {
            get { return (bool)ReadPropertyValue("UseCorrectionFiles"); }
            set { WritePropertyValue("UseCorrectionFiles", value); }
        }

        /// <summary>
        /// Gets or sets the folder that holds the sensors' correction files.
        /// </summary>
        [SettingSection("Xray")]
        [DefaultSettingValue("")]
        [UserScopedSetting()]
        public static string CorrectionFilesFolder
        {
            get { return (string)ReadPropertyValue("CorrectionFilesFolder"); }
            set { WritePropertyValue("CorrectionFilesFolder", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use the custom image filter of the DCAir sensor.
        /// </summary>
        [SettingSection("Xray")]
        [DefaultSettingValue("False")]
        [UserScopedSetting()]
        public static bool UseCustomImageFilter
        {
            get { return (bool)ReadPropertyValue("UseCustomImageFilter"); }
            set { WritePropertyValue("UseCustomImageFilter", value); }
        }

        /// <summary>
        /// Gets or sets the equalization detail of the custom image filter.
        /// </summary>
        [SettingSection("Xray")]
        [DefaultSettingValue("100")]
        [UserScopedSetting()]
        public static int EqDetail
        {
            get { return (int)ReadPropertyValue("EqDetail"); }
            set { WritePropertyValue("EqDetail", value); }
        }

        /// <summary>
        /// Gets or sets the equalization strength of the custom image filter.
        /// </summary>
        [SettingSection("Xray")]
        [DefaultSettingValue("100")]
        [UserScopedSetting()]
        public static int EqStrength
        {
            get { return (int)ReadPropertyValue("EqStrength"); }
            set { WritePropertyValue("EqStrength", value); }
        }

        /// <summary>
        /// Gets or sets the smoothening of the custom image filter.
        /// </summary>
        [SettingSection("Xray")]
        [DefaultSettingValue("100")]
        [UserScopedSetting()]
        public static int Smoothening
        {
            get { return (int)ReadPropertyValue("Smoothening"); }
            set { WritePropertyValue("Smoothening", value); }
        }

        #endregion

        #region xray vendor enhancement settings

        /// <summary>
        /// Gets or sets a value indicating whether image enhancement should be applied.
        /// </summary>
        /// <value>
        ///   <c>true</c> if to enhancements should be applied; otherwise, <c>false</c>.
        /// </value>
        [SettingSection("Enhancement")]
        [DefaultSettingValue("True")]
        [UserScopedSetting()]
        public static bool ApplyEnhancement
        {
            get { return (bool)ReadPropertyValue("ApplyEnhancement"); }
            set { WritePropertyValue("ApplyEnhancement", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to apply gamma.
        /// </summary>
        /// <value>
        ///   <c>true</c> if to gamma should be applied; otherwise, <c>false</c>.
        /// </value>
        [SettingSection("Enhancement")]
        [DefaultSettingValue("True")]
        [UserScopedSetting()]
        public static bool ApplyGamma
        {
            get { return (bool)ReadPropertyValue("ApplyGamma"); }
            set { WritePropertyValue("ApplyGamma", value); }
        }

        /// <summary>
        /// Gets or sets the amount of gamma to apply.
        /// </summary>
        /// <value>
        /// The amount of gamma to apply.
        /// </value>
        [SettingSection("Enhancement")]
        [DefaultSettingValue("80")]
        [UserScopedSetting()]
        public static int GammaAmount
        {
            get { return (int)ReadPropertyValue("GammaAmount"); }
            set { WritePropertyValue("GammaAmount", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to apply pre image smoothing.
        /// </summary>
        /// <value>
        ///   <c>true</c> if smoothing should be applied; otherwise, <c>false</c>.
        /// </value>
        [SettingSection("Enhancement")]
        [DefaultSettingValue("False")]
        [UserScopedSetting()]
        public static bool ApplyPreSmoothing
        {
            get { return (bool)ReadPropertyValue("ApplyPreSmoothing"); }
            set { WritePropertyValue("ApplyPreSmoothing", value); }
        }

        /// <summary>
        /// Gets or sets the amount of pre image smoothing to apply.
        /// </summary>
        /// <value>
        /// The amount of smoothing to apply.
        /// </value>
        [SettingSection("Enhancement")]
        [DefaultSettingValue("3")]
        [UserScopedSetting()]
        public static int PreSmoothingStrength
        {
            get { return (int)ReadPropertyValue("PreSmoothingStrength"); }
            set { WritePropertyValue("PreSmoothingStrength", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to apply sharpening.
        /// </summary>
        /// <value>
        ///   <c>true</c> if sharpening should be applied; otherwise, <c>false</c>.
        /// </value>
        [SettingSection("Enhancement")]
        [DefaultSettingValue("True")]
        [UserScopedSetting()]
        public static bool ApplySharpening
        {
            get { return (bool)ReadPropertyValue("ApplySharpening"); }
            set { WritePropertyValue("ApplySharpening", value); }
        }

        /// <summary>
        /// Gets or sets the amount of sharpening to apply.
        /// </summary>
        /// <value>
        /// The amount of sharpen to apply.
        /// </value>
        [SettingSection("Enhancement")]
        [DefaultSettingValue("15")]
        [UserScopedSetting()]
        public static int SharpeningEffect
        {
            get { return (int)ReadPropertyValue("SharpeningEffect"); }
            set { WritePropertyValue("SharpeningEffect", value); }
        }

        /// <summary>
        /// Gets or sets the amount of sharpening strength to apply .
        /// </summary>
        /// <value>
        /// The amount of sharpen to apply.
        /// </value>
        [SettingSection("Enhancement")]
        [DefaultSettingValue("20")]
        [UserScopedSetting()]
        public static int SharpeningStrength
        {
            get { return (int)ReadPropertyValue("SharpeningStrength"); }
            set { WritePropertyValue("SharpeningStrength", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to automatically apply post image smoothing to all acquired images 
        /// </summary>
        [SettingSection("Enhancement")]
        [DefaultSettingValue("False")]
        [UserScopedSetting()]
        public static bool ApplyPostSmoothing
        {
            get { return (bool)ReadPropertyValue("ApplyPostSmoothing"); }
            set { WritePropertyValue("ApplyPostSmoothing", value); }
        }

        /// <summary>
        /// Smoothing strength to apply to image after acquired.
        /// </summary>
        [SettingSection("Enhancement")]
        [DefaultSettingValue("3")]
        [UserScopedSetting()]
        public static int PostSmoothingStrength
        {
            get { return (int)ReadPropertyValue("PostSmoothingStrength"); }
            set { WritePropertyValue("PostSmoothingStrength", value); }
        }

        #endregion

        #region diagnostic settings

        /// <summary>
        /// Gets or sets a value indicating whether to [enable diagnostic logging].
        /// </summary>
        /// <value>
        ///   <c>true</c> if diagnostic logging should be enabled; otherwise, <c>false</c>.
        /// </value>
        [SettingSection("Debug")]
        [DefaultSettingValue("False")]
        [UserScopedSetting()]
        public static bool EnableDiagnosticLogging
        {
            get { return (bool)ReadPropertyValue("EnableDiagnosticLogging"); }
            set { WritePropertyValue("EnableDiagnosticLogging", value); }
        }

        #endregion

        #region settings context members

        /// <summary>
        /// Reads the property value.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        private static object ReadPropertyValue(string propertyName)
        {
            // This binds to this class and its single INI file name.
            return ReadPropertyValue(typeof(CaptureSettings), CaptureSettings.IniFilename, propertyName);
        }

        /// <summary>
        /// Writes the property value.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        private static void WritePropertyValue(string propertyName, object value)
        {
            // This is the write counterpart of the read wrapper above. It uses the same class and
            // file, so reads and writes stay on one file.
            WritePropertyValue(typeof(CaptureSettings), CaptureSettings.IniFilename, propertyName, value);
        }

        /// <summary>
        /// Reads a setting property value.
        /// </summary>
        /// <param name="settingsType">The type of the settings source.</param>
        /// <param name="iniFilename">Name of the ini file to read from.</param>
        /// <param name="propertyName">Name of the property to read.</param>
        /// <returns></returns>
        private static object ReadPropertyValue(System.Type settingsType, string iniFilename, string propertyName)
        {
            // The key name, the property looked up by reflection and the INI key must all be the
            // same string. Renaming a property without changing the string passed from its
            // accessor makes every read and write throw here. Renaming the string alone changes
            // the key and loses stored values.
            var property = settingsType.GetProperty(propertyName);
            if (property == null) { throw new Exception(string.Format("{0} doesn't contain the specified property.", settingsType)); }

            //get a type converter to convert the value back into a type safe value
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType);
            if (converter == null) { throw new Exception("A TypeConverter does not exist for this property type: " + propertyName); }

            //determine the settings section name, it's default value, and IsUserScoped
            string section = null;
            string defaultValue = string.Empty;
            bool isUserScoped = false;

            // If an attribute appears more than once, the last one seen wins. A property without
            // DefaultSettingValue reads its default as the empty string.
            foreach (System.Attribute attribute in property.GetCustomAttributes(false))
            {
                SettingSectionAttribute section_attribute = attribute as SettingSectionAttribute;
                if (section_attribute != null) { section = section_attribute.Section; }

                DefaultSettingValueAttribute default_attribute = attribute as DefaultSettingValueAttribute;
                if (default_attribute != null) { defaultValue = default_attribute.Value; }

                // Scope decides the folder. User-scoped settings go under the roaming
                // ApplicationData folder, and all others go under the shared CommonApplicationData
                // folder. Every setting declared here is user scoped.
                if (attribute is UserScopedSettingAttribute) { isUserScoped = true; }
            }

            // A section is required because the API needs a section name for the key.
            if (string.IsNullOrEmpty(section)) { throw new Exception("The property " + propertyName + " does not have a settings section defined."); }

            System.Text.StringBuilder valueHolder = new System.Text.StringBuilder(256);
            string fullfile = isUserScoped ? Path.Combine(UserAppDataPath, iniFilename) : Path.Combine(CommonAppDataPath, iniFilename);
            // "DefaultTestValue" is returned by the API only when the section or key is absent,
            // which is how a missing key is told apart from an empty one. A stored value that is
            // literally this text is treated as missing and overwritten with the default. The
            // buffer holds 256 characters, so a longer stored value comes back truncated.
            GetPrivateProfileString(section, propertyName, "DefaultTestValue", valueHolder, Convert.ToUInt32(valueHolder.Capacity), fullfile);

            object returnObject;
            // The stored text is parsed with the invariant culture. If it does not convert, for
            // example "abc" for an int or "-1" for a uint, the attribute default is used instead.
            // An empty stored value also goes down this path for numeric types.
            try
            { returnObject = converter.ConvertFromInvariantString((valueHolder.ToString() == "DefaultTestValue") ? defaultValue : valueHolder.ToString()); }
            catch { returnObject = converter.ConvertFromInvariantString(defaultValue); }

            // Some converters return null rather than throwing, for example on empty text for a
            // nullable type. This check turns that into an error instead of a null that would fail
            // in the cast inside the property getter.
            if (returnObject == null)
            {
                throw new Exception("Could not read settings value. Possible invalid default value.");
            }
            // A missing key is written back with its default, so the file fills itself in with
            // every setting that has been read at least once. The full path is passed where a file
            // name is expected. This still works because Path.Combine returns its second argument
            // unchanged when that argument is rooted, so the base folder is ignored. Passing a
            // bare name here would also work. A value that was present but failed to parse is not
            // rewritten, because the buffer then holds that value and not the marker.
            if (valueHolder.ToString() == "DefaultTestValue"){ WritePropertyValue(settingsType, fullfile, propertyName, defaultValue); }//write the default value
            return returnObject;
        }

        /// <summary>
        /// Writes a setting property value.
        /// </summary>
        /// <param name="settingsType">The type of the settings source.</param>
        /// <param name="iniFilename">Name of the ini file to read from.</param>
        /// <param name="propertyName">Name of the property to write.</param>
        /// <param name="value">The value.</param>
        private static void WritePropertyValue(System.Type settingsType, string iniFilename, string propertyName, object value)
        {
            var property = settingsType.GetProperty(propertyName);
            if (property == null) { throw new Exception(string.Format("{0} doesn't contain the specified property.", settingsType)); }

            //get a type converter to convert the value back into a string
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType);
            if (converter == null) { throw new Exception("A TypeConverter does not exist for this property type: " + propertyName); }

            // The value is formatted with the invariant culture so that the read path, which also
            // uses invariant parsing, gets back the same value on machines with any regional
            // settings.
            string stringvalue = converter.ConvertToInvariantString(value);

            //determine the settings section name and isUserScoped
            string section = null;
            bool isUserScoped = false;

            foreach (var attribute in property.GetCustomAttributes(false))
            {
                SettingSectionAttribute section_attribute = attribute as SettingSectionAttribute;
                if (section_attribute != null) { section = section_attribute.Section; }

                if (attribute is UserScopedSettingAttribute) { isUserScoped = true; }
            }

            if (string.IsNullOrEmpty(section)) { throw new Exception("The property " + propertyName + " does not have a settings section defined."); }

            // This must pick the same folder as the read path, or a written value would not be
            // found on the next read.
            string fullfile = isUserScoped ?
                Path.Combine(CaptureSettings.UserAppDataPath, iniFilename) :
                Path.Combine(CaptureSettings.CommonAppDataPath, iniFilename);

            // The boolean result is ignored, so a write that fails, for example because the folder
            // is read-only, goes unnoticed. The next read then returns the old value or the
            // default.
            WritePrivateProfileString(section, propertyName, stringvalue, fullfile);
        }

        #endregion

        #region path methods

        /// <summary>
        /// Gets the user application data path.
        /// </summary>
        /// <returns></returns>
        private static string GetUserAppDataPath()
        {
            string p = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (string.IsNullOrEmpty(p))
            { throw new Exception("Could not retrieve the UserAppDataPath."); }
            p = Path.Combine(p, IniPath);
            // The folder is created up front because WritePrivateProfileString creates a missing
            // file but not the directories above it.
            if (!Directory.Exists(p)) { Directory.CreateDirectory(p); }
            return p;
        }

        /// <summary>
        /// Gets the common application data path.
        /// </summary>
        /// <returns></returns>
        private static string GetCommonAppDataPath()
        {
            string p = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            if (string.IsNullOrEmpty(p)) { throw new Exception("Could not retrieve the CommonAppDataPath."); }
            p = Path.Combine(p, IniPath);
            // Creating a folder under CommonApplicationData can need rights that a standard user
            // may lack. In that case CreateDirectory throws on first access.
            if (!Directory.Exists(p)) { Directory.CreateDirectory(p); }
            return p;
        }

        #endregion

        #region private classes

        /// <summary>
        /// This attribute applies only to properties, because the lookup is done with GetProperty.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        private sealed class SettingSectionAttribute : Attribute
        {
            public SettingSectionAttribute(string section)
            { this.Section = section; }

            public string Section { get; }
        }

        #endregion
    }
}
