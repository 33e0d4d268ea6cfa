// Stand-in for the Unity engine (UnityEngine.Material, UnityEngine.Shader), written from the project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps its shader and its colour properties; "_Color" is white until set.
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Shader shader;
        public int renderQueue;

        public Material(Shader shader)
        {
            this.shader = shader;
            this.name = shader != null ? shader.name : "";
            colors["_Color"] = Color.white;
        }

        // A copy of source (Renderer.material makes one).
        internal Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, Color> pair in source.colors)
            {
                colors[pair.Key] = pair.Value;
            }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        // A property never set reads as clear black.
        public Color GetColor(string propertyName)
        {
            Color value;
            return colors.TryGetValue(propertyName, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string propertyName, Color color)
        {
            colors[propertyName] = color;
        }
    }

    // Shaders are blank placeholders: Find gives the one shader of that name.
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        private Shader(string name)
        {
            this.name = name;
        }

        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader(name);
                shaders[name] = shader;
            }
            return shader;
        }
    }
}
