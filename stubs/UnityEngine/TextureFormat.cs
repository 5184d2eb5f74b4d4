// Stand-in for the Unity engine's TextureFormat enum (values as in Unity).
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3, RGBA32 = 4, ARGB32 = 5,
    }
}
