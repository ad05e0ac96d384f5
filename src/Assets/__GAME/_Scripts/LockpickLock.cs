/*
 * Draws one pin's track: a range bar from minPosition to maxPosition, tick images at each step,
 * and a marker at the current position, all positionSize units apart. Awake builds a pool of seven
 * ticks once. SetPin loads a position and Move shifts it, and both redraw through UpdateImage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LockpickLock : MonoBehaviour
{
    public int Position
    {
        get
        {
            return position;
        }
    }

    private void Awake()
    {
        rangeSplits = new List<Image>(7);
        Vector3 pos = new Vector3(0, -100);
        for (int i = 0; i < rangeSplits.Capacity; i++)
        {
            // create the range splits
            Image image = Instantiate(rangeSplitPrefab, transform);
            image.transform.localPosition = pos;
            rangeSplits.Add(image);
            // Ticks start at y -100 and step 50, so the pool spans -100 to 200 until UpdateImage
            // moves them.
            pos.y += positionSize;
        }
    }

    public void SetPin(LockpickPin pin)
    {
        position = pin.startingPosition;
        UpdateImage();
    }

    private void UpdateImage()
    {
        Rect r = rangeImage.rectTransform.rect;
        r.yMin = minPosition * positionSize;
        r.yMax = maxPosition * positionSize;
        // set range image size
        rangeImage.rectTransform.localPosition = r.center;
        rangeImage.rectTransform.sizeDelta = r.size;
        // start point
        pinStartImage.transform.localPosition = new Vector3(0, position * positionSize, 0);
        // handle splits in range
        Vector3 pos = new Vector3(0, minPosition * positionSize, 0);
        for (int i = 0; i < rangeSplits.Count; i++)
        {
            rangeSplits[i].gameObject.SetActive(false);
        }
        // activating the splits that should show, and updating their position
        for (int i = 0; i <= maxPosition - minPosition; i++)
        {
            rangeSplits[i].gameObject.SetActive(true);
            rangeSplits[i].transform.localPosition = pos;
            pos.y += positionSize;
        }
    }

    public void Move(int amount)
    {
        position += amount;
        // Example: position 1 moved by 2 gives 3, which is clamped back to 1; SetPin takes its
        // value without this clamp.
        position = Mathf.Clamp(position, minPosition, maxPosition);
        UpdateImage();
    }

    public Image rangeImage;
    public Image pinStartImage;
    public Image rangeSplitPrefab;

    private int position;
    private int maxPosition = 1;
    private int minPosition = -1;

    private const float positionSize = 50;
    private const int maxPositions = 3;

    // ranges
    private List<Image> rangeSplits = new List<Image>();
}
