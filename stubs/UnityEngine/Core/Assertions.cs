// Stand-in for UnityEngine.Assertions (Unity engine; not rebuilt). The game only names the namespace in `using` lines.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
