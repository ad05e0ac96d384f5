/*
 * The resettable root of the glossary, loaded on first access from a Resources asset named
 * "Glossary". It resets every category, and through them every entry and paragraph. It also
 * restores runtime flags from save data by matching identifiers level by level.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Glossary/Glossary")]
public class Glossary : ResettableScriptableObject
{
    public List<GlossaryCategory> categories = new List<GlossaryCategory>();

    private static Glossary instance;
    public static Glossary Instance
    {
        get
        {
            if (instance == null)
            {
                // Returns null if no such asset exists in a Resources folder.
                instance = Resources.Load<Glossary>("Glossary");
            }

            return instance;
        }
    }

    public override void ResetObject()
    {
        for (int i = 0; i < categories.Count; i++)
        {
            categories[i].Reset();
        }
    }

    /// <summary>
    /// Saved categories, entries and paragraphs with no matching identifier are skipped silently.
    /// Items missing from the save keep their current state.
    /// </summary>
    public void LoadFromSave(SavedGlossary savedGlossary)
	{
        foreach (var savedCategory in savedGlossary.savedCategories)
		{
            var category = categories.Find(c => c.identifier == savedCategory.identifier);

            if(category)
			{
                foreach (var savedEntry in savedCategory.savedEntries)
				{
                    var entry = category.entries.Find(e => e.identifier == savedEntry.identifier);

                    if(entry)
					{
                        // Visible is set before updated because the setter may set updated to
                        // true. Assigning updated afterwards makes the saved value win.
                        entry.Visible = savedEntry.visible;
                        entry.updated = savedEntry.updated;

                        foreach (var savedParagraph in savedEntry.savedParagraphs)
						{
                            var paragraph = entry.paragraphs.Find(p => p.identifier == savedParagraph.identifier);

                            if(paragraph != null)
							{
                                // Only visibility is restored for paragraphs; their seen flag
                                // keeps its current value.
                                paragraph.visible = savedParagraph.visible;
							}
						}
					}
				}
			}
		}
	}
}
