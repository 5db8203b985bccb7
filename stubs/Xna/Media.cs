// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Media): the game only imports this namespace.
namespace Microsoft.Xna.Framework.Media
{
    internal static class NamespacePlaceholder { }
}
