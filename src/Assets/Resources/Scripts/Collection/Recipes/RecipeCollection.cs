/*
 * Stores the Recipe assets in one lazily loaded Resources asset. It gives static access to the
 * list, lookup by hash, and a reset that clears each recipe's seen flag. The Instance getter
 * caches the loaded asset in a static field and logs an error if it cannot be found.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RecipeCollection", menuName = "Scriptable Objects/Collections/Recipes")]
public class RecipeCollection : ResettableScriptableObject
{
    public static RecipeCollection Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<RecipeCollection>("Collections/RecipeCollection");
            }

            if (instance == null)
            {
                Debug.LogError("No RecipeCollection instance found! Create one in Resources/Collections titled RecipeCollection!");
            }

            return instance;
        }
    }

    public static List<Recipe> Recipes
    {
        get
        {
            return Instance.recipes;
        }
        set
        {
            Instance.recipes = value;
        }
    }

    private static RecipeCollection instance = null;

    public List<Recipe> recipes = new List<Recipe>();

    public override void ResetObject()
    {
        for (int i = 0; i < Recipes.Count; i++)
        {
            Recipes[i].seen = false;
        }
    }

    internal static Recipe GetRecipe(int hash)
    {
        for (int i = 0; i < Recipes.Count; i++)
        {
            // Linear scan that returns the first recipe with a matching hash, or null when none
            // matches.
            if(Recipes[i].hash == hash)
            {
                return Recipes[i];
            }
        }
        return null;
    }
}
