// Stand-in for the Unity engine (Renderer, Collider, Rigidbody, Camera, Canvas, CanvasGroup, Animator, Animation, AudioSource, AudioListener, ReflectionProbe): plain components that hold their values.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] mats = new Material[0];
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Both getters copy only the array and share its Material objects, while Unity's materials
        /// getter gives the renderer its own material instances.
        /// </summary>
        public Material[] materials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component { }

    public class BoxCollider : Collider { }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionZ = 8,
        FreezeRotationY = 32
    }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints { get; set; }
        public bool isKinematic { get; set; }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        // Perspective projection with a 60 degree vertical field of view onto the screen (or the target texture).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            Vector3 v = Quaternion.Inverse(transform.rotation) * new Vector3(position.x - p.x, position.y - p.y, position.z - p.z);
            float w = targetTexture != null ? targetTexture.width : Screen.width;
            float h = targetTexture != null ? targetTexture.height : Screen.height;
            float f = (float)Math.Tan(30.0 * Mathf.Deg2Rad) * v.z;
            return new Vector3((v.x / (f * w / h) + 1f) * 0.5f * w, (v.y / f + 1f) * 0.5f * h, v.z);
        }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        /// <summary>
        /// Empty here; Unity rebuilds pending canvas layouts at this call.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public struct AnimatorStateInfo
    {
        private readonly string state;
        public AnimatorStateInfo(string state) { this.state = state; }
        /// <summary>
        /// Plain equality with the name last given to Play; Unity's IsName also accepts the
        /// Layer.State form.
        /// </summary>
        public bool IsName(string name) => state == name;
    }

    // No animation controller runs: parameters are kept, and the current state is the one last set by Play (e.g. by the host).
    public class Animator : Behaviour
    {
        // Kept outside the fields so that Instantiate gives the copy its own parameters.
        private static readonly ConditionalWeakTable<Animator, Dictionary<string, object>> table = new ConditionalWeakTable<Animator, Dictionary<string, object>>();
        private Dictionary<string, object> parameters => table.GetOrCreateValue(this);
        private string state;
        public float speed { get; set; } = 1f;
        public void Play(string stateName) { state = stateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
        public void SetTrigger(string name) { parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) ? (int)v : 0;
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Always true and plays nothing; Unity returns false when there is no clip to play.
        /// </summary>
        public bool Play() => true;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        /// <summary>
        /// Plays nothing here.
        /// </summary>
        public void Play() { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class ReflectionProbe : Behaviour { }
}
