/*
 * Serializable cost and reward pair, both defaulting to one.
 */
using System;

[Serializable]
public class AttributeUpgrade
{
    public int cost = 1;
    public int reward = 1;
}
