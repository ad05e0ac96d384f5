/*
 * Base for popups that route gamepad shoulder input and the south button to abstract handlers
 * while selected. Select subscribes both handlers, and Deselect, closing and destruction
 * unsubscribe them. Close always goes through ClosePopup and reports success.
 */
using UnityEngine;

public abstract class StorePopupBase : ScreenBase
{
    private GlobalActionsListener globalActions;

    protected abstract void ShoulderActionPerformed(float value);

    protected abstract void ConfirmActionPerformed();

    protected override void AwakeInitialization()
    {
        base.AwakeInitialization();
        // The listener is cached here, so Select, Deselect, ClosePopup and OnDestroy rely on Awake
        // having run.
        globalActions = Singleton<GlobalActionsListener>.Instance;

        // Center Screen //
        transform.localPosition = Vector3.zero;
    }

    public override bool Close()
    {
        ClosePopup();
        return true;
    }

    public override void Select()
    {
        base.Select();
        globalActions.OnShoulderBumperAction += ShoulderActionPerformed;
        globalActions.OnGamepadSouthButtonPressed += ConfirmActionPerformed;
    }

    public override void Deselect()
    {
        base.Deselect();

        globalActions.OnShoulderBumperAction -= ShoulderActionPerformed;
        globalActions.OnGamepadSouthButtonPressed -= ConfirmActionPerformed;
    }

    protected void ClosePopup()
    {
        // Unsubscribing before base.Close removes the handlers even when the manager does not
        // deselect this popup, for example when another screen held focus.
        globalActions.OnShoulderBumperAction -= ShoulderActionPerformed;
        globalActions.OnGamepadSouthButtonPressed -= ConfirmActionPerformed;

        base.Close();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        globalActions.OnShoulderBumperAction -= ShoulderActionPerformed;
        globalActions.OnGamepadSouthButtonPressed -= ConfirmActionPerformed;
    }
}
