// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, Material and SortingLayer (Unity engine):
// drawing state only (enabled, sorting, material values); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        [SerializeField] Material m_Material;
        bool m_OwnMaterial;

        // The renderer's own copy of its material, made on first use, as in Unity.
        public Material material
        {
            get
            {
                if (!m_OwnMaterial)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material();
                    m_OwnMaterial = true;
                }
                return m_Material;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        internal Material()
        {
            name = "Material";
        }

        internal Material(Material source)
        {
            name = source.name + " (Instance)";
            foreach (var pair in source.m_Floats)
                m_Floats[pair.Key] = pair.Value;
        }

        public float GetFloat(string name)
        {
            return m_Floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }
    }

    public struct SortingLayer
    {
        public string name { get; }
    }
}
