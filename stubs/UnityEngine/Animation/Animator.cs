// Stands in for the Unity engine: Animator, Animation and ParticleSystem. There is no art: they keep the state the code
// sets and reads, and every clip has zero length, so what is played is over on the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "";
        int stateFrame = -1;

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        /// <summary>
        /// The layer is ignored, so the animator holds one state for all layers. A normalizedTime
        /// of 1 or more reads as finished at once; any other reads as finished from the next frame.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            stateFrame = normalizedTime >= 1f ? -1 : Time.frameCount;
        }

        public void Rebind()
        {
            parameters.Clear();
            state = "";
            stateFrame = -1;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state, Time.frameCount > stateFrame ? 1f : 0f);
        }

        /// <summary>
        /// Always empty, unlike Unity, which lists the clips of the current state.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            this.name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }
        public float length { get { return 0f; } }
        public bool IsName(string stateName) { return name == stateName || (name != null && name.EndsWith("." + stateName)); }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get { return null; } }
    }

    public struct AnimatorTransitionInfo
    {
        public float normalizedTime { get { return 0f; } }
    }

    // Hooks run by an animator's state machine; with no controller, none runs.
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public sealed class Animation : Behaviour
    {
        int playFrame = -1;
        string playing;

        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return playing != null && Time.frameCount <= playFrame; } }
        public bool Play() { return Play(clip != null ? clip.name : ""); }

        /// <summary>
        /// Returns true for any name, even one with no clip, where Unity returns false.
        /// </summary>
        public bool Play(string animation)
        {
            playing = animation;
            playFrame = Time.frameCount;
            return true;
        }

        public void Stop() { playing = null; }
    }

    public sealed class ParticleSystem : Component
    {
        int playFrame = -1;
        bool playing;

        public bool isPlaying { get { return playing && Time.frameCount <= playFrame; } }
        public bool isStopped { get { return !isPlaying; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { playing = true; playFrame = Time.frameCount; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { playing = false; }
        public void Clear() { }
    }
}
