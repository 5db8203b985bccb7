using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Labs.Games.RGC.Instancing
{
    /// <summary>
    /// Represents an instanced model, which is a collection of model parts that
    /// can be drawn using hardware instancing.
    /// </summary>
    public class InstancedModel
    {
        GraphicsDevice graphicsDevice;

        /// <summary>
        /// Gets the list of instanced model parts making up this model.
        /// </summary>
        public List<InstancedModelPart> ModelParts
        {
            get { return modelParts; }
        }

        List<InstancedModelPart> modelParts = new List<InstancedModelPart>();

        
        /// <summary>
        /// Constructs a new InstancedModel from the content pipeline data
        /// and selects the instancing technique to use.
        /// </summary>
        internal InstancedModel(ContentReader input)
        {
            // The device comes from the content manager's services, because a ContentReader has no
            // device of its own.
            graphicsDevice = GetGraphicsDevice(input);

            // The part count is read first, so the reads here must keep the same order as the
            // content writer.
            int numParts = input.ReadInt32();

            for (int i = 0; i < numParts; i++)
            {
                modelParts.Add(new InstancedModelPart(input, graphicsDevice));
            }

            // Starting from vertex fetch instancing, choose the first supported technique
            InstancingTechnique technique = InstancingTechnique.VFetchInstancing;

            // The first technique is always chosen, because IsTechniqueSupported always returns
            // true; if that changes, the loop must still reach a supported value or it will run
            // past the enum.
            while (!IsTechniqueSupported(technique))
            {
                technique = (InstancingTechnique)((int)technique + 1);
            }
            SetInstancingTechnique(technique);
        }


        /// <summary>
        /// Helper for extracting the GraphicsDevice from the ContentReader.
        /// </summary>
        static GraphicsDevice GetGraphicsDevice(ContentReader input)
        {
            // Look up the IGraphicsDeviceService content manager service.
            IServiceProvider services = input.ContentManager.ServiceProvider;

            IGraphicsDeviceService service =
                (IGraphicsDeviceService)services.GetService(
                                                typeof(IGraphicsDeviceService));

            return service.GraphicsDevice;
        }

        /// <summary>
        /// Gets a flag indicating which instancing technique 
        /// is currently in use on this model.
        /// </summary>
        public InstancingTechnique InstancingTechnique
        {
            get { return instancingTechnique; }
        }

        InstancingTechnique instancingTechnique;


        /// <summary>
        /// Sets the instancing technique that will be used to draw this model.
        /// </summary>
        public void SetInstancingTechnique(InstancingTechnique technique)
        {
            // Each part is reinitialized, so switching technique rebuilds the per-part state for
            // it.
            instancingTechnique = technique;

            foreach (InstancedModelPart modelPart in modelParts)
            {
                modelPart.Initialize(technique);
            }
        }


        /// <summary>
        /// Checks whether a specified instancing technique is supported.
        /// Every technique is treated as supported.
        /// </summary>
        public bool IsTechniqueSupported(InstancingTechnique technique)
        {
            return true;
        }


        /// <summary>
        /// Draws all the instances of this instanced model.
        /// </summary>
        public void DrawInstances(Matrix[] instanceTransforms, Matrix view, Matrix projection)
        {
            // Nothing is drawn for zero instances; a null array throws here.
            if (instanceTransforms.Length == 0)
                return;

            foreach (InstancedModelPart modelPart in modelParts)
            {
                modelPart.Draw(instancingTechnique, instanceTransforms, view, projection);
            }
        }
    }
}
