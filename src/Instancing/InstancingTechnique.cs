/*
 * Names the approaches for drawing many copies of a model, from VFetchInstancing down to using
 * neither instancing nor state batching.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Labs.Games.RGC.Instancing
{
    /// <summary>
    /// An enumeration representing the different technique used for instancing.
    /// </summary>
    public enum InstancingTechnique
    {
        VFetchInstancing,
        NoInstancing,
        /// <summary>
        /// Unlike NoInstancing, this option also leaves out state batching.
        /// </summary>
        NoInstancingOrStateBatching
    }
}
