/*
 * Drives a running game from typed commands. Do splits a line into a verb and one argument and
 * dispatches it: clicking an active button by name, listing visible texts and buttons, setting the
 * current car's speed and drift flag, passing the car through a named trigger, or faking touches
 * or Escape for one frame. Clicks and trigger messages are handed to Engine.Send, and every
 * command except quit ends by running Step seconds of game time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The player's touches and eyes, and what the physics engine reports during a race.
    public static class Player
    {
        /// <summary>
        /// Seconds of game time run after each command, blank lines included; quit alone skips it.
        /// </summary>
        public static float Step = 0.5f;

        /// <summary>
        /// The null check drops destroyed components; the order is whatever FindObjectsOfType
        /// returns.
        /// </summary>
        static IEnumerable<T> Active<T>() where T : Component =>
            UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().Where(c => c != null && c.gameObject.activeInHierarchy);

        public static bool Click(string name)
        {
            // NAME#N: the N-th active button of that name, in screen order
            int at = name.LastIndexOf('#'), nth = at > 0 && int.TryParse(name.Substring(at + 1), out var k) ? k : 0;
            // The suffix counts only if '#' is not the first character and the rest parses:
            // "Buy#2" gives Buy and 2, while "#2" and "Buy#x" stay whole with nth 0.
            if (nth > 0) name = name.Substring(0, at);
            // Only interactable buttons are counted, and nth 0 or 1 both take the first match.
            var button = Active<Button>().Where(b => b.gameObject.name == name && b.interactable).Skip(Math.Max(nth - 1, 0)).FirstOrDefault();
            if (button == null) return false;
            Engine.Send(button.onClick.Invoke);
            return true;
        }

        public static List<string> Screen()
        {
            // Texts come first as "name: text", then interactable buttons as "[name]", where the
            // name is what Click takes.
            var lines = Active<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.gameObject.name + ": " + t.text).ToList();
            lines.AddRange(Active<Button>().Where(b => b.interactable).Select(b => "[" + b.gameObject.name + "]"));
            return lines;
        }

        public static void Wait(float seconds) => Engine.Run(seconds);

        public static RCC_CarControllerV3 Car()
        {
            // Null means no GameManager, no current car, or a car whose object is inactive.
            var car = GameManager.Instance != null ? GameManager.Instance.CurrentCar : null;
            return car != null && car.gameObject.activeInHierarchy ? car.GetComponent<RCC_CarControllerV3>() : null;
        }

        public static bool Drive(float speed, bool drifting)
        {
            var car = Car();
            if (car == null) return false;
            car.speed = speed;
            car.driftingNow = drifting;
            return true;
        }

        // The car passes through the trigger of that name: both sides get OnTriggerEnter and OnTriggerExit.
        public static bool Checkpoint(string name)
        {
            var car = Car();
            var point = Active<Collider>().FirstOrDefault(c => c.gameObject.name == name);
            if (car == null || point == null) return false;
            var carCollider = car.GetComponent<Collider>();
            Engine.Send(() =>
            {
                // Delivery order is car enter, trigger enter, car exit, trigger exit; the trigger
                // gets the car's Collider, which is null if the car has none.
                foreach (var message in new[] { "OnTriggerEnter", "OnTriggerExit" })
                {
                    Send(car.gameObject, message, point);
                    Send(point.gameObject, message, carCollider);
                }
            });
            return true;
        }

        static void Send(GameObject target, string message, Collider other)
        {
            foreach (var m in target.GetComponents<MonoBehaviour>())
            {
                // Only a method of any visibility taking exactly one Collider is called;
                // components without one are skipped.
                var method = m.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Collider) }, null);
                if (method == null) continue;
                // Logging the handler's own exception lets the remaining components still get the
                // message.
                try { method.Invoke(m, new object[] { other }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        // One typed line, then a little game time passes; returns false on quit.
        public static bool Do(string line, Action<string> print)
        {
            // At most two parts, so the argument keeps its inner spaces: "drive 30 1" gives
            // "drive" and "30 1".
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) { Engine.Run(Step); return true; }
            if (parts[0] == "quit") return false;
            var arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "click":
                    if (!Click(arg)) print("no active button " + arg);
                    break;
                case "screen":
                    foreach (var l in Screen()) print(l);
                    break;
                case "wait":
                    Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "drive":
                    var v = arg.Split(' ');
                    // Drift is on unless the second word is "0", "false" or missing.
                    if (!Drive(float.Parse(v[0], CultureInfo.InvariantCulture), v.Length > 1 && v[1] != "0" && v[1] != "false")) print("no car");
                    break;
                case "touch":
                    // One frame with N default touches, then none again.
                    Input.touches = new Touch[int.Parse(arg)];
                    Engine.Frame();
                    Input.touches = new Touch[0];
                    break;
                case "back":
                    Input.KeysDown.Add(KeyCode.Escape);
                    Engine.Frame();
                    Input.KeysDown.Remove(KeyCode.Escape);
                    break;
                case "checkpoint":
                    if (!Checkpoint(arg)) print("no trigger " + arg);
                    break;
                default:
                    print("commands: click NAME, screen, wait SECONDS, drive SPEED DRIFT, checkpoint NAME, back, touch FINGERS, quit");
                    break;
            }
            Engine.Run(Step);
            return true;
        }
    }
}
