// Stand-in for the UnityEngine.SceneManagement namespace: the game imports it but uses none of its types.
// (A namespace reaches other assemblies only through a type in it.)
namespace UnityEngine.SceneManagement
{
    internal static class NamespaceMarker
    {
    }
}
