using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Labs.Games.RGC.Instancing
{
    /// <summary>
    /// One part of an instanced model: its vertices, indices and effect, drawn once for many
    /// instance transforms.
    /// </summary>
    public class InstancedModelPart
    {
        /// <summary>
        /// Instance matrices the vertex fetch technique takes in one draw call.
        /// </summary>
        const int MAX_SHADER_MATRICES = 60;

        GraphicsDevice graphicsDevice;
        int indexCount;
        int vertexCount;
        int vertexStride;
        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;
        int maxInstances;

        public Effect Effect { get; set; }

        /// <summary>
        /// Reads the part in the content writer's order: index count, vertex count, vertex stride,
        /// the vertex bytes, the 16-bit indices, then the asset name of its effect.
        /// </summary>
        internal InstancedModelPart(ContentReader input, GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            indexCount = input.ReadInt32();
            vertexCount = input.ReadInt32();
            vertexStride = input.ReadInt32();

            vertexBuffer = new VertexBuffer(graphicsDevice, vertexCount * vertexStride, BufferUsage.None);
            vertexBuffer.SetData<byte>(input.ReadBytes(vertexCount * vertexStride));

            short[] indices = new short[indexCount];
            for (int i = 0; i < indexCount; i++)
            {
                indices[i] = input.ReadInt16();
            }
            indexBuffer = new IndexBuffer(graphicsDevice, indexCount * 2, BufferUsage.None, IndexElementSize.SixteenBits);
            indexBuffer.SetData<short>(indices);

            Effect = input.ContentManager.Load<Effect>(input.ReadString());
        }

        /// <summary>
        /// Selects the effect technique of the same name; only vertex fetch instancing batches
        /// several instances into one draw call.
        /// </summary>
        internal void Initialize(InstancingTechnique technique)
        {
            Effect.CurrentTechnique = Effect.Techniques[technique.ToString()];
            maxInstances = technique == InstancingTechnique.VFetchInstancing ? MAX_SHADER_MATRICES : 1;
        }

        internal void Draw(InstancingTechnique technique, Matrix[] instanceTransforms, Matrix view, Matrix projection)
        {
            graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, vertexStride);
            graphicsDevice.Indices = indexBuffer;
            Effect.Parameters["View"].SetValue(view);
            Effect.Parameters["Projection"].SetValue(projection);

            // Without state batching the effect is begun again for every instance.
            bool batchStates = technique != InstancingTechnique.NoInstancingOrStateBatching;
            if (batchStates)
                Effect.Begin();
            for (int i = 0; i < instanceTransforms.Length; i += maxInstances)
            {
                int count = Math.Min(maxInstances, instanceTransforms.Length - i);
                Matrix[] batch = new Matrix[count];
                Array.Copy(instanceTransforms, i, batch, 0, count);
                Effect.Parameters["InstanceTransforms"].SetValue(batch);
                if (!batchStates)
                    Effect.Begin();
                foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3 * count);
                    pass.End();
                }
                if (!batchStates)
                    Effect.End();
            }
            if (batchStates)
                Effect.End();
        }
    }
}
