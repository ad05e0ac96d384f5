/*
 * Asset listing memory lines, each an identifier with an isAurora flag, plus an event collection
 * for completion.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Memory")]
public class Memory : ScriptableObject
{
    [System.Serializable]
    public class MemoryLine
    {
        public bool isAurora;
        public string identifier;
    }

    public MemoryLine[] memoryLines;
    public EventCollection onCompleteEvents;
}
