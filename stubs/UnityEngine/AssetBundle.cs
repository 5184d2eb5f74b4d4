// Stand-in for the Unity engine's AssetBundle: an empty bundle (asset bundles are not rebuilt).
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public Object[] LoadAll() { return new Object[0]; }

        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
