/*
 * Represents one combatant on the battle grid. It holds clamped stat properties that raise
 * OnUnitStatusChanged, a 0–100 focus meter whose 50 and 100 thresholds swap the Focus and
 * GreaterFocus effects and a looping visual, and the damage, heal and death flow. It also handles
 * tile placement and facing, and the progression state (level, attribute upgrades, skill slots,
 * three scroll slots). That progression state is rebuilt by LoadDefaults or LoadFromSave in a
 * fixed order: items and skills are reset, level data is applied, equipment is added on top, and
 * health, mana and focus are set last. Every live unit registers in the static AllUnits list and
 * listens for grid visibility messages from Awake until OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(BoxCollider))]
public class Unit : MonoBehaviour
{
	/// <summary>
	/// Registry of every unit between Awake and OnDestroy, shared across all instances.
	/// </summary>
	public static List<Unit> AllUnits = new List<Unit>();

	[Header("Unit Identification Info")]
	public string identifier;
	public int hash;
	public int instanceHash;
	public int sortOrder;
	public bool benched = true;
	public bool fadeOutOnDeath = true;
	public bool newSkillUnlocked;
	public bool canBeAttackedByAI = true;
	[LocalizationKey]
	public string nameIdentifier;
	[LocalizationKey]
	public string descriptionIdentifier;
	public Team team;

	public string LocalizedName => LocalizationManager.GetString(nameIdentifier);

	public virtual string LocalizedDescription => LocalizationManager.GetString(descriptionIdentifier);

	[Header("Components Info")]
	[SerializeField]
	private Tile tile;
	[SerializeField]
	private Animator anim;
	[SerializeField]
	private UnitMotor motor;
	public UnitSnapshot snapshot;
	[SerializeField]
	private UnitActions actions;
	[SerializeField]
	private AIBrainBase brain;
	[SerializeField]
	private SpriteRenderer spriteRenderer;
	[SerializeField]
	private FacingArrow facingArrow;
	[SerializeField]
	private SpriteRenderer shadowRenderer;

	[Header("Artwork")]
	public Sprite turnIcon;
	public Sprite portrait;
	public Sprite learnSkillSprite;
	public Sprite victoryPortrait;
	public Sprite teamAttackSprite;
	public AudioClip learnSkillClip;
	public Color teamAttackColor;
	public Color customizationColor;

	public Action OnUnitEnabled;
	public Action OnWillDisableUnit;
	public Action<Unit> OnUnitDeath;
	public Action<Unit> OnUnitStatusChanged;
	public Action<Unit> OnWillDestroyUnit;
	public Action<Tile> OnTileChanged;
	public Action OnUnitAction;

	[Header("Unit Stats Info")]
	[Header("LevelData")]
	public int level = 1;
	[SerializeField]
	private int startingLevel = 1;
	public int exp = 0;
	public int nextLevelExp = 100;
	public int healthPerLevel = 0;
	public int manaPerLevel = 0;
	public int hpVariation = 5;
	[SerializeField]
	protected int health;
	[SerializeField]
	protected int maxHealth = 10;
	[SerializeField]
	protected int baseHealth = 10;
	[SerializeField]
	protected int mana = 0;
	[SerializeField]
	protected int maxMana = 10;
	[SerializeField]
	protected int baseMana = 10;
	public int startingFocus = 0;
	[SerializeField]
	protected int focus;
	[SerializeField]
	protected int might;
	[SerializeField]
	protected int baseMight;
	[SerializeField]
	protected int finesse;
	[SerializeField]
	protected int baseFinesse;
	[SerializeField]
	protected int armor;
	[SerializeField]
	protected int baseArmor;
	public int actionPoints = 2;
	public int movement = 3;
	protected int dodgeChance;
	protected int critChance;
	public int statusRes;

	[Header("Stats Buff Info")]
	protected int buffMight;
	protected int buffFinesse;
	protected int buffArmor;
	protected int buffMovement;
	protected int buffDodgeChance;
	protected int buffCriticalChance;

	/// <summary>
	/// The event fires only when the requested value differs from the stored one. The clamp to
	/// 0..MaxHealth happens after that check, so setting -3 while health is 0 still stores 0 and
	/// raises the event.
	/// </summary>
	public int Health
	{
		get => health;
		set
		{
			if (health != value)
			{
				health = value;
				health = Mathf.Clamp(health, 0, MaxHealth);
				OnUnitStatusChanged?.Invoke(this);
			}
		}
	}
	
	public int Mana
	{
		get => mana;
		set
		{
			if (mana != value)
			{
				mana = value;
				mana = Mathf.Clamp(mana, 0, MaxMana);
				OnUnitStatusChanged?.Invoke(this);
			}
		}
	}

	public int MaxHealth
	{
		get => maxHealth;
		set
		{
			if (maxHealth != value)
			{
				maxHealth = value;
				OnUnitStatusChanged?.Invoke(this);
			}
		}
	}

	public int MaxMana
	{
		get => maxMana;
		set
		{
			if (maxMana != value)
			{
				maxMana = value;
				OnUnitStatusChanged?.Invoke(this);
			}
		}
	}

	public int Might
	{
		get => might;
		set
		{
			if (might != value)
			{
				might = value;
				OnUnitStatusChanged?.Invoke(this);
			}
		}
	}

	public int Finesse
	{
		get => finesse;
		set
		{
			if (finesse != value)
			{
				finesse = value;
				OnUnitStatusChanged?.Invoke(this);
			}
		}
	}

	public int Armor
	{
		get => armor;
		set
		{
			if (armor != value)
			{
				armor = value;
				OnUnitStatusChanged?.Invoke(this);
			}
		}
	}

	public int BuffMight
	{
		get => buffMight;
		set
		{
			if (buffMight != value)
			{
				buffMight = value;
				OnUnitStatusChanged?.Invoke(this);
			}
		}
	}

	public int BuffFinesse
	{
		get => buffFinesse;
		set
		{
			if (buffFinesse != value)
			{
				buffFinesse = value;
				OnUnitStatusChanged?.Invoke(this);
			}
		}
	}

	public int BuffArmor
	{
		get => buffArmor;
		set
		{
			if (buffArmor != value)
			{
				buffArmor = value;
				OnUnitStatusChanged?.Invoke(this);
			}
		}
	}

	public int BuffMovement
	{
		get => buffMovement;
		set => buffMovement = value;
	}

	public int BuffDodgeChance
	{
		get => buffDodgeChance;
		set
		{
			if (buffDodgeChance != value)
			{
				buffDodgeChance = value;
				OnUnitStatusChanged?.Invoke(this);
			}
		}
	}

	public int BuffCriticalChance
	{
		get => buffCriticalChance;
		set
		{
			if(buffCriticalChance != value)
			{
				buffCriticalChance = value;
				OnUnitStatusChanged?.Invoke(this);
			}
		}
	}

	/// <summary>
	/// Unlike the other stats, this setter has no change check, so every assignment raises
	/// OnUnitStatusChanged. Values are clamped to 0..100.
	/// </summary>
	public virtual int Focus
	{
		get => focus;
		set
		{
			focus = value;
			focus = Mathf.Clamp(focus, 0, 100);
			OnUnitStatusChanged?.Invoke(this);
		}
	}

	public float NormalizedHealth => (float)health / (float)MaxHealth;

	/// <summary>
	/// Returns 0 when MaxMana is 0 instead of dividing by zero.
	/// </summary>
	public float NormalizedMana => MaxMana == 0 ? 0 : (float)Mana / (float)MaxMana;

	public float NormalizedFocus => focus / 100f;

	public bool FocusIsFull => focus == 100;

	public bool FocusIsHalved => focus >= 50;

	/// <summary>
	/// Combined stats floor at zero, so a negative buff can cancel a stat but never push it below
	/// 0.
	/// </summary>
	public int DeltaMight => Mathf.Max(0, Might + BuffMight);

	public int DeltaFinesse => Mathf.Max(0, Finesse + BuffFinesse);

	public int DeltaArmor => Mathf.Max(0, Armor + BuffArmor);

	/// <summary>
	/// Each point of effective armor adds 3 resistance, capped at 100. Example: statusRes 10 with
	/// Armor 4 and BuffArmor -1 gives DeltaArmor 3, so 10 + 9 = 19.
	/// </summary>
	public int DeltaRes => Mathf.Clamp(statusRes + (DeltaArmor * 3), 0, 100);

	public int DeltaMovement => movement + BuffMovement;

	/// <summary>
	/// Each point of effective finesse adds 2 percent to both dodge and crit. Example: dodgeChance
	/// 5, no buff and DeltaFinesse 6 gives 5 + 12 = 17, clamped to 0..100.
	/// </summary>
	public int DeltaDodgeChance => Mathf.Clamp(dodgeChance + BuffDodgeChance + (DeltaFinesse * 2), 0, 100);

	public int DeltaCritChance => Mathf.Clamp(critChance + buffCriticalChance + (DeltaFinesse * 2), 0, 100);

	public bool IsAlive => Health > 0;

	/// <summary>
	/// These groupings pair Up with Right and Left with Down, matching the two sprite rotations and
	/// the FacingUp animator flag set in LookInDirection.
	/// </summary>
	public bool FacingUp => LookingUp || LookingRight;

	public bool FacingDown => LookingLeft || LookingDown;

	public bool FacingRight => lookDirection == LookDirection.Right || lookDirection == LookDirection.Down;

	public bool LookingUp => LookDirection == LookDirection.Up;

	public bool LookingRight => LookDirection == LookDirection.Right;

	public bool LookingDown => LookDirection == LookDirection.Down;

	public bool LookingLeft => LookDirection == LookDirection.Left;

	public bool CanSelectFacingDirection => canSelectDirection &&
			!HasStatusEffect(StatusEffectType.Stun) &&
			!HasStatusEffect(StatusEffectType.Sleep);

	/// <summary>
	/// The setter re-evaluates the getter after storing canAct. It tints the sprite gray when no
	/// action points remain, or when a non-neutral unit can neither act nor move.
	/// </summary>
	public bool CanPerformAction
	{
		get => canAct && ActionPoints > 0 &&
			!HasStatusEffect(StatusEffectType.Stun) &&
			!HasStatusEffect(StatusEffectType.Sleep);
		set
		{
			canAct = value;
			SpriteRenderer.color = ActionPoints == 0 || (!CanPerformAction && !CanPerformMovement && team != Team.Neutral) ? Color.gray : Color.white;
			OnUnitStatusChanged?.Invoke(this);
		}
	}

	/// <summary>
	/// Restrain blocks movement only, while Stun and Sleep block actions; both getters also require
	/// action points.
	/// </summary>
	public bool CanPerformMovement
	{
		get => canMove && !HasStatusEffect(StatusEffectType.Restrain) && ActionPoints > 0;
		set
		{
			canMove = value;
			SpriteRenderer.color = ActionPoints == 0 || (!CanPerformAction && !CanPerformMovement && team != Team.Neutral) ? Color.gray : Color.white;
			OnUnitStatusChanged?.Invoke(this);
		}
	}

	/// <summary>
	/// Reads the actionPoints field directly rather than the virtual ActionPoints property.
	/// </summary>
	public bool CanMoveOrAttack => IsAlive &&
		actionPoints > 0 &&
		!HasStatusEffect(StatusEffectType.Stun) &&
		!HasStatusEffect(StatusEffectType.Sleep) &&
		(CanPerformAction || CanPerformMovement);

	public Vector3 UnitTop => transform.TransformPoint(m_UnitTopOffset);

	public Vector3 UnitCenter => transform.TransformPoint(m_UnitCenterOffset);

	public Vector3 UnitCenterOffset => m_UnitCenterOffset;

	[SerializeField]
	protected Vector2 m_UnitTopOffset;

	[SerializeField]
	protected Vector2 m_UnitCenterOffset;

	public LookDirection LookDirection
	{
		get => lookDirection;
		set => lookDirection = value;
	}

	/// <summary>
	/// Floors at 0 and reapplies the same tint rule as the CanPerform setters, but uses
	/// DCColors.lightGray instead of Color.gray.
	/// </summary>
	public virtual int ActionPoints
	{
		get => actionPoints;
		set
		{
			actionPoints = Mathf.Max(value, 0);
			SpriteRenderer.color = actionPoints == 0 || (!CanPerformAction && !CanPerformMovement && team != Team.Neutral) ? DCColors.lightGray : Color.white;
			OnUnitStatusChanged?.Invoke(this);
		}
	}

	/// <summary>
	/// OnTileChanged fires only on an actual change, including a change to null from ClearTile.
	/// </summary>
	public Tile CurrentTile
	{
		get => tile;
		set
		{
			if(value != tile)
			{
				tile = value;
				OnTileChanged?.Invoke(tile);
			}
		}
	}

	public int BaseMight => baseMight;

	public int BaseFinesse => baseFinesse;

	public int BaseArmor => baseArmor;

	public int ItemMight => itemMight;

	public int ItemFinesse => itemFinesse;

	public int ItemArmor => itemArmor;

	public int AttrMight => attrMight;

	public int AttrFinesse => attrFinesse;

	public int AttrArmor => attrArmor;

	public float NormalizedLevel => (float)exp / (float)nextLevelExp;

	/// <summary>
	/// Each sprite getter falls back to ResourcesLibrary.DuckSprite when no sprite is assigned.
	/// </summary>
	public Sprite Portrait
	{
		get => portrait == null ? ResourcesLibrary.DuckSprite : portrait;
		set => portrait = value;
	}

	public Sprite LearnSkillSprite
	{
		get => learnSkillSprite == null ? ResourcesLibrary.DuckSprite : learnSkillSprite;
		set => learnSkillSprite = value;
	}

	public Sprite VictoryPortrait
	{
		get => victoryPortrait == null ? ResourcesLibrary.DuckSprite : victoryPortrait;
		set => victoryPortrait = value;
	}

	public Sprite TeamAttackSprite
	{
		get => teamAttackSprite == null ? ResourcesLibrary.DuckSprite : teamAttackSprite;
		set => teamAttackSprite = value;
	}

	public Sprite TurnIcon
	{
		get => turnIcon == null ? ResourcesLibrary.DuckSprite : turnIcon;
		set => turnIcon = value;
	}

	public Animator Anim
	{
		get => anim;
		set => anim = value;
	}

	public UnitMotor Motor
	{
		get => motor;
		set => motor = value;
	}

	public UnitActions Actions
	{
		get => actions;
		set => actions = value;
	}

	public AIBrainBase Brain
	{
		get => brain;
		set => brain = value;
	}

	public SpriteRenderer SpriteRenderer
	{
		get => spriteRenderer;
		set => spriteRenderer = value;
	}

	public FacingArrow FacingArrow
	{
		get => facingArrow;
		set => facingArrow = value;
	}

	public SpriteRenderer ShadowRenderer
	{
		get => shadowRenderer;
		set => shadowRenderer = value;
	}

	protected LookDirection lookDirection;

	[SerializeField]
	protected bool canAct = true;
	[SerializeField]
	protected bool canMove = true;
	/// <summary>
	/// When false, CanSelectFacingDirection is false whatever the status effects.
	/// </summary>
	internal bool canSelectDirection;

	[Header("Base Attributes")]
	protected int attrMight;
	protected int attrFinesse;
	protected int attrArmor;
	protected int itemMight;
	protected int itemFinesse;
	protected int itemArmor;

	protected Coroutine colorRoutine;

	protected GameObject focusVisualEffect;
	protected MaterialPropertyBlock materialPropertyBlock;

	public bool canBeGlanced = true;
	public bool canReceiveCrits = true;
	public bool canBeBackstabbed = true;
	public bool canBeMoved = true;
	public bool canBeSwapped = true;

	/// <summary>
	/// Looked up by type through HasStatusEffect and GetStatusEffect. The Focus and GreaterFocus
	/// entries are managed by SetFocusValue.
	/// </summary>
	public List<StatusEffect> statusEffects = new List<StatusEffect>();
	public List<StatusEffectType> immunities = new List<StatusEffectType>();
	/// <summary>
	/// Reapplied through DamageManager on every OnEnable. EquipScroll adds to this list and
	/// UnequipScroll removes from it, one entry per effect a scroll grants.
	/// </summary>
	public List<StatusEffectType> startEffects = new List<StatusEffectType>();

	[Header("Skills Data")]
	public Skill attackSkill;
	public Skill focusSkill;

	[Header("Attributes")]
	public int attrMightLevel = 1;
	public int attrFinesseLevel = 1;
	public int attrArmorLevel = 1;
	public int attributePointsAvailable;
	/// <summary>
	/// Ten upgrades per attribute. The attr*Level fields count how many leading entries are
	/// applied, so they must stay within 0..10.
	/// </summary>
	public AttributeUpgrade[] mightAttributeUpgrades = new AttributeUpgrade[10];
	public AttributeUpgrade[] finesseAttributeUpgrades = new AttributeUpgrade[10];
	public AttributeUpgrade[] armorAttributeUpgrades = new AttributeUpgrade[10];
	public List<Skill> skills = new List<Skill>();
	public List<Skill> startSkills = new List<Skill>();
	public List<Skill> charSkills = new List<Skill>();

	[Header("Scrolls Data")]
	public List<Equipment> scrolls = new List<Equipment>(3) { null, null, null };

	/// <summary>
	/// Health starts at the serialized MaxHealth. The property block is captured only after the
	/// SpriteRenderer fallback lookup, because both it and the flash routine depend on
	/// spriteRenderer.
	/// </summary>
	protected virtual void Awake()
	{
		health = MaxHealth;
		AllUnits.Add(this);
		SpawnAndAddFocusEffect();

		if (SpriteRenderer == null)
		{
			SpriteRenderer = GetComponent<SpriteRenderer>();
		}

		materialPropertyBlock = new MaterialPropertyBlock();
		spriteRenderer.GetPropertyBlock(materialPropertyBlock);

		// Removed again in OnDestroy so the messenger keeps no handler for a destroyed unit.
		AbstractMessenger<SystemMessages>.AddHandler<bool>(SystemMessages.GridVisibilityChanged, OnGridVisibilityChanged);
	}

	/// <summary>
	/// Shows the focus loop, and spawns a one-off burst, only while the grid is visible and focus
	/// is at least 50. The burst is skipped when the unit's object is inactive.
	/// </summary>
	private void OnGridVisibilityChanged(bool visible)
	{
		SpawnAndAddFocusEffect();

		if (visible && Focus >= 50)
		{
			focusVisualEffect.SetActive(true);

			if (gameObject.activeSelf)
			{
				Instantiate(ResourcesLibrary.Instance.focusBurstEffect, UnitCenter, transform.rotation);
			}
		}
		else
		{
			focusVisualEffect.SetActive(false);
		}
	}

	/// <summary>
	/// Idempotent: the loop effect is created once as a child at UnitCenter and starts hidden, and
	/// later calls just return.
	/// </summary>
	private void SpawnAndAddFocusEffect()
	{
		if (focusVisualEffect)
		{
			return;
		}

		focusVisualEffect = Instantiate(ResourcesLibrary.Instance.focusLoopEffect, transform);
		focusVisualEffect.transform.position = UnitCenter;
		focusVisualEffect.transform.localRotation = Quaternion.identity;
		focusVisualEffect.SetActive(false);
	}

	protected virtual void OnEnable()
	{
		OnUnitEnabled?.Invoke();

		// Start effects are reapplied on every enable, not only the first, and include those
		// granted by equipped scrolls.
		for (int i = 0; i < startEffects.Count; i++)
		{
			DamageManager.AddEffect(this, new StatusEffect(startEffects[i], 0, true));
		}

		if (focusVisualEffect)
		{
			// Without a Grid instance the focus effect stays hidden regardless of focus.
			if (Grid.Instance)
			{
				focusVisualEffect.SetActive(Grid.Visible && !(Focus < 50));
			}
			else
			{
				focusVisualEffect.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Stops any running flash and resets the replace colour to DCColors.unitClear, so a flash cut
	/// short by disabling does not leave a tint when the unit is re-enabled.
	/// </summary>
	protected virtual void OnDisable()
	{
		if (colorRoutine != null)
		{
			StopCoroutine(colorRoutine);
		}

		if (shadowRenderer)
		{
			shadowRenderer.transform.localPosition = Vector3.zero;
		}

		spriteRenderer.GetPropertyBlock(materialPropertyBlock);
		materialPropertyBlock.SetColor("_ReplaceColor", DCColors.unitClear);
		spriteRenderer.SetPropertyBlock(materialPropertyBlock);
	}

	/// <summary>
	/// OnWillDisableUnit is raised before deactivation, so listeners still see an active unit.
	/// </summary>
	public virtual void Disable()
	{
		OnWillDisableUnit?.Invoke();

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Update(0) makes the current state info valid before replaying that state from a random
	/// normalized time between 0 and 1, which staggers the unit's animation cycle.
	/// </summary>
	protected void RandomizeAnimatorTime()
	{
		Anim.Update(0);
		Anim.Play(Anim.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, UnityEngine.Random.Range(0f, 1f));
	}

	/// <summary>
	/// newTile must be non-null. The old tile is released only if it still points at this unit, so
	/// a tile already taken by another unit keeps that unit.
	/// </summary>
	public virtual void SetOnTile(Tile newTile)
	{
		if (CurrentTile != null && CurrentTile.unit == this)
		{
			CurrentTile.unit = null;
		}

		CurrentTile = newTile;
		CurrentTile.unit = this;

		// Tile effects run on entry unless the motor phases. OnStepped is started as a coroutine
		// and is not awaited here.
		if (CurrentTile.effect != null && Motor && !Motor.phases)
		{
			StartCoroutine(CurrentTile.effect.OnStepped(this));
		}

		transform.position = newTile.transform.position;
		// Adds a small world-space depth offset from the coordinates. Example: tile (2,3) moves
		// the unit by 2·0.001 + 3·0.0015 = 0.0065 along z.
		transform.Translate(0, 0, CurrentTile.Coordinates.x * 0.001f + CurrentTile.Coordinates.y * 0.0015f, Space.World);
	}

	/// <summary>
	/// Does nothing unless the current tile still references this unit.
	/// </summary>
	public void ClearTile()
	{
		if (CurrentTile == null || CurrentTile.unit != this)
		{
			return;
		}

		CurrentTile.ClearUnit();
		CurrentTile = null;
	}

	public void SetOnTile(Tile newTile, LookDirection lookDirection)
	{
		SetOnTile(newTile);
		LookInDirection(lookDirection);
	}

	/// <summary>
	/// Facing is set before placement; LookInDirection does not need a tile.
	/// </summary>
	public void SetOnSpawn(SpawnCoordinates spawn)
	{
		LookInDirection(spawn.lookDirection);
		SetOnTile(Grid.GetTile(spawn.coordinates));
	}

	/// <summary>
	/// Health is clamped by the property, but the heal shown on screen is the requested amount. Any
	/// heal removes Bleed, even one of 0.
	/// </summary>
	public virtual void Heal(int amount)
	{
		Health += amount;

		DamageManager.RemoveEffect(this, StatusEffectType.Bleed);

		// BattleScreen.Instance must exist when healing or restoring mana.
		BattleScreen.Instance.ShowHeal(this, amount);
	}

	public virtual void RestoreMana(int amount)
	{
		Mana += amount;

		BattleScreen.Instance.ShowManaRestore(this, amount);
	}

	/// <summary>
	/// Goes through the properties, so both changes raise OnUnitStatusChanged.
	/// </summary>
	public void FullHeal()
	{
		Health = MaxHealth;
		Mana = MaxMana;
	}

	/// <summary>
	/// A unit under Guard always triggers Block. Under GreaterGuard, Block plays only if the
	/// animator has that parameter. Otherwise Hit plays when that parameter is present.
	/// </summary>
	public virtual void HitMessage()
	{
		if (!Anim)
		{
			return;
		}

		if (HasStatusEffect(StatusEffectType.Guard) || (HasStatusEffect(StatusEffectType.GreaterGuard) && Anim.HasParameter(DCHashes.Block)))
		{
			Anim.SetTriggerInstant(DCHashes.Block);
			return;
		}

		if (Anim.HasParameter(DCHashes.Hit))
		{
			Anim.SetTriggerInstant(DCHashes.Hit);
		}
	}

	/// <summary>
	/// Ignored for dead units. Focus is gained before the lethal check, so a killing blow still
	/// adds focus.
	/// </summary>
	public virtual void Damage(int damage)
	{
		if (!IsAlive)
			return;

		FlashColor(Color.white);

		BattleScreen.Instance.ShowDamage(this, damage);
		CameraShake.Instance.Shake(0.35f);

		// Focus gain is proportional to the share of max health lost, rounded up. Example: 3
		// damage on MaxHealth 10 gives ceil(0.3 × FocusGainPerHealthLoss).
		AddFocus(Mathf.CeilToInt((damage / (float)MaxHealth) * DCVariables.FocusGainPerHealthLoss));

		// A lethal hit under SecondChance leaves the unit at 1 HP and consumes the effect;
		// otherwise the unit dies.
		if (Health <= damage)
		{
			if (HasStatusEffect(StatusEffectType.SecondChance))
			{
				Health = 1;

				HitMessage();

				DamageManager.RemoveEffect(this, StatusEffectType.SecondChance);
			}
			else
			{
				Health = 0;
				OnDeath();
			}
		}
		else
		{
			Health -= damage;

			HitMessage();
		}
	}

	/// <summary>
	/// Unlike Damage, this does no flash or shake and does not consult SecondChance.
	/// </summary>
	public virtual void MinorDamage(int damage, bool isThorns = false)
	{
		if (!IsAlive)
			return;

		if (HasStatusEffect(StatusEffectType.Immunity))
		{
			damage = 0;
		}

		// Non-thorns minor damage cannot kill. Example: Health 4 and damage 9 becomes 3, leaving 1
		// HP, and 3 is what is displayed. Thorns damage is uncapped and can reach 0, which
		// triggers OnDeath.
		if (!isThorns && damage >= Health)
		{
			damage = Health - 1;
		}

		Health -= damage;

		BattleScreen.Instance.ShowDamage(this, damage);

		AddFocus(Mathf.CeilToInt((damage / (float)MaxHealth) * DCVariables.FocusGainPerHealthLoss));

		if (Health == 0)
		{
			OnDeath();
		}
	}

	/// <summary>
	/// The Mana setter clamps the result, so burning more than the unit has leaves 0.
	/// </summary>
	public virtual void ManaBurn(int value)
	{
		Mana -= value;
	}

	/// <summary>
	/// Compares the old and new raw values before the Focus setter clamps them, so 120 is treated
	/// as reaching 100. Example transitions: 40→100 swaps Focus for GreaterFocus; 100→70 swaps
	/// back; 60→30 removes both; 60→80 changes no effects.
	/// </summary>
	public void SetFocusValue(int newFocusValue)
	{
		if (newFocusValue >= 100 && focus < 100)
		{
			if (Grid.Instance && focusVisualEffect)
			{
				focusVisualEffect.SetActive(Grid.Visible);
			}

			DamageManager.RemoveEffect(this, StatusEffectType.Focus);
			DamageManager.AddEffect(this, new StatusEffect(StatusEffectType.GreaterFocus));
		}
		else if (newFocusValue >= 50 && (focus < 50 || (focus == 100 && newFocusValue < 100)))
		{
			// Reached when rising to 50..99 from below 50, or when dropping from exactly 100 to
			// below 100.
			if (Grid.Instance && focusVisualEffect)
			{
				focusVisualEffect.SetActive(Grid.Visible);
			}

			DamageManager.AddEffect(this, new StatusEffect(StatusEffectType.Focus));
			DamageManager.RemoveEffect(this, StatusEffectType.GreaterFocus);
		}
		else if (newFocusValue < 50 && Focus >= 50)
		{
			if (focusVisualEffect)
			{
				focusVisualEffect.SetActive(false);
			}

			DamageManager.RemoveEffect(this, StatusEffectType.Focus);
			DamageManager.RemoveEffect(this, StatusEffectType.GreaterFocus);
		}

		Focus = newFocusValue;
	}

	/// <summary>
	/// Obstacles never gain focus. Under Rage the gain doubles, and the doubled value is what is
	/// displayed.
	/// </summary>
	public void AddFocus(int value, bool showOnScreen = false)
	{
		if (this is Obstacle)
		{
			return;
		}

		if (HasStatusEffect(StatusEffectType.Rage))
		{
			value *= 2;
		}

		// The burst spawns only when this gain crosses 50 from below, e.g. 45 + 10. It spawns
		// whatever the grid visibility, unlike the loop effect.
		if (focus < 50 && focus + value >= 50)
		{
			Instantiate(ResourcesLibrary.Instance.focusBurstEffect, UnitCenter, transform.rotation);
		}

		if (showOnScreen)
		{
			BattleScreen.Instance.ShowFocusGain(this, value);
		}

		SetFocusValue(focus + value);
	}

	/// <summary>
	/// Negative results are clamped to 0 by the Focus setter after SetFocusValue drops any focus
	/// effects.
	/// </summary>
	public void RemoveFocus(int value)
	{
		SetFocusValue(focus - value);
	}

	public void SetGuarding(bool guarding)
	{
		if (!Anim)
		{
			return;
		}

		if (Anim.HasParameter(DCHashes.Guarding))
		{
			Anim.SetBoolInstant(DCHashes.Guarding, guarding);
		}
	}

	public bool HasStatusEffect(StatusEffectType type)
	{
		return statusEffects.Contains(type);
	}

	/// <summary>
	/// True when any of the listed effect types is present.
	/// </summary>
	public bool HasStatusEffect(List<StatusEffectType> effects)
	{
		return statusEffects.ContainsAnyOf(effects);
	}

	/// <summary>
	/// Returns the first effect of that type, or the list's default when none exists.
	/// </summary>
	public StatusEffect GetStatusEffect(StatusEffectType type)
	{
		return statusEffects.Find(effect => effect.type == type);
	}

	/// <summary>
	/// CurrentTile must be set. Health is forced to 0 in case OnDeath is reached by a path other
	/// than Damage.
	/// </summary>
	protected virtual void OnDeath()
	{
		if (CurrentTile.unit == this)
		{
			CurrentTile.unit = null;
		}

		Health = 0;

		if (focusVisualEffect)
		{
			focusVisualEffect.SetActive(false);
		}

		// Nudges the unit 0.05 along a fixed rotated forward axis. OnUnitDeath listeners run
		// before BattleManager is told, and the fade coroutine starts last.
		transform.position += (DCVariables.RightRotation * Vector3.forward) * 0.05f;

		OnUnitDeath?.Invoke(this);
		BattleManager.Instance.OnUnitDeath(this);

		StartCoroutine(DeathAndFadeRoutine());
	}

	/// <summary>
	/// Waits for the death animation when the animator has one, then fades over 0.25 seconds.
	/// </summary>
	protected IEnumerator DeathAndFadeRoutine()
	{
		if (Anim && Anim.HasParameter(DCHashes.DeathString))
		{
			yield return Anim.PlayAnim(DCHashes.DeathString);
		}

		// With fadeOutOnDeath off, the dead unit stays visible and active.
		if (!fadeOutOnDeath)
		{
			yield break;
		}

		yield return SpriteRenderer.FadeColor(DCColors.transparent, 0.25f);

		// Deactivates directly rather than through Disable, so OnWillDisableUnit is not raised for
		// a death.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Per-turn focus goes through AddFocus, so Rage doubles it too.
	/// </summary>
	public virtual void StartTurnCall()
	{
		AddFocus(DCVariables.FocusGainPerTurn);
	}

	public virtual void TurnEndCall()
	{

	}

	public void LookAtUnit(Unit unit)
	{
		LookAtCoordinates(unit.CurrentTile.Coordinates);
	}

	public void LookAtTile(Tile tile)
	{
		LookAtCoordinates(tile.Coordinates);
	}

	/// <summary>
	/// Reduces the offset to per-axis signs. Example: from (2,2) toward (5,1) gives (3,-1), then
	/// (1,-1), which maps to Down. The same tile gives zero and leaves facing unchanged.
	/// </summary>
	public void LookAtCoordinates(Vector2 coordinates)
	{
		coordinates -= CurrentTile.Coordinates;
		coordinates.x = coordinates.x == 0 ? 0 : Mathf.Sign(coordinates.x);
		coordinates.y = coordinates.y == 0 ? 0 : Mathf.Sign(coordinates.y);
		LookInDirection(coordinates);
	}

	/// <summary>
	/// Zero and any vector outside the four axes and four diagonals are ignored.
	/// </summary>
	public void LookInDirection(Vector2 direction)
	{
		if (direction == Vector2.zero)
		{
			return;
		}

		if (direction == Vector2.up)
		{
			LookInDirection(LookDirection.Up);
			return;
		}

		if (direction == Vector2.right)
		{
			LookInDirection(LookDirection.Right);
			return;
		}

		if (direction == Vector2.down)
		{
			LookInDirection(LookDirection.Down);
			return;
		}

		if (direction == Vector2.left)
		{
			LookInDirection(LookDirection.Left);
			return;
		}

		// Diagonals resolve to a single direction: (-1,1) and (-1,-1) to Left, (1,-1) to Down, and
		// (1,1) to Right.
		if (direction == new Vector2(-1, 1))
		{
			LookInDirection(LookDirection.Left);
			return;
		}

		if (direction == new Vector2(1, -1))
		{
			LookInDirection(LookDirection.Down);
			return;
		}

		if (direction == Vector2.one)
		{
			LookInDirection(LookDirection.Right);
			return;
		}

		if (direction == -Vector2.one)
		{
			LookInDirection(LookDirection.Left);
			return;
		}
	}

	public virtual void LookInDirection(LookDirection direction)
	{
		LookDirection = direction;

		// Only two rotations exist: Up and Left use LeftEuler, while Right and Down use
		// RightEuler.
		transform.eulerAngles = (LookDirection == LookDirection.Up || LookDirection == LookDirection.Left) ? DCVariables.LeftEuler : DCVariables.RightEuler;

		if (ShadowRenderer)
		{
			// The shadow is offset slightly along the unit's new forward and kept facing world up.
			shadowRenderer.transform.localPosition = transform.forward * 0.1f;
			shadowRenderer.transform.forward = Vector3.up;
		}

		if (Anim && Anim.isInitialized)
		{
			// Skipped until the animator is initialized.
			Anim.SetBoolInstant(DCHashes.FacingUp, (LookDirection == LookDirection.Up || LookDirection == LookDirection.Right));
		}

		if (FacingArrow)
		{
			FacingArrow.transform.forward = lookDirection.AsWorldDirection();
		}
	}

	/// <summary>
	/// Walks backwards so that any entry removed from statusEffects during the loop does not shift
	/// entries still to be visited.
	/// </summary>
	public void ClearAllStatusEffects()
	{
		for (int i = (statusEffects.Count - 1); i >= 0; i--)
		{
			StatusEffectType type = statusEffects[i].type;

			// Focus effects are kept because they follow the focus value and are cleared through
			// SetFocusValue.
			if (type == StatusEffectType.GreaterFocus || type == StatusEffectType.Focus)
			{
				continue;
			}

			DamageManager.RemoveEffect(this, type);
		}

		OnUnitStatusChanged?.Invoke(this);
	}

	public void Refresh()
	{
		OnUnitStatusChanged?.Invoke(this);
	}

	/// <summary>
	/// Attribute levels reset to 0, not to the field initializer of 1, so ApplyLevelData applies no
	/// upgrades.
	/// </summary>
	public void LoadDefaults()
	{
		level = startingLevel;
		attrMightLevel = 0;
		attrFinesseLevel = 0;
		attrArmorLevel = 0;
		attributePointsAvailable = 0;

		// Items are removed before ApplyLevelData so that the item bonuses folded into Might,
		// Finesse and Armor are already zero.
		ResetItemData();
		ResetSkillStates();
		ApplyLevelData();
		LoadDefaultSkills();

		// Health and mana are written to the fields directly and raise no event. SetFocusValue(0)
		// then drops any focus effects and raises one through Focus.
		health = MaxHealth;
		mana = MaxMana;
		SetFocusValue(0);
	}

	public void LoadFromSave(SavedUnitData savedUnit)
	{
		exp = savedUnit.exp;
		level = savedUnit.level;
		attrMightLevel = savedUnit.attrMightLevel;
		attrFinesseLevel = savedUnit.attrFinesseLevel;
		attrArmorLevel = savedUnit.attrArmorLevel;
		attributePointsAvailable = savedUnit.attributePointsAvailable;

		// Unlike LoadDefaults, the saved equipped skills replace the current slots, and the
		// default start skills are not loaded.
		ResetSkillStates();
		ResetItemData();
		ApplyLevelData();
		LoadSkillInfo(savedUnit.savedSkills);
		LoadEquippedSkills(savedUnit.skillHashes);
		// Equipment goes on after ApplyLevelData so its modifiers stack on the level-derived
		// stats.
		LoadEquipment(savedUnit.accessories);

		// Saved hp and mp are restored after equipping, which overrides the proportional health
		// and mana rescale done by EquipScroll.
		health = savedUnit.hp;
		mana = savedUnit.mp;
		SetFocusValue(savedUnit.focus);
	}

	private void ApplyLevelData()
	{
		// Example: baseHealth 10, healthPerLevel 2 and level 4 give 10 + 2·3 = 16. These go
		// through the properties, so each change raises OnUnitStatusChanged.
		MaxHealth = baseHealth + (healthPerLevel * (level - 1));
		MaxMana = baseMana + (manaPerLevel * (level - 1));

		// Stores the experience needed to reach the next level.
		nextLevelExp = ExperienceTable.GetExperienceForLevel(level + 1);

		attrMight = 0;
		attrFinesse = 0;
		attrArmor = 0;

		// Sums the rewards of the first N upgrades, where N is the attribute level. A level above
		// 10 would index past the arrays.
		for (int i = 0; i < attrMightLevel; i++)
		{
			attrMight += mightAttributeUpgrades[i].reward;
		}

		for (int i = 0; i < attrFinesseLevel; i++)
		{
			attrFinesse += finesseAttributeUpgrades[i].reward;
		}

		for (int i = 0; i < attrArmorLevel; i++)
		{
			attrArmor += armorAttributeUpgrades[i].reward;
		}

		// Derived stats are rebuilt from scratch as base + attribute + item, which discards any
		// earlier direct changes to Might, Finesse or Armor.
		Might = baseMight + attrMight + itemMight;
		Finesse = baseFinesse + attrFinesse + itemFinesse;
		Armor = baseArmor + attrArmor + itemArmor;
	}

	/// <summary>
	/// Every current slot is cleared, then start skill i goes to slot i. skills must therefore have
	/// at least as many slots as startSkills, and null start skills leave their slot empty.
	/// </summary>
	private void LoadDefaultSkills()
	{
		ResetSkillStates();

		for (int i = 0; i < skills.Count; i++)
		{
			UnequipSkill(i);
		}

		for (int i = 0; i < startSkills.Count; i++)
		{
			Skill startSkill = startSkills[i];

			if (startSkill == null)
			{
				continue;
			}

			EquipSkill(startSkill, i);
		}
	}

	/// <summary>
	/// Restores each character skill's seen, visible and learned flags to its startLearned value,
	/// mirroring them onto its lesser skill.
	/// </summary>
	private void ResetSkillStates()
	{
		foreach (Skill skill in charSkills)
		{
			skill.seen = skill.startLearned;
			skill.visible = skill.startLearned;
			skill.learned = skill.startLearned;

			if (skill.lesserSkill)
			{
				skill.lesserSkill.seen = skill.seen;
				skill.lesserSkill.visible = skill.visible;
				skill.lesserSkill.learned = skill.learned;
			}
		}
	}

	/// <summary>
	/// Removing each scroll reverses its modifiers. The item totals are then zeroed outright.
	/// </summary>
	private void ResetItemData()
	{
		for (int i = 0; i < 3; i++)
		{
			UnequipScroll(i);
		}

		itemMight = 0;
		itemFinesse = 0;
		itemArmor = 0;
	}

	/// <summary>
	/// Saved entries are matched to charSkills by hash. Unknown hashes are skipped, and a lesser
	/// skill copies its parent's flags.
	/// </summary>
	private void LoadSkillInfo(SavedUnitData.SavedSkill[] savedSkills)
	{
		if (savedSkills != null)
		{
			for (int i = 0; i < savedSkills.Length; i++)
			{
				SavedUnitData.SavedSkill skill = savedSkills[i];

				Skill localSkill = charSkills.Find((Skill s) => (s.hash == skill.hash));

				if (localSkill)
				{
					localSkill.seen = skill.seen;
					localSkill.visible = skill.visible;
					localSkill.learned = skill.learned;

					if (localSkill.lesserSkill)
					{
						localSkill.lesserSkill.seen = localSkill.seen;
						localSkill.lesserSkill.visible = localSkill.visible;
						localSkill.lesserSkill.learned = localSkill.learned;
					}
				}
			}
		}
	}

	/// <summary>
	/// A null array keeps the current slots. Otherwise slots 0–2 are cleared, and array index i
	/// becomes slot i.
	/// </summary>
	private void LoadEquippedSkills(int[] skillHashes)
	{
		if (skillHashes == null)
		{
			return;
		}

		UnequipSkill(0);
		UnequipSkill(1);
		UnequipSkill(2);

		for (int i = 0; i < skillHashes.Length; i++)
		{
			int skillHash = skillHashes[i];

			// A hash of 0 marks an empty slot.
			if (skillHash == 0)
			{
				continue;
			}

			Skill localSkill = charSkills.Find((Skill s) => (s.hash == skillHash));

			if (localSkill)
			{
				EquipSkill(localSkill, i);
			}
		}
	}

	/// <summary>
	/// Array index i is scroll slot i. Empty identifiers are skipped.
	/// </summary>
	private void LoadEquipment(string[] identifiers)
	{
		if (identifiers == null)
		{
			return;
		}

		for (int i = 0; i < identifiers.Length; i++)
		{
			if (!string.IsNullOrEmpty(identifiers[i]))
			{
				// A non-Equipment item becomes null through the as cast, and EquipScroll then just
				// clears the slot.
				EquipScroll(i, ItemCollection.GetItem(identifiers[i]) as Equipment);
			}
		}
	}

	/// <summary>
	/// Marks the skill learned and visible even when it is already in the slot. A skill can hold
	/// only one slot: equipping A into slot 2 of [A,B,null] gives [null,B,A].
	/// </summary>
	public virtual void EquipSkill(Skill skill, int slot)
	{
		skill.learned = true;
		skill.visible = true;

		if (skills[slot] == skill)
		{
			return;
		}

		int index = skills.IndexOf(skill);

		if (index >= 0)
		{
			skills[index] = null;
		}

		skills[slot] = skill;
	}

	public virtual void UnequipSkill(int slot)
	{
		skills[slot] = null;
	}

	/// <summary>
	/// Whatever was in the slot is removed first, so passing null simply empties it.
	/// </summary>
	public void EquipScroll(int slotID, Equipment newEquipment)
	{
		UnequipScroll(slotID);

		if (newEquipment == null)
		{
			return;
		}

		scrolls[slotID] = newEquipment;
		newEquipment.equipped = true;

		for (int i = 0; i < newEquipment.statusEffects.Count; i++)
		{
			// Effects and immunities are appended even if already present. UnequipScroll removes
			// one copy of each, so two scrolls granting the same immunity keep it until both are
			// removed.
			startEffects.Add(newEquipment.statusEffects[i]);
		}

		for (int i = 0; i < newEquipment.immunities.Count; i++)
		{
			immunities.Add(newEquipment.immunities[i]);
		}

		for (int i = 0; i < newEquipment.attributeModifiers.Count; i++)
		{
			AttributeModifier modifier = newEquipment.attributeModifiers[i];
			switch (modifier.type)
			{
				// Keeps the health ratio. Example: 5/10 health with +10 max becomes 20 max and
				// round(20·0.5) = 10 health. Fields are written directly, so no per-stat events
				// fire.
				case AttributeType.Health:
					float normalizedLife1 = NormalizedHealth;
					maxHealth += modifier.value;
					health = Mathf.RoundToInt(maxHealth * normalizedLife1);
					break;
				case AttributeType.Mana:
					float normalizedMana1 = NormalizedMana;
					maxMana += modifier.value;
					mana = Mathf.RoundToInt(maxMana * normalizedMana1);
					break;
				case AttributeType.Might:
					might += modifier.value;
					itemMight += modifier.value;
					break;
				case AttributeType.Finesse:
					finesse += modifier.value;
					itemFinesse += modifier.value;
					break;
				case AttributeType.Armor:
					armor += modifier.value;
					itemArmor += modifier.value;
					break;
				case AttributeType.StatusRes:
					statusRes += modifier.value;
					break;
				case AttributeType.GlanceChance:
					dodgeChance += modifier.value;
					break;
				case AttributeType.Movement:
					movement += modifier.value;
					break;
				// Modifier types not handled here are skipped.
				default:
					continue;
			}
		}

		// One status event is raised after all modifiers are applied.
		OnUnitStatusChanged?.Invoke(this);
	}

	/// <summary>
	/// An empty slot is left alone and raises no event. Otherwise every change EquipScroll made is
	/// reversed, and rounding may shift health or mana by one.
	/// </summary>
	private void UnequipScroll(int slotID)
	{
		Equipment oldEquipment = scrolls[slotID];

		if (oldEquipment != null)
		{
			scrolls[slotID] = null;
			oldEquipment.equipped = false;

			for (int i = 0; i < oldEquipment.immunities.Count; i++)
			{
				immunities.Remove(oldEquipment.immunities[i]);
			}

			for (int i = 0; i < oldEquipment.statusEffects.Count; i++)
			{
				startEffects.Remove(oldEquipment.statusEffects[i]);
			}

			for (int i = 0; i < oldEquipment.attributeModifiers.Count; i++)
			{
				AttributeModifier modifier = oldEquipment.attributeModifiers[i];
				switch (modifier.type)
				{
					case AttributeType.Health:
						float normalizedLife1 = NormalizedHealth;
						maxHealth -= modifier.value;
						health = Mathf.RoundToInt(maxHealth * normalizedLife1);
						break;
					case AttributeType.Mana:
						float normalizedMana1 = NormalizedMana;
						maxMana -= modifier.value;
						mana = Mathf.RoundToInt(maxMana * normalizedMana1);
						break;
					case AttributeType.Might:
						might -= modifier.value;
						itemMight -= modifier.value;
						break;
					case AttributeType.Finesse:
						finesse -= modifier.value;
						itemFinesse -= modifier.value;
						break;
					case AttributeType.Armor:
						armor -= modifier.value;
						itemArmor -= modifier.value;
						break;
					case AttributeType.StatusRes:
						statusRes -= modifier.value;
						break;
					case AttributeType.GlanceChance:
						dodgeChance -= modifier.value;
						break;
					case AttributeType.Movement:
						movement -= modifier.value;
						break;
					default:
						continue;
				}
			}

			OnUnitStatusChanged?.Invoke(this);
		}
	}

	public void LevelUp()
	{
		level++;
		// Surplus experience carries over. Example: 130 exp with 100 needed leaves 30. Going below
		// zero is floored at 0.
		exp = Mathf.Max(0, exp - nextLevelExp);
		nextLevelExp = ExperienceTable.GetExperienceForLevel(level + 1);
		// Chained assignment raises the maximum first, then fully heals or refills to the new
		// maximum.
		Health = MaxHealth += healthPerLevel;
		Mana = MaxMana += manaPerLevel;
		attributePointsAvailable++;
		// Even levels set the unlock flag. The flag is never cleared here, only accumulated.
		newSkillUnlocked |= level % 2 == 0;
	}

	/// <summary>
	/// Applies the upgrade at the current level index and then advances the level. attrMightLevel
	/// must be below 10. Available attribute points are not checked or spent.
	/// </summary>
	public void LevelUpMight()
	{
		Might += mightAttributeUpgrades[attrMightLevel].reward;
		attrMight += mightAttributeUpgrades[attrMightLevel].reward;
		attrMightLevel++;
	}

	/// <summary>
	/// Decrements first, so the same upgrade that LevelUpMight added is removed. attrMightLevel
	/// must be above 0.
	/// </summary>
	public void LevelDownMight()
	{
		attrMightLevel--;
		Might -= mightAttributeUpgrades[attrMightLevel].reward;
		attrMight -= mightAttributeUpgrades[attrMightLevel].reward;
	}

	public void LevelUpFinesse()
	{
		Finesse += finesseAttributeUpgrades[attrFinesseLevel].reward;
		attrFinesse += finesseAttributeUpgrades[attrFinesseLevel].reward;
		attrFinesseLevel++;
	}

	public void LevelDownFinesse()
	{
		attrFinesseLevel--;
		Finesse -= finesseAttributeUpgrades[attrFinesseLevel].reward;
		attrFinesse -= finesseAttributeUpgrades[attrFinesseLevel].reward;
	}

	public void LevelUpArmor()
	{
		Armor += armorAttributeUpgrades[attrArmorLevel].reward;
		attrArmor += armorAttributeUpgrades[attrArmorLevel].reward;
		attrArmorLevel++;
	}

	public void LevelDownArmor()
	{
		attrArmorLevel--;
		Armor -= armorAttributeUpgrades[attrArmorLevel].reward;
		attrArmor -= armorAttributeUpgrades[attrArmorLevel].reward;
	}

	public virtual void OnHoverStart()
	{
	}
	public virtual void OnHoverEnd()
	{
	}

	/// <summary>
	/// Resets the sprite tint to white with the given alpha and scales the shadow colour by the
	/// same alpha.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		spriteRenderer.color = new Color(1, 1, 1, alpha);
		shadowRenderer.color = DCColors.unitShadowColor * alpha;
	}

	/// <summary>
	/// Stores the latest flash coroutine so OnDisable can stop it.
	/// </summary>
	public void FlashColor(Color color)
	{
		colorRoutine = StartCoroutine(FlashColorRoutine(color));
	}

	/// <summary>
	/// Fades the replace colour from the given colour to DCColors.unitClear over about 0.1 seconds,
	/// because progress advances by deltaTime / 0.1 each frame.
	/// </summary>
	private IEnumerator FlashColorRoutine(Color color)
	{
		float currentLerpTime = 0f;
		float lerpTime = 0.1f;

		while (currentLerpTime < 1f)
		{
			currentLerpTime += (Time.deltaTime / lerpTime);
			materialPropertyBlock.SetColor("_ReplaceColor", Color.Lerp(color, DCColors.unitClear, currentLerpTime));
			spriteRenderer.SetPropertyBlock(materialPropertyBlock);
			yield return null;
		}

		materialPropertyBlock.SetColor("_ReplaceColor", Color.white);
	}

	public float PlayVictoryAnimation()
	{
		if (Anim && IsAlive && Anim.HasParameter(DCHashes.Victory))
		{
			// Setting ActionPoints to 1 reruns the tint rule before the victory pose plays.
			ActionPoints = 1;
			Anim.SetBool(DCHashes.FacingUp, true);
			Anim.SetTriggerInstant(DCHashes.Victory);
			// Returns the current state's length so the caller can wait, or 0 when the unit cannot
			// play a victory animation.
			return Anim.GetCurrentStateLength();
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// OnWillDestroyUnit is raised first. Destroy(gameObject) resolves to
	/// UnityEngine.Object.Destroy, not to this method.
	/// </summary>
	public virtual void Destroy()
	{
		OnWillDestroyUnit?.Invoke(this);
		Destroy(gameObject);
	}

	/// <summary>
	/// Undoes the two registrations made in Awake.
	/// </summary>
	protected virtual void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler<bool>(SystemMessages.GridVisibilityChanged, OnGridVisibilityChanged);

		AllUnits.Remove(this);
	}
}
