// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Content): the content manager checks that
// <program folder>/<RootDirectory>/<asset>.xnb exists and hands out blank objects; for types the game
// reads itself it runs the game's ContentTypeReader<T> over the file's bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException() { }
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    public sealed class ContentReader : BinaryReader
    {
        internal ContentReader(ContentManager manager, Stream input, string assetName) : base(input, Encoding.UTF8)
        {
            ContentManager = manager;
            AssetName = assetName;
        }
        public ContentManager ContentManager { get; private set; }
        public string AssetName { get; private set; }
    }

    public abstract class ContentTypeReader<T>
    {
        protected abstract T Read(ContentReader input, T existingInstance);
        internal T ReadAsset(ContentReader input) { return Read(input, default(T)); }
    }

    public class ContentManager : IDisposable
    {
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        public virtual T Load<T>(string assetName)
        {
            string key = string.Join("/", FileResolver.Segments(assetName)).ToLowerInvariant();
            object cached;
            if (loaded.TryGetValue(key, out cached))
            {
                if (cached is T) return (T)cached;
                throw new ContentLoadException("Error loading \"" + assetName + "\". File contains " + cached.GetType() + " but trying to load as " + typeof(T) + ".");
            }

            string file = FileResolver.Find(Path.Combine(RootDirectory ?? "", assetName + ".xnb"));
            if (file == null) throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");

            IGraphicsDeviceService gds = ServiceProvider == null ? null
                : (IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            GraphicsDevice device = gds == null ? null : gds.GraphicsDevice;

            object asset;
            // Every texture loads as 64 by 64 here, whatever the file holds; XNA gives it the
            // image's own size, so sums on Width and Height come out otherwise.
            if (typeof(T) == typeof(Texture2D)) asset = new Texture2D(device, 64, 64);
            else if (typeof(T) == typeof(SpriteFont)) asset = new SpriteFont();
            else if (typeof(T) == typeof(Model)) asset = Model.Blank(device);
            else if (typeof(T) == typeof(Effect)) asset = new Effect(device);
            else asset = ReadWithGameReader<T>(file, assetName);

            loaded[key] = asset;
            return (T)asset;
        }

        T ReadWithGameReader<T>(string file, string assetName)
        {
            // The reader is the first concrete ContentTypeReader<T> found in T's assembly, and it
            // is handed the file's raw bytes; XNA picks the readers named inside the XNB and
            // starts them after its header.
            Type readerType = typeof(T).Assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && typeof(ContentTypeReader<T>).IsAssignableFrom(t));
            if (readerType == null)
                throw new ContentLoadException("Error loading \"" + assetName + "\". Cannot find ContentTypeReader for " + typeof(T) + ".");
            ContentTypeReader<T> reader = (ContentTypeReader<T>)Activator.CreateInstance(readerType, true);
            using (ContentReader input = new ContentReader(this, new MemoryStream(File.ReadAllBytes(file)), assetName))
                return reader.ReadAsset(input);
        }

        /// <summary>
        /// This only forgets the cached assets; XNA's Unload also disposes those that implement
        /// IDisposable.
        /// </summary>
        public virtual void Unload() { loaded.Clear(); }
        public void Dispose() { Unload(); }
    }

    // Finds a file under the program's folder from a path that may use \ or / and differ in case.
    internal static class FileResolver
    {
        public static string[] Segments(string path)
        {
            return path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).Where(s => s != ".").ToArray();
        }

        public static string Find(string relativePath)
        {
            string p = relativePath.Replace('\\', '/');
            string dir = Path.IsPathRooted(p) ? Path.GetPathRoot(p) : AppContext.BaseDirectory;
            string[] segs = Segments(Path.IsPathRooted(p) ? p.Substring(dir.Length) : p);
            for (int i = 0; i < segs.Length; i++)
            {
                bool last = i == segs.Length - 1;
                string exact = Path.Combine(dir, segs[i]);
                if (segs[i] == ".." || (last ? File.Exists(exact) : Directory.Exists(exact))) { dir = exact; continue; }
                if (!Directory.Exists(dir)) return null;
                string match = (last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
                    .FirstOrDefault(e => string.Equals(Path.GetFileName(e), segs[i], StringComparison.OrdinalIgnoreCase));
                if (match == null) return null;
                dir = match;
            }
            return File.Exists(dir) ? dir : null;
        }
    }
}
