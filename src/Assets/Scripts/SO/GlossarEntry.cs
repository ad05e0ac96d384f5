/*
 * A glossary entry asset whose visible and updated flags are runtime state, not serialized. They
 * are restored from startVisible on Reset and from save data in Glossary. Changing Visible marks
 * the entry as updated, so the UI can highlight newly revealed or hidden entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Glossary/Entry")]
public class GlossaryEntry : ScriptableObject
{
	public enum TitleStyle { None, Horizontal, Vertical }
	public TitleStyle titleStyle;

    public string identifier;
    [LocalizationKey]
    public string nameIdentifier;
    public Sprite titleImage;
    [System.NonSerialized]
    public bool updated = true;
    [System.NonSerialized]
    private bool visible;
    [SerializeField]
    private bool startVisible;
    public List<GlossaryParagraph> paragraphs = new List<GlossaryParagraph>();

	public string LocalizedName { get { return nameIdentifier.Localized(); } }
    public bool Visible
	{ 
		get
		{
			return visible;
		}
		// Setting false to true sets updated; setting true again leaves updated unchanged.
		set
		{
			if(visible != value)
			{
				updated = true;
			}

			visible = value;
		}
    }


	/// <summary>
	/// Clears the updated flag and restores the start visibility of the entry and its paragraphs.
	/// Paragraphs visible at start are also counted as already seen.
	/// </summary>
	public void Reset()
	{
		updated = false;
		visible = startVisible;

		for (int i = 0; i < paragraphs.Count; i++)
		{
			paragraphs[i].visible = paragraphs[i].startVisible;
			paragraphs[i].seen = paragraphs[i].startVisible;
		}
	}

	private void OnValidate()
	{
		visible = startVisible;

		foreach (var p in paragraphs)
		{
			// Any paragraph whose identifier contains "DEFAULT" is forced to start visible
			// whenever the asset is validated.
			if (p.identifier.Contains("DEFAULT"))
			{
				p.startVisible = true;
			}

			p.visible = p.startVisible;
		}
	}

}
