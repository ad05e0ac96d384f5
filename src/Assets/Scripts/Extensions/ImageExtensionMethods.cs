using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extension methods for the Image component.
/// </summary>
public static class ImageExtensionMethods
{
    /// <summary>
    /// Sets the pivot of the image to match that of the sprite.
    /// This is useful for GameObject animations that roll along the pivot point
    /// of a sprite.
    /// </summary>
    public static void MatchSpritePivot(this Image image)
    {
        Rect sprite = image.sprite.rect;
        Vector2 spritePivot = image.sprite.pivot;

        // Sprite.pivot is in pixels, while RectTransform.pivot is a 0..1 fraction. A pivot of (16,
        // 0) on a 32x64 sprite gives (0.5, 0).
        Vector2 uiPivot = new Vector2(spritePivot.x / sprite.width, spritePivot.y / sprite.height);
        image.rectTransform.pivot = uiPivot;
    }

    /// <summary> Sets the image to the sprite given, and matches its pivot </summary>
    public static void SetSprite(this Image image, Sprite sprite)
    {
        image.sprite = sprite;
        // The sprite is assigned first so the pivot is read from the new sprite, not the old one.
        image.MatchSpritePivot();
    }
}
