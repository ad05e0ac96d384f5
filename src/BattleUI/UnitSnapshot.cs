/*
 * A floating HUD panel for one unit. SetUnit binds the unit and subscribes to its status, death,
 * enable, disable and destroy events. Those events call UpdateValues to refresh action points,
 * status icons, awareness and health. Each LateUpdate moves the panel to the unit's top by
 * projecting through the battle camera and back through the HUD camera. The HUD state event and
 * the unit's life cycle switch the panel on and off, and destroying either side removes the
 * subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitSnapshot : MonoBehaviour {
    private Unit unit;
    /// <summary>
    /// Index of the status effect shown in statusEffectIcon. It wraps to 0 when it passes the last
    /// effect.
    /// </summary>
    private int statusID;
    [SerializeField]
    private Image healthFill;
    [SerializeField]
    private Image healthBackground;
    [SerializeField]
    private Image statusEffectIcon;
    [SerializeField]
    private Image miniStatusIconPrefab;

    [SerializeField]
    private TextMeshProUGUI awarenessText;
    [SerializeField]
    private GameObject awareGroup;
    [SerializeField]
    private GameObject apContainer;
    [SerializeField]
    private GameObject statusEffectContainer;
    [SerializeField]
    private RectTransform miniStatusContainer;
    [SerializeField]
    private HorizontalLayoutGroup miniStatusIconsHorizonalLayout;
    [SerializeField]
    private Image[] actionPointIcons;
    [SerializeField]
    private Image[] actionPointGlows;
    /// <summary>
    /// Pool of mini status icons. Awake fills it from the container's children, and
    /// UpdateMiniStatusIcons grows it when needed.
    /// </summary>
    [SerializeField]
    private List<Image> miniStatusIcons = new List<Image>( 4 );

    /// <summary>
    /// Both cameras are static and shared by every snapshot. The first Start sets them, and later
    /// snapshots reuse them.
    /// </summary>
    private static Camera hudCamera;
    private static Camera battleCamera;

    public Unit Unit => unit;

    private void Awake() {
        statusEffectIcon.enabled = false;
        // GetComponentsInChildren fills the serialized list with the Images already in the
        // container, so the pool starts from them.
        miniStatusContainer.GetComponentsInChildren( miniStatusIcons );
    }

    private void Start() {
        if ( battleCamera == null ) {
            hudCamera = BattleScreen.Instance.Camera;
            battleCamera = CameraController.Instance.Camera;
        }

        healthBackground.color = Color.white;
        // The Image colour is white so that the tint comes only from the canvas renderer colour,
        // which OnDisable resets to the same green.
        healthBackground.canvasRenderer.SetColor( DCColors.healthBarGreen );
        BattleScreen.Instance.OnHUDStateChanged += UpdateState;
        ResetAPConsumption();
    }

    private void OnEnable() {
        // A snapshot re-enabled after SetUnit refreshes right away and resets the awareness mark
        // to "?".
        if ( unit ) {
            UpdateValues( unit );

            awareGroup.SetActive( unit.Brain && !unit.Brain.Active );
            awarenessText.SetText( "?", true );
        }
    }

    private void LateUpdate() {
        if ( !unit ) {
            Hide();
            return;
        }

        var screenPosition = battleCamera.WorldToScreenPoint( unit.UnitTop );
        // z = 1 puts the converted point one unit in front of the HUD camera, so the panel lands
        // on the HUD plane.
        screenPosition.z = 1;
        transform.position = hudCamera.ScreenToWorldPoint( screenPosition );
    }

    /// <summary>
    /// Expects a non-null unit and links both ways through unit.snapshot. Every event subscribed
    /// here feeds UpdateValues, Show or Hide.
    /// </summary>
    public void SetUnit( Unit unit ) {
        apContainer.SetActive( unit.team != Team.Neutral );
        unit.snapshot = this;
        this.unit = unit;
        this.unit.OnUnitStatusChanged += UpdateValues;
        this.unit.OnWillDestroyUnit += OnUnitDestroyed;
        this.unit.OnUnitEnabled += Show;
        this.unit.OnWillDisableUnit += Hide;
        this.unit.OnUnitDeath += UpdateValues;

        for ( int i = 0; i < actionPointIcons.Length; i++ ) {
            // Icon i is filled when i is below the unit's action points. For example, with 2
            // points and 3 icons, icons 0 and 1 are filled and icon 2 is blank.
            actionPointIcons[i].sprite = i < unit.ActionPoints
                ? ResourcesLibrary.Instance.actionPointSprite
                : ResourcesLibrary.Instance.blankActionPointSprite;
        }

        gameObject.SetActive( true );
        UpdateValues( this.unit );
    }

    private void OnUnitDestroyed( Unit destroyedUnit ) {
        unit.OnUnitDeath -= UpdateValues;
        unit.OnWillDestroyUnit -= OnUnitDestroyed;
        unit.OnUnitStatusChanged -= UpdateValues;
        unit.OnUnitEnabled -= Show;
        unit = null;
        // The unit reference is dropped first, so LateUpdate and Show do nothing until SetUnit is
        // called again.
        gameObject.SetActive( false );
    }

    private void Show() {
        if ( unit && unit.gameObject.activeSelf ) {
            gameObject.SetActive( true );

            if ( unit.Brain )
                awareGroup.SetActive( !unit.Brain.Active );
        }
    }

    private void Hide() {
        gameObject.SetActive( false );
    }

    private void UpdateValues( Unit unit ) {
        // A dead unit hides its snapshot through UpdateState(false). Icons are still refreshed
        // below.
        if ( !unit.IsAlive )
            UpdateState( false );

        for ( int i = 0; i < actionPointIcons.Length; i++ ) {
            actionPointIcons[i].sprite = i < unit.ActionPoints
                ? ResourcesLibrary.Instance.actionPointSprite
                : ResourcesLibrary.Instance.blankActionPointSprite;
        }

        UpdateMiniStatusIcons();

        // Health and awareness are written only while the panel is active. OnEnable catches up
        // when it is shown again.
        if ( !gameObject.activeSelf )
            return;

        awareGroup.SetActive( unit.Brain && !unit.Brain.Active );
        healthFill.fillAmount = unit.NormalizedHealth;
    }

    public void SetAPCost( int amount ) {
        // Lights the glows of the first amount action points that the unit has. For example,
        // amount 2 with 3 points lights glows 0 and 1 and leaves glow 2 off.
        for ( int i = 0; i < unit.ActionPoints; i++ )
            actionPointGlows[i].enabled = amount > i;
    }

    public void ResetAPConsumption() {
        for ( int i = 0; i < actionPointGlows.Length; i++ )
            actionPointGlows[i].enabled = false;
    }

    private void UpdateState( bool visible ) {
        // A visible HUD state shows the panel only if its unit exists and is active. Otherwise the
        // panel stays hidden.
        if ( unit && unit.gameObject.activeSelf ) {
            gameObject.SetActive( visible );
            return;
        }

        gameObject.SetActive( false );
    }

    private IEnumerator UpdateStatusRoutine() {
        while ( true ) {
            if ( unit != null )
                UpdateStatusEffectIcon();

            yield return YieldReturns.oneSecond;
        }
    }

    private void UpdateMiniStatusIcons() {
        // Hides every pooled icon first. Only one icon per current status effect is then shown
        // again.
        miniStatusIcons.ForEach( icon => { icon.gameObject.SetActive( false ); } );

        for ( int i = 0; i < unit.statusEffects.Count; i++ ) {
            // Adds a new icon each time the effect index reaches the pool size, so the pool never
            // has to shrink.
            if ( i == miniStatusIcons.Count )
                miniStatusIcons.Add( Instantiate( miniStatusIconPrefab, miniStatusContainer ) );

            var statusIcon = miniStatusIcons[i];
            statusIcon.sprite = unit.statusEffects[i].Icon;
            statusIcon.gameObject.SetActive( true );
        }

        // Each icon takes 14 plus 3 units. If the row fits, spacing is 1. Otherwise the overflow
        // is spread as negative spacing: 6 effects give 102, and in an 80-wide container the
        // spacing is -(22)/6 ≈ -3.67.
        var width = unit.statusEffects.Count * ( 14 + 3 );

        if ( width < miniStatusContainer.rect.width ) {
            miniStatusIconsHorizonalLayout.spacing = 1;
            return;
        }

        miniStatusIconsHorizonalLayout.spacing = -( width - miniStatusContainer.rect.width ) / unit.statusEffects.Count;
    }

    private void UpdateStatusEffectIcon() {
        if ( unit.statusEffects.Count == 0 ) {
            statusEffectContainer.SetActive( false );
            return;
        }

        statusEffectContainer.SetActive( true );
        statusID++;

        if ( statusID >= unit.statusEffects.Count )
            statusID = 0;

        statusEffectIcon.sprite = unit.statusEffects[statusID].Icon;
    }

    private void OnDisable() {
        // Parks the panel far off-screen and restores the green health tint for its next use.
        transform.position = new Vector3( 0, 1000000, 0 );
        healthBackground.canvasRenderer.SetColor( DCColors.healthBarGreen );
    }

    private void OnDestroy() {
        if ( unit ) {
            unit.OnUnitDeath -= UpdateValues;
            unit.OnWillDestroyUnit -= OnUnitDestroyed;
            unit.OnUnitStatusChanged -= UpdateValues;
            unit.OnUnitEnabled -= Show;
        }

        BattleScreen.Instance.OnHUDStateChanged -= UpdateState;
    }
}
