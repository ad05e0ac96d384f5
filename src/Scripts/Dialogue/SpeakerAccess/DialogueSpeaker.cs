/*
 * A speaker asset with a name, named expression sprites, bark clips and a reaction offset.
 * OnValidate fills in any blank expression name from the fourth underscore-separated part of its
 * sprite's name. The nested AudioClipGroup picks clips at random without repeating the previous
 * pick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

[CreateAssetMenu(menuName = "Scriptable Objects/Dialogues/Dialogue Speaker")]
public class DialogueSpeaker : ScriptableObject
{
    public List<SpeakerExpression> expressions = new List<SpeakerExpression>();

    public string speakerName;
    public Vector2 reactionOffset;
    public AudioClip[] barks;
    [System.Serializable]
    public class SpeakerExpression
    {
        public string expressionName;
        public Sprite sprite;
    }
    [System.Serializable]
    public class AudioClipGroup
    {
        [SerializeField]
        private AudioClip[] clips;

        private int lastClipIndex = -1;
        public AudioClip GetClip()
        {
            // A single clip is returned directly, since the loop below could never choose an index
            // different from the last one.
            if (clips.Length == 1)
            {
                return clips[0];
            }
            // Rerolls until the index differs from the previous pick; lastClipIndex starts at -1,
            // so the first call accepts any index. With three clips and a last index of 1, only 0
            // or 2 can come back.
            int temp = lastClipIndex;
            while (temp == lastClipIndex)
            {
                temp = Random.Range(0, clips.Length);
            }

            lastClipIndex = temp;

            return clips[lastClipIndex];
        }
    }

    private void OnValidate()
    {
        foreach (SpeakerExpression expression in expressions)
        {
            // Only blank names are filled, so names typed by hand are kept.
            if (string.IsNullOrEmpty(expression.expressionName) && expression.sprite != null)
            {
                // Takes element 3 of the split; a sprite named a_b_c_d_e yields "d".
                string spriteName = expression.sprite.name.Split(new char[] { '_' })[3];
                expression.expressionName = spriteName;
            }
        }
    }
}
