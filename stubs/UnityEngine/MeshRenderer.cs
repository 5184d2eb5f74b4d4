// Stand-in for the Unity engine's MeshRenderer: a Renderer holder (nothing is drawn).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        public MeshRenderer() { }
    }
}
