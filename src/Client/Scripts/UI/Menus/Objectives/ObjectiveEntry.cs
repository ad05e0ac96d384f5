/*
 * Shows one battle objective row: its localized text with placeholders filled in, its experience
 * and cogni rewards, and a checkbox marked once the objective resolves. SetObjective binds the
 * objective and resets its flags and display. UpdateCompleted later shows success or failure with
 * a sound and, on success, a particle. The text is rebuilt on enable and on every language change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ObjectiveEntry : MonoBehaviour
{
	[SerializeField]
	private Image checkbox;
    [SerializeField]
	private TextMeshProUGUI text;
	[SerializeField]
	private TextMeshProUGUI expValue;
	[SerializeField]
	private TextMeshProUGUI cogniValue;
	[SerializeField]
	private AudioClip failClip;
	[SerializeField]
	private AudioClip successClip;
	[SerializeField]
	private GameObject expGroup;
	[SerializeField]
	private GameObject cogniGroup;
	[SerializeField]
	private GameObject completedParticle;
    [SerializeField]
    private Objective objective;
	public Objective Objective => objective;

    private void Awake()
    {
		checkbox.enabled = false;
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, UpdateText);
	}

	private void OnEnable()
    {
		if (objective != null)
        {
			UpdateText();
		}
	}

    private void OnDisable()
    {
		completedParticle.SetActive(false);
    }

    private void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, UpdateText);
	}

    public void UpdateCompleted()
	{
		// The visible checkbox is the completed marker, so only the first call after SetObjective
		// shows a result and plays a sound.
		if (checkbox.enabled)
        {
			return;
		}

		checkbox.enabled = true;
		checkbox.overrideSprite = objective.successful ? ResourcesLibrary.Instance.checkboxSuccess : ResourcesLibrary.Instance.checkboxFail;
		AudioManager.PlayClip(objective.successful ? successClip : failClip, true);

		// The particle only starts on an active row, and OnDisable turns it off again.
		if (objective.successful && gameObject.activeInHierarchy)
        {
			completedParticle.SetActive(true);
		}
    }

	private void UpdateText()
	{
		// The key comes from the objective type's name in upper case; for example,
		// DestroyXObstacles gives UI/OBJECTIVE/DESTROYXOBSTACLES.
		string display = LocalizationManager.GetString(("UI/OBJECTIVE/" + objective.type.ToString()).ToUpper());
		// Each group of types fills the placeholders its string uses, inserting each value with
		// the white colour tag. [VALUE] takes the amount and [TARGET] takes a unit, tile effect or
		// environment action name. [TARGETOBSTACLE] and [TARGETTILE] take the second targets, and
		// types not listed are shown unchanged.
		switch (objective.type)
        {
			case ObjectiveType.PerformATeamAttack:
			case ObjectiveType.PerformATeamAttackWithMultipleUnits:
			case ObjectiveType.WinTheBattleWithAMultiUnitTeamAttack:
			case ObjectiveType.AttackAnEnemyFromXDistance:
			case ObjectiveType.CollectMultipleItemsFromObstacles:
			case ObjectiveType.InflictXNegativeStatusesOnAnEnemy:
			case ObjectiveType.DestroyXObstacles:
			case ObjectiveType.DamageMultipleEnemiesWithAnObstacle:
			case ObjectiveType.DamageMultipleEnemiesWithASingleAttack:
			case ObjectiveType.DefeatMultipleEnemiesWithASingleAttack:
				display = display.Replace("[VALUE]", DCString.Colorize(objective.amount, DCColors.whiteTag));
				break;
			case ObjectiveType.DontLoseTargetUnit:
			case ObjectiveType.BackstabTheTargetEnemy:
			case ObjectiveType.DestroyTheTargetObstacle:
			case ObjectiveType.DestroyAllObstaclesOfType:
			case ObjectiveType.DamageAnEnemyWithTheTargetObstacle:
			case ObjectiveType.DefeatAllEnemiesBeforeTheTarget:
			case ObjectiveType.DefeatAnEnemyWithTheTargetObstacle:
			case ObjectiveType.PushAnEnemyAgainstTheTargetObstacle:
			case ObjectiveType.DefeatTheTargetEnemyWithATeamAttack:
				display = display.Replace("[TARGET]", objective.unitNameKey.Localized().Colorize(DCColors.whiteTag));
				break;
			case ObjectiveType.PushAnEnemyAgainstTheTargetTileEffect:
			case ObjectiveType.DefeatAnEnemyWithTheTargetTileEffect:
				display = display.Replace("[TARGET]", objective.tileEffectNameKey.Localized().Colorize(DCColors.whiteTag));
				break;
			case ObjectiveType.DontTakeDamageFromTheTargetHazard:
			case ObjectiveType.DamageAnEnemyWithTheTargetHazard:
				display = display.Replace("[TARGET]", objective.environmentActionNameKey.Localized().Colorize(DCColors.whiteTag));
				break;
			case ObjectiveType.DestroyXObstaclesOfType:
				display = display.Replace("[VALUE]", DCString.Colorize(objective.amount, DCColors.whiteTag));
				// The obstacle type's name comes from unitNameKey here.
				display = display.Replace("[TARGET]", objective.unitNameKey.Localized().Colorize(DCColors.whiteTag));
				break;
			case ObjectiveType.DefeatTheTargetEnemyWithTheTargetObstacle:
				display = display.Replace("[TARGET]", objective.unitNameKey.Localized().Colorize(DCColors.whiteTag));
				display = display.Replace("[TARGETOBSTACLE]", objective.obstacleNameKey.Localized().Colorize(DCColors.whiteTag));
				break;
			case ObjectiveType.DefeatTheTargetEnemyWithTheTargetTileEffect:
				display = display.Replace("[TARGET]", objective.unitNameKey.Localized().Colorize(DCColors.whiteTag));
				display = display.Replace("[TARGETTILE]", objective.tileEffectNameKey.Localized().Colorize(DCColors.whiteTag));
				break;
		}
		text.text = display;
	}

	public void SetObjective(Objective objective, Battle battle) 
    {
        this.objective = objective;
        // Resets the flags on the objective object itself, not just on this row.
        objective.failed = false;
        objective.successful = false;

		checkbox.enabled = false;

		expValue.text = objective.experience.ToString();
		cogniValue.text = objective.cogni.ToString();
		// A reward of zero or less hides its group.
		expGroup.SetActive(objective.experience > 0);
		cogniGroup.SetActive(objective.cogni > 0);

		UpdateText();
	}
}
