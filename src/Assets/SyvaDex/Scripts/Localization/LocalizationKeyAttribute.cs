/*
 * Empty property attribute marking a string field as holding a localization key.
 */
using UnityEngine;

public class LocalizationKeyAttribute : PropertyAttribute
{
}
