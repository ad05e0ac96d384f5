/*
 * Plays one AnimationClip on the object's Animator through a PlayableGraph, keeping the Animator
 * disabled until playback starts. Play picks a random speed between minSpeed and maxSpeed and can
 * start the clip at a random time. It can also schedule destruction at the clip's end, and for
 * non-looping clips it stops the graph shortly after the clip finishes. OnDestroy releases the
 * graph.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Animations;

public class PlayAnimClip : MonoBehaviour
{
    public bool playOnAwake = true;
    public bool destroyOnComplete = false;
    public bool randomizeStartTime = false;
    public float minSpeed = 1;
    public float maxSpeed = 1;
    public AnimationClip clip;
    Animator animator;
    public PlayableGraph playableGraph;

    void Awake()
    {
        animator = GetComponent<Animator>();
        animator.enabled = false;

        if (playOnAwake)
        {
            Play();
        }
    }

    public void Play()
    {
        animator.enabled = true;
        var playSpeed = Random.Range(minSpeed, maxSpeed);

        playableGraph = PlayableGraph.Create();
        playableGraph.SetTimeUpdateMode(DirectorUpdateMode.GameTime);
        var clipPlayable = AnimationClipPlayable.Create(playableGraph, clip);
        clipPlayable.SetSpeed(playSpeed);

        if (randomizeStartTime)
        {
            clipPlayable.SetTime(Random.Range(0, clip.length));
        }

        if (destroyOnComplete)
        {
            // Remaining duration divided by speed; e.g. a 2-second clip started at 0.5 seconds at
            // speed 1.5 is destroyed after 1 second.
            Destroy(gameObject, (float)((clip.averageDuration - clipPlayable.GetTime()) / clipPlayable.GetSpeed()));
        }

        if (!clip.isLooping)
        {
            // Adds a 0.25-second margin after the clip's length at the chosen speed.
            Invoke("StopGraph", (clip.length / playSpeed) + 0.25f);
        }

        AnimationPlayableUtilities.Play(animator, clipPlayable, playableGraph);
    }

    void StopGraph()
    {
        animator.enabled = false;
        animator.StopPlayback();
        playableGraph.Stop();
    }

    void OnDestroy()
    {
        if (playableGraph.IsValid())
        {
            playableGraph.Destroy();
        }
    }
}
