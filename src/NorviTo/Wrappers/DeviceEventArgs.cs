/*
 * Event data carrying a single device id as a byte.
 */
using System;

namespace NorviTo.Wrappers
{
    public class DeviceEventArgs : EventArgs
    {
        public byte DeviceId { get; set; }
    }
}
