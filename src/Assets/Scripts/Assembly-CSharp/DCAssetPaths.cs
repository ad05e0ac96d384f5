/// <summary>
/// Holds fixed relative asset path strings and name prefixes for the duck, XML, skill, item,
/// status, unit, obstacle, UI and portrait assets as public constants. It has no state or methods.
/// </summary>
public static class DCAssetPaths
{
	public const string DuckPrefabName = "Duckling";

	public const string DuckUnitPrefab = "GridEntities/Units/Duckling";

	public const string DuckIconPath = "Sprites/TEX_Duck";

	public const string XMLFolderPath = "XML/";

	public const string SkillVFXPrefabsPath = "SpellsVFXs/";

	public const string SkillIconsPath = "Sprites/UIIcons/ICO_Skill_";

	public const string SkillCustomizeIconsPath = "Sprites/UIIcons/ICO_Skill_Customize_";

	/// <summary>
	/// Same text as UIIconsPath, but the two are separate constants, so editing one leaves the
	/// other unchanged.
	/// </summary>
	public const string ItemIconsPath = "Sprites/UIIcons/";

	public const string StatusIconsPath = "UIIcons/Skills/ICO_Status_";

	/// <summary>
	/// Extends the StatusIconsPath text with Mini_. Unlike most icon paths here, neither status
	/// path starts with Sprites/.
	/// </summary>
	public const string MiniIconsPath = "UIIcons/Skills/ICO_Status_Mini_";

	public const string UnitsPath = "Units/";

	public const string ObstaclesPath = "GridEntities/Obstacles/";

	public const string CutscenePortraits = "Textures/CutscenePortraits/TEX_CUT_";

	public const string UIIconsPath = "Sprites/UIIcons/";

	public const string UISpritesPath = "Sprites/UISprites/";

	public const string UITurnPortraitsPath = "Textures/BattlePortraits/TEX_TURN_";

	public const string UICharPortraitsPath = "Textures/BattlePortraits/TEX_CHARACTER_";

	public const string UICharVictoryPortraitsPath = "Textures/BattlePortraits/TEX_VIT_";
}
