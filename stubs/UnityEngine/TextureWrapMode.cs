// Stand-in for the Unity engine's TextureWrapMode enum.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0, Clamp = 1,
    }
}
