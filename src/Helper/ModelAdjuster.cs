/*
 * Sets the alpha, emissive or diffuse colour on each BasicEffect of every mesh whose name matches.
 * The change stays on the Model's effects until it is set again.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Labs.Games.RGC.Helper
{
    public static class ModelAdjuster
    {

        /// <summary>
        /// Names are compared exactly and case-sensitively, and when no mesh matches, nothing
        /// changes.
        /// </summary>
        public static void SetModelMeshAlpha(Model m, string modelMeshName, float alpha)
        {
            foreach (ModelMesh mesh in m.Meshes)
            {
                if (mesh.Name == modelMeshName)
                {
                    // foreach casts each effect to BasicEffect, so a mesh using any other effect
                    // type throws InvalidCastException.
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.Alpha = alpha;
                    }
                }
            }
        }

        public static void SetModelMeshEmissive(Model m, string modelMeshName, Vector3 emissive)
        {
            foreach (ModelMesh mesh in m.Meshes)
            {
                if (mesh.Name == modelMeshName)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EmissiveColor = emissive;
                    }
                }
            }
        }

        public static void SetModelMeshDiffuse(Model m, string modelMeshName, Vector3 diffuse)
        {
            foreach (ModelMesh mesh in m.Meshes)
            {
                if (mesh.Name == modelMeshName)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.DiffuseColor = diffuse;
                    }
                }
            }
        }

    }

}
