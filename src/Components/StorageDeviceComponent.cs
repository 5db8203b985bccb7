using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// Obtains the storage device for saves from the Guide's storage device selector, shown on the
    /// first update. DeviceSelected is raised once a device is chosen. When the selector is
    /// cancelled, DeviceSelectorCanceled's handlers choose the response: None goes on without a
    /// device (nothing is loaded or saved), Force shows the selector again, and Prompt raises
    /// DevicePrompt, whose PromptForDevice says whether to show the selector again (by default
    /// only after the first cancel).
    /// </summary>
    public class StorageDeviceComponent : GameComponent
    {
        /* ------------------------------------------------- */
        #region Member Variables
        private bool showSelector = true;
        private bool prompted;
        private IAsyncResult selectorResult;
        #endregion
        /* ------------------------------------------------- */
        #region Properties
        /// <summary>
        /// The chosen device, null until one is chosen.
        /// </summary>
        public StorageDevice Device { get; private set; }

        public event EventHandler DeviceSelected;
        public event EventHandler<StorageDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<StorageDevicePromptEventArgs> DevicePrompt;
        #endregion
        /* ------------------------------------------------- */
        #region Initialisation
        public StorageDeviceComponent(Game game)
            : base(game)
        {
        }
        #endregion
        /* ------------------------------------------------- */
        #region Update
        /// <summary>
        /// Shows the selector when one is wanted and the Guide is free, and takes its result once
        /// it completes.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (showSelector && selectorResult == null && !Guide.IsVisible)
            {
                showSelector = false;
                selectorResult = Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null);
            }

            if (selectorResult != null && selectorResult.IsCompleted)
            {
                StorageDevice device = Guide.EndShowStorageDeviceSelector(selectorResult);
                selectorResult = null;
                if (device != null && device.IsConnected)
                {
                    Device = device;
                    if (DeviceSelected != null)
                        DeviceSelected(this, EventArgs.Empty);
                }
                else
                {
                    SelectorCanceled();
                }
            }
            base.Update(gameTime);
        }

        private void SelectorCanceled()
        {
            StorageDeviceEventArgs args = new StorageDeviceEventArgs();
            args.EventResponse = StorageDeviceSelectorEventResponse.Prompt;
            if (DeviceSelectorCanceled != null)
                DeviceSelectorCanceled(this, args);

            if (args.EventResponse == StorageDeviceSelectorEventResponse.Force)
            {
                showSelector = true;
            }
            else if (args.EventResponse == StorageDeviceSelectorEventResponse.Prompt)
            {
                StorageDevicePromptEventArgs prompt = new StorageDevicePromptEventArgs();
                prompt.PromptForDevice = !prompted;
                prompted = true;
                if (DevicePrompt != null)
                    DevicePrompt(this, prompt);
                showSelector = prompt.PromptForDevice;
            }
        }
        #endregion
    }
}
