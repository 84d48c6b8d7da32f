using System.Collections;
using UnityEngine;

namespace Host
{
    // An animation clip started when its object shows and its animator is enabled: its events call the target's methods one per interval, faster with the animator's speed.
    public class Clip : MonoBehaviour
    {
        public Component target;
        public Animator animator;
        public string[] events;
        public float interval = 0.5f;

        IEnumerator Start()
        {
            while (animator != null && !animator.enabled) yield return null;
            foreach (var e in events)
            {
                for (float t = 0; t < interval; t += Time.deltaTime * (animator != null ? animator.speed : 1f)) yield return null;
                target.GetType().GetMethod(e).Invoke(target, null);
            }
        }
    }
}
