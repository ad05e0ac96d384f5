/*
 * Keeps the game's Boolean flags in one asset that Instance loads from Resources on first use.
 * Static shortcuts expose the list and look up a flag by hash, and ResetObject returns each flag
 * to its reset state.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Collections/Booleans", fileName = "Booleans")]
public class BooleanCollection : ResettableScriptableObject
{
    public List<Boolean> booleans = new List<Boolean>();

    static BooleanCollection instance;

    public static BooleanCollection Instance
    {
        get {
            // The loaded asset is cached. If it is missing, instance stays null, a message is
            // logged and every later access tries the load again.
            if (instance == null) instance = Resources.Load<BooleanCollection>("Collections/BooleanCollection");
            if (instance == null) Debug.Log("No BooleanCollection found! Create one inside 'Resources/Collections'");
            return instance;
        }
        set { instance = value; }
    }

    public static List<Boolean> Booleans
    {
        get {return Instance.booleans;}
        set {Instance.booleans = value;}
    }

    public static Boolean GetBoolean(int hash)
    {
        // Find returns the first flag whose hash matches, or null when none does.
        return Booleans.Find (b => b.hash == hash);
    }

    public override void ResetObject()
    {
        booleans.ForEach(b => 
        {
            b.OnReset();
        });
    }

}
