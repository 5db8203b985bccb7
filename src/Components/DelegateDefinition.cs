/*
 * Declares a callback type that takes no arguments and returns nothing, usable for any handler
 * with that signature.
 */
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
    public delegate void OptionSelectionHandler();
}
