// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Storage): one always-connected device whose containers
// are folders <root>/<titleName>, root = $XNA_SAVE_ROOT or <home>/SavedGames.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice() { }
        /// <summary>
        /// This stub always reports true, whereas XNA reports whether the chosen device is still
        /// attached.
        /// </summary>
        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("XNA_SAVE_ROOT");
            if (string.IsNullOrEmpty(root))
                root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SavedGames");
            string path = System.IO.Path.Combine(root, titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(this, titleName, path);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(StorageDevice device, string titleName, string path) { StorageDevice = device; TitleName = titleName; Path = path; }
        public StorageDevice StorageDevice { get; private set; }
        public string TitleName { get; private set; }
        public string Path { get; private set; }
        public bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }
    }
}
