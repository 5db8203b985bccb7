/*
 * Event argument types that carry a storage-selector response or a flag asking whether to prompt
 * for a device.
 */
using System;

namespace Labs.Games.RGC.Components
{
    public class StorageDeviceEventArgs : EventArgs
    {
        public StorageDeviceSelectorEventResponse EventResponse { get; set; }
    }


    public class StorageDevicePromptEventArgs : EventArgs
    {
        public bool PromptForDevice { get; set; }
    }




}
