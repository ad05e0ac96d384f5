/*
 * Keeps a screen-space arrow over the battle's active unit. Each frame Update projects the unit's
 * top point through the world camera into screen space, then back into world space through the
 * battle screen's own camera. Battle messages drive it: ActiveUnitChanged retargets and shows it,
 * animation and player-action starts hide it, and PlayerActionCompleted shows it again. It starts
 * inactive until a unit is followed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActiveUnitArrow : MonoBehaviour
{
	/// <summary>
	/// Last non-null unit passed to FollowUnit; a null message never clears it.
	/// </summary>
	private Unit followedUnit;
	
	private Image image;

	private Vector3 position;

	private void Awake()
	{
		// Looked up in Awake so FollowUnit can recolor the arrow before Start has run.
		image = GetComponentInChildren<Image>();
	}

	private void Start()
	{
		gameObject.SetActive(false);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleAnimStart, HideArrow);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.SetupAnimStarted, HideArrow);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerStartedAction, HideArrow);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerActionCompleted, ShowArrow);
		AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.ActiveUnitChanged, FollowUnit);
		AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.ActiveUnitChanged, FollowUnit);
	}

	private void OnDestroy()
	{
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleAnimStart, HideArrow);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.SetupAnimStarted, HideArrow);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerStartedAction, HideArrow);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerActionCompleted, ShowArrow);
		AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.ActiveUnitChanged, FollowUnit);
		AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.ActiveUnitChanged, FollowUnit);
	}

	private void OnEnable()
	{
		// Positions the arrow at once on activation, so it does not appear for a frame at the
		// parked spot set in OnDisable.
		Update();
	}

	private void OnDisable()
	{
		transform.position = new Vector3(0, -1000, 0);
	}

	private void Update()
	{
		// The Unity object truth test also treats a destroyed unit as missing, so the arrow stops
		// moving instead of throwing.
		if (!followedUnit)
			return;
		
		position = CameraController.Instance.Camera.WorldToScreenPoint(followedUnit.UnitTop);
		// ScreenToWorldPoint reads z as distance from the camera, so this places the arrow half a
		// unit in front of the battle screen camera.
		position.z = 0.5f;
		transform.position = BattleScreen.Instance.Camera.ScreenToWorldPoint(position);
		
		// Flattens local depth to zero so the arrow lies in its parent's plane whatever depth the
		// projection produced.
		var localPosition = transform.localPosition;
		localPosition.z = 0;
		transform.localPosition = localPosition;
	}

	public void FollowUnit(Unit unit)
	{
		if (unit == null)
			return;
		
		followedUnit = unit;
		// Cyan for player units, red for every other team.
		image.color = (int) unit.team == (int) Team.Player ? Color.cyan : Color.red;
		gameObject.SetActive(true);
	}

	private void ShowArrow()
	{
		gameObject.SetActive(true);
	}

	public void HideArrow()
	{
		gameObject.SetActive(false);
	}
}
