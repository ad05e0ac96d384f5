// Stand-in for UnityEngine.Renderer, SpriteRenderer, SkinnedMeshRenderer, Material, MaterialPropertyBlock,
// Sprite, Texture, Texture2D, Font, SortingLayer, Gizmos and UnityEngine.Rendering.SortingGroup
// (Unity engine; not rebuilt). Nothing is drawn: renderers and materials hold what their callers set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // Replaced, never changed in place: Instantiate copies the reference.
        internal Dictionary<string, object> properties = new Dictionary<string, object>();

        void Set(string key, object value)
        {
            properties = new Dictionary<string, object>(properties) { [key] = value };
        }

        public void SetFloat(string name, float value)
        {
            Set(name, value);
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            Set(name + "_ST.offset", value);
        }

        internal Material CloneInstance()
        {
            var m = new Material { name = name + " (Instance)" };
            m.properties = new Dictionary<string, object>(properties);
            return m;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetColor(string name, Color value)
        {
            values[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            values[name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            values[name] = value;
        }
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
    }

    public sealed class Font : Object
    {
    }

    public sealed class Sprite : Object
    {
        // Data: {"$type": "Sprite", "name": "Portrait", "rect": {"x": 0, "y": 0, "width": 256, "height": 256},
        //        "pivot": {"x": 128, "y": 0}}  (pixels, as Unity's)
        public Rect rect = DefaultRect();
        public Vector2 pivot = new Vector2(50f, 50f);

        static Rect DefaultRect()
        {
            var r = new Rect();
            r.width = 100f;
            r.height = 100f;
            return r;
        }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_SharedMaterial;
        bool m_Instanced;
        Dictionary<string, object> m_Block = new Dictionary<string, object>();

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        internal override bool Enabled => m_Enabled;

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set
            {
                m_SharedMaterial = value;
                m_Instanced = false;
            }
        }

        public Material material
        {
            get
            {
                if (!m_Instanced || m_SharedMaterial == null)
                {
                    m_SharedMaterial = m_SharedMaterial != null ? m_SharedMaterial.CloneInstance() : new Material { name = "Default-Material (Instance)" };
                    m_Instanced = true;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_Instanced = true;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.values = new Dictionary<string, object>(m_Block);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_Block = properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(properties.values);
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        Color m_Color = new Color(1f, 1f, 1f, 1f);
        Sprite m_Sprite;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool flipX { get; set; }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Dictionary<int, float> m_BlendShapes = new Dictionary<int, float>();

        public void SetBlendShapeWeight(int index, float value)
        {
            m_BlendShapes = new Dictionary<int, float>(m_BlendShapes) { [index] = value };
        }
    }

    public struct SortingLayer
    {
        // There are no project settings here: every layer name exists, "Default" is 0, others get a stable id.
        public static int NameToID(string name)
        {
            return string.IsNullOrEmpty(name) || name == "Default" ? 0 : Animator.StringToHash("SortingLayer." + name);
        }
    }

    public sealed class Gizmos
    {
        // Gizmos are editor drawing: nothing is drawn in a player.
        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        /// <summary>
        /// Empty body: in the editor Unity draws this line in the Scene view, and in the Game view
        /// when gizmos are shown there. Here the call leaves nothing to check afterwards, in the
        /// editor or in a player.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        static void ResetStandIn()
        {
            color = new Color(1f, 1f, 1f, 1f);
        }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}
