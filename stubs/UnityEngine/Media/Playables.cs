// Stand-in for UnityEngine.Playables (PlayableGraph, Playable, PlayableExtensions, AnimationPlayableUtilities)
// and UnityEngine.Animations.AnimationClipPlayable (Unity engine; not rebuilt). A graph plays one clip on an
// animator; the animator advances the clip's time on the frame clock while the graph is valid and playing.
using System.Collections.Generic;
using UnityEngine.Animations;

namespace UnityEngine.Playables
{
    /// <summary>
    /// Only GameTime is defined here, whereas Unity's enum also has DSPClock, UnscaledGameTime and
    /// Manual.
    /// </summary>
    public enum DirectorUpdateMode
    {
        GameTime = 1
    }

    internal sealed class PlayableNode
    {
        public GraphData graph;
        public AnimationClip clip;
        public double time;
        public double speed = 1.0;
    }

    internal sealed class GraphData
    {
        public bool valid = true;
        public bool playing;
        public DirectorUpdateMode mode = DirectorUpdateMode.GameTime;
        public List<PlayableNode> nodes = new List<PlayableNode>();
        public PlayableNode root;
        public Animator output;
    }

    public interface IPlayable
    {
        internal PlayableNode Node { get; }
    }

    public struct Playable : IPlayable
    {
        internal PlayableNode node;

        PlayableNode IPlayable.Node => node;
    }

    public struct PlayableGraph
    {
        internal GraphData data;

        public static PlayableGraph Create()
        {
            return new PlayableGraph { data = new GraphData() };
        }

        public bool IsValid()
        {
            return data != null && data.valid;
        }

        GraphData Live()
        {
            if (!IsValid())
            {
                throw new System.InvalidOperationException("This PlayableGraph is invalid (not created or destroyed).");
            }
            return data;
        }

        public void Destroy()
        {
            GraphData g = Live();
            g.valid = false;
            g.playing = false;
            if (g.output != null)
            {
                g.output.DetachGraph(g);
            }
        }

        public void Stop()
        {
            Live().playing = false;
        }

        /// <summary>
        /// Here this only checks that the graph is live and applies nothing to the animator,
        /// whereas Unity's Evaluate applies the graph's current state to its outputs at once.
        /// </summary>
        public void Evaluate()
        {
            // Evaluates the graph at its current time; the clip's time advances only on the frame clock.
            Live();
        }

        public void SetTimeUpdateMode(DirectorUpdateMode value)
        {
            Live().mode = value;
        }

        /// <summary>
        /// This is internal here and reached only through AnimationPlayableUtilities.Play, whereas
        /// Unity's PlayableGraph.Play is public.
        /// </summary>
        internal void Play()
        {
            Live().playing = true;
        }
    }

    public static class PlayableExtensions
    {
        static PlayableNode Node<U>(U playable) where U : struct, IPlayable
        {
            PlayableNode n = playable.Node;
            if (n == null || !n.graph.valid)
            {
                throw new System.InvalidOperationException("This Playable is invalid.");
            }
            return n;
        }

        public static double GetSpeed<U>(this U playable) where U : struct, IPlayable => Node(playable).speed;

        public static double GetTime<U>(this U playable) where U : struct, IPlayable => Node(playable).time;

        public static void SetSpeed<U>(this U playable, double value) where U : struct, IPlayable
        {
            Node(playable).speed = value;
        }

        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable
        {
            Node(playable).time = value;
        }
    }

    public static class AnimationPlayableUtilities
    {
        public static void Play(Animator animator, Playable playable, PlayableGraph graph)
        {
            GraphData g = graph.data;
            if (g == null || !g.valid || animator == null)
            {
                return;
            }
            g.output = animator;
            g.root = playable.node;
            animator.AttachGraph(g);
            graph.Play();
        }

        public static AnimationClipPlayable PlayClip(Animator animator, AnimationClip clip, out PlayableGraph graph)
        {
            graph = PlayableGraph.Create();
            AnimationClipPlayable p = AnimationClipPlayable.Create(graph, clip);
            Play(animator, p, graph);
            return p;
        }
    }
}

namespace UnityEngine.Animations
{
    using UnityEngine.Playables;

    public struct AnimationClipPlayable : IPlayable
    {
        internal PlayableNode node;

        PlayableNode IPlayable.Node => node;

        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip)
        {
            var n = new PlayableNode { graph = graph.data, clip = clip };
            graph.data.nodes.Add(n);
            return new AnimationClipPlayable { node = n };
        }

        public static implicit operator Playable(AnimationClipPlayable playable)
        {
            return new Playable { node = playable.node };
        }
    }
}
