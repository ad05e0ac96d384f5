/*
 * Pulses a sprite's alpha between its starting colour and full transparency, using a looping
 * coroutine started on enable.
 */
using System.Collections;
using UnityEngine;

public class PingPongSpriteColor : MonoBehaviour
{
    [SerializeField] private float speed = 1;
    [SerializeField] private SpriteRenderer glowSprite;
    [SerializeField] private Color normalColor;
    [SerializeField] private Color invisibleColor;

    protected void Awake()
    {
        normalColor = glowSprite.color;
        // The serialized colours are overwritten here, so values set in the Inspector have no
        // effect.
        invisibleColor = glowSprite.color;
        invisibleColor.a = 0;
    }

    void OnEnable()
    {
        StartCoroutine(GlowRoutine());
    }

    IEnumerator GlowRoutine()
    {
        while (true)
        {
            // PingPong runs 0→1→0, so one full pulse takes 2 / speed seconds.
            glowSprite.color = Color.Lerp(normalColor, invisibleColor, Mathf.PingPong(Time.time * speed, 1));
            yield return null;
        }
    }
}
