// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Net): the game only imports this namespace.
namespace Microsoft.Xna.Framework.Net
{
    internal static class NamespacePlaceholder { }
}
