// Stand-in for the Unity engine's RenderTextureFormat enum (values as in Unity).
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0, R8 = 16,
    }
}
