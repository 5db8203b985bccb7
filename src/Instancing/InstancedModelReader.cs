/*
 * A content reader that builds an InstancedModel directly from the stream and ignores any existing
 * instance.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Labs.Games.RGC.Instancing;

namespace Labs.Games.RGC.Instancing
{
    public class InstancedModelReader : ContentTypeReader<InstancedModel>
    {
        protected override InstancedModel Read(ContentReader input, InstancedModel existingInstance)
        {
            return new InstancedModel(input);
        }
    }
}
