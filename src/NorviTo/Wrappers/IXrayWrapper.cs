/*
 * Contract for a detector driver whose window messages reach WndProc, which raises the matching
 * event. In the shown implementation callers Initialize, then EnumerateDevices to fill DeviceIds,
 * arm devices, call TransferImage when ImageReady fires, and Free at shutdown.
 */
using BitFactory.Logging;
using System;
using System.Drawing;

namespace NorviTo.Wrappers
{
    public interface IXrayWrapper
    {
        event EventHandler PlugIn;
        event EventHandler UnPlug;
        event EventHandler TimingFileLoadFailure;
        event EventHandler CorrectionFileLoadFailure;
        event EventHandler XrayReady;
        event EventHandler Disarmed;
        event EventHandler XrayDetected;
        event EventHandler<DeviceEventArgs> ImageReady;
        event EventHandler ImageTransfer;
        event EventHandler ImageReadout;
        event EventHandler HardwareError;
        event EventHandler DeviceSuspended;
        event EventHandler DeviceOverCurrent;
        event EventHandler EnumerationComplete;
        event EventHandler NonUsb20;

        /// <summary>
        /// Write-only; the implementation logs every native return code through it, so assign it
        /// before other calls.
        /// </summary>
        CompositeLogger Logger { set; }

        /// <summary>
        /// Filled by EnumerateDevices; empty before the first enumeration.
        /// </summary>
        byte[] DeviceIds { get; }

        void WndProc(uint wParam, uint lParam);
        void Initialize(IntPtr handle, uint message);
        void Free();
        void EnumerateDevices();
        void ArmDevice(byte deviceId);
        void ArmDevices();
        void DisarmDevices();
        Bitmap TransferImage(byte deviceId);
        bool VerifyLicense(byte deviceId, string licenseType);
        void WriteLicense(byte deviceId, byte[] userData);
        string GetSerialNumber(byte deviceId);
    }
}
