// Stand-in for the Unity engine's LayerMask: layer names map to stable indices (built-ins, then user layers from 8).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// NameToLayer gives an unknown name the next free user layer: 8, then 9, and so on. It gives
    /// -1 once 31 is taken. Unity instead returns -1 for any name not set up as a layer.
    /// </summary>
    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };
        static int s_NextUserLayer = 8;

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Layers)
            {
                int layer;
                if (!s_Layers.TryGetValue(layerName, out layer))
                {
                    if (s_NextUserLayer > 31) return -1;
                    layer = s_NextUserLayer++;
                    s_Layers[layerName] = layer;
                }
                return layer;
            }
        }
    }
}
