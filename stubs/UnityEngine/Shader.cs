// Stand-in for the Unity engine's Shader: a named handle; Find always gives one (cached per name).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Cache = new Dictionary<string, Shader>();

        private Shader() { }

        public static Shader Find(string name)
        {
            lock (s_Cache)
            {
                Shader shader;
                if (name == null) return null;
                if (!s_Cache.TryGetValue(name, out shader) || shader == null)
                    s_Cache[name] = shader = new Shader { name = name };
                return shader;
            }
        }
    }
}
