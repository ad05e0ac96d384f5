/*
 * Holds one font asset with three material variants; GetMaterial maps FontSwapper's font type to
 * one of them, with Normal and any unlisted value falling back to the default material.
 */
using TMPro;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Language Font Asset")]
public class LanguageFontDataAsset : ScriptableObject
{
	[SerializeField]
	private TMP_FontAsset fontAsset;

	[SerializeField]
	private Material defaultMaterial;

	[SerializeField]
	private Material shadowedMaterial;

	[SerializeField]
	private Material outlinedMaterial;

	public TMP_FontAsset FontAsset => fontAsset;

	public Material GetMaterial(FontSwapper.FontType fontType)
	{
		switch (fontType)
		{
		default:
			return defaultMaterial;
		case FontSwapper.FontType.Shadowed:
			return shadowedMaterial;
		case FontSwapper.FontType.Outlined:
			return outlinedMaterial;
		}
	}
}
