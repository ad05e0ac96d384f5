/*
 * Keeps every Item in one Resources-loaded asset, with lookup by hash or by identifier.
 * ResetObject clears each item's seen flag and owned amount, and for equipment also its equipped
 * and purchased flags. Init registers ResetObject so that it runs whenever the WillLoadGame system
 * message is sent.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ItemCollection", menuName = "Scriptable Objects/Collections/Items")]
public class ItemCollection : ResettableScriptableObject
{
    [SerializeField]
    public List<Item> items = new List<Item>(); 

    static ItemCollection instance;
    public static ItemCollection Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.Load<ItemCollection>("Collections/ItemCollection");

            if (instance == null)
                Debug.LogError("No ItemCollection instance found! Create one in Resources/Collections titled ItemCollection!");

            return instance;
        }
    }
    public static List<Item> Items
    {
        get {return Instance.items;}
        set {Instance.items = value;}
    }

    /// <summary>
    /// Unity calls this at startup, so the handler is registered without any scene object being
    /// involved.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    public static void Init()
    {
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, Instance.ResetObject);
    }

    /// <summary>
    /// Both lookups return the first matching item, or null when none matches.
    /// </summary>
    public static Item GetItem(int hash) => Items.Find(i => i.hash == hash);
    
    public static Item GetItem(string identifier) => Items.Find(i => i.identifier == identifier);

    public override void ResetObject()
    {
        Items.ForEach(item =>
        {
            item.seen = false;
            item.amountOwned = 0;
            // Only Equipment has equipped and purchased flags. Other items only lose their seen
            // flag and their owned amount.
            if (item is Equipment equipment)
            {
                equipment.equipped = false;
                equipment.purchased = false;
            }
        });
    }

    private void OnDisable()
    {
        // Removes the same handler that Init added, so that it does not stay registered after this
        // asset is disabled.
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, Instance.ResetObject);
    }

}
