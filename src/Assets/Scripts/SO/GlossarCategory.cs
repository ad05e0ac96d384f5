/*
 * A glossary category asset with a localized name and a list of entries. Updated is true when any
 * entry is updated, which lets the UI flag the category. Reset passes down to every entry.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Glossary/Category")]
public class GlossaryCategory : ScriptableObject
{
    public string identifier;
    [LocalizationKey]
    public string nameKey;
    public List<GlossaryEntry> entries = new List<GlossaryEntry>();

    public bool Updated { get { return entries.Find(e => e.updated) != null; } }
    public string LocalizedName { get { return nameKey.Localized(); } }

	public void Reset()
	{
		for (int i = 0; i < entries.Count; i++)
		{
			entries[i].Reset();
		}
	}
}
