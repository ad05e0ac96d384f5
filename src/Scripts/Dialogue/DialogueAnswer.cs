using UnityEngine;

public class DialogueAnswer : ScriptableObject
{
    public int hash;
    public string text = string.Empty;
    public int chaosChange;
    public bool disableOnChosen;
    /// <summary>
    /// Not serialized, so it is never saved into the asset and starts false after loading.
    /// </summary>
    [System.NonSerialized]
    public bool hasBeenChosen;
    public DialoguePhase nextPhase;
    public ConditionCollection conditionCollection;

    /// <summary>
    /// Checks if all of this answers conditions are met.
    /// </summary>
    /// <returns>Returns conditions met, and if not will return false if disableOnChosen is true and it has been chosen.</returns>
    public bool ConditionsAreMet()
    {
        // A used-up answer is rejected before its conditions are checked. Only answers with
        // disableOnChosen can be used up.
        if(disableOnChosen && hasBeenChosen)
        {
            return false;
        }
        return conditionCollection.Check();
    }
    public void ResetChosen()
    {
        hasBeenChosen = false;
    }
    /// <summary>
    /// The answer owns its condition collection. Passing true allows destroying it even when it is
    /// an asset.
    /// </summary>
    private void OnDestroy()
    {
        Debug.Log("Destroying Dialogue Answer!");
        DestroyImmediate(conditionCollection, true);
        Debug.Log("Dialogue Answer Destroyed!");
    }
}
