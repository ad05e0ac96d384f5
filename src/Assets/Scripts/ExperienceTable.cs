/*
 * Stores the experience each level needs, one array entry per level, in an asset loaded from
 * Resources and read through static helpers.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Scriptable Objects/Experience Table")]
public class ExperienceTable : ScriptableObject
{
    [FormerlySerializedAs("experienceRequired")] [SerializeField] private int[] experiences;
    static ExperienceTable instance;

    public static ExperienceTable Instance
    {
        get {
            if (instance == null) instance = Resources.Load<ExperienceTable>("Collections/ExperienceTable");
            return instance;
        }
    }

    public static int MaxLevel
    {
        // Each entry is one level, so the array length is the level cap.
        get {return Instance.experiences.Length;}
    }

    public static int MaxExperience
    {
        get {return Instance.experiences[Instance.experiences.Length - 1];}
    }

    public static int GetExperienceForLevel(int level)
    {
        // Levels start at 1 and are clamped to the cap. With 10 entries, level 12 becomes 10 and
        // reads experiences[9].
        level = Mathf.Min(level, MaxLevel);
        return Instance.experiences[level - 1];
    }
}
