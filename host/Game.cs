using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    // What Unity does at launch: the first scene is loaded and frames run.
    public static class Game
    {
        static Dictionary<FieldInfo, object> statics;

        public static void Start()
        {
            ResetStatics();
            GameFunctionsServer.Register();
            Scenes.Register();
            Prefabs.Register();
            if (Player.Loop == null) Engine.FrameUpdated += () => Player.Loop = TaskScheduler.Current;
            SceneManager.LoadScene(Loader.PRELOAD_SCENE);
            Engine.Run(0.5f);
        }

        // A new launch starts with the game's static fields as a new process has them.
        static void ResetStatics()
        {
            var fields = typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly);
            if (statics == null)
            {
                statics = new Dictionary<FieldInfo, object>();
                foreach (var f in fields)
                {
                    RuntimeHelpers.RunClassConstructor(f.DeclaringType.TypeHandle);
                    statics[f] = f.GetValue(null);
                }
            }
            else
            {
                foreach (var f in statics) f.Key.SetValue(null, f.Value);
            }
        }
    }
}
