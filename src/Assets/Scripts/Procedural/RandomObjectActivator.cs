/*
 * Hides all listed objects in Awake. While enabled, it then repeatedly waits a random number of
 * seconds and reactivates one object chosen at random.
 */
using System.Collections;
using UnityEngine;

public class RandomObjectActivator : MonoBehaviour
{
    public GameObject[] objects;
    public int minTime = 8;
    public int maxTime = 20;
    void Awake()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(false);    
        }
    }

    void OnEnable()
    {
        StartCoroutine(Routine());
    }

    IEnumerator Routine()
    {
        while (true)
        {
            // Integer Random.Range excludes the maximum, so waits range from minTime to maxTime −
            // 1 seconds, e.g. 8 to 19.
            yield return new WaitForSeconds(Random.Range(minTime, maxTime));
            int randIndex = Random.Range(0, objects.Length);
            objects[randIndex].SetActive(false);
            // Deactivating first makes the object's OnEnable run again even if it was already
            // active.
            objects[randIndex].SetActive(true);
        }
    }
}
