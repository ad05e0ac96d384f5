/*
 * In Awake, picks a random sprite from the list and flips it horizontally with a 49% chance, since
 * only values 51 to 99 pass the check.
 */
using UnityEngine;

public class RandomizeSprite : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private Sprite[] sprites;

    void Awake()
    {
        spriteRenderer.sprite = sprites[Random.Range(0, sprites.Length)];
        spriteRenderer.flipX = Random.Range(0, 100) > 50;
    }
}
