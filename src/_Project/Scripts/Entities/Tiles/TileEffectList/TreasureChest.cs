/*
 * Chest tile that, when stepped, plays its opening animation with sorting order 1 and gives a
 * player unit one item from BattleTreasure, showing it on screen. It then plays a sound, waits for
 * the animation to finish and runs the base steps.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class TreasureChest : TileEffect
{
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private AudioClip audioClip;
    [SerializeField]
    private SortingGroup sortingGroup;

    public override IEnumerator OnStepped(Unit unit)
    {
        anim.enabled = true;
        sortingGroup.sortingOrder = 1;
        if(unit.team == Team.Player)
        {
            Item item = BattleTreasure.GetItem();
            BattleScreen.Instance.ShowItem(unit, item);
            Inventory.Instance.AddItem(item, 1);
        }
        AudioManager.PlayClip(audioClip, true);
        yield return anim.WaitForCurrentAnimToFinish();
        yield return base.OnStepped(unit);
    }
}
