// Stand-in for UnityEngine.LayerMask (Unity engine; not rebuilt).

// Layers come from a fixed table like the project's tag manager: Unity's built-in layers, and any other
// name asked for gets the next free index from 8.
// The table is project configuration, so it is kept across Engine.Reset (the game caches layer numbers in statics).
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;

        static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI",
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null, null };

        internal int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (layerNames)
            {
                int index = Array.IndexOf(layerNames, layerName);
                if (index >= 0) return index;
                // Unity returns -1 for a name not defined in the project instead of claiming a
                // free slot.
                for (int i = 8; i < layerNames.Length; i++)
                {
                    if (layerNames[i] == null)
                    {
                        layerNames[i] = layerName;
                        return i;
                    }
                }
                return -1;
            }
        }

        internal static string LayerToName(int layer)
        {
            return layer >= 0 && layer < layerNames.Length ? layerNames[layer] ?? "" : "";
        }

        internal static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
