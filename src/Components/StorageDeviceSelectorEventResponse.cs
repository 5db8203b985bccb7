using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
namespace Labs.Games.RGC.Components
{
    /// <summary>
    /// This selection enumeration is based on whether or not the game
    /// will force the user to select a storage device or simply prompt
    /// the user to continue.
    /// </summary>
    public enum StorageDeviceSelectorEventResponse { None, Prompt, Force };

}
