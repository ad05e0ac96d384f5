/*
 * Keeps the Skill assets in a single Resources asset reached through a cached Instance. It offers
 * static lookup by hash or identifier, plus a reset that clears each skill's seen, visible and
 * learned flags. Instance logs nothing when the load fails.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Collections/Skills", fileName = "SkillCollection")]
public class SkillCollection : ResettableScriptableObject
{
    private static SkillCollection m_Instance;

    public static List<Skill> Skills
    {
        get
        {
            return Instance.skills;
        }
        set
        {
            Instance.skills = value;
        }
    }

    public static SkillCollection Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = Resources.Load<SkillCollection>("Collections/SkillCollection");
            }
            return m_Instance;
        }
    }

    public List<Skill> skills = new List<Skill>();

    public static Skill GetSkill(int hash)
    {
        // Returns the first skill with that hash, or null.
        return Skills.Find(s => s.hash == hash);
    }

    public static Skill GetSkill(string identifier)
    {
        return Skills.Find(s => s.identifier == identifier);
    }

    public override void ResetObject()
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            Skills[i].seen = false;
            Skills[i].visible = false;
            Skills[i].learned = false;
        }
    }
}
