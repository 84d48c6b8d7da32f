using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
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
            SceneManager.LoadScene(Loader.PRELOAD_SCENE);
            Engine.Run(0.5f);
        }

        // A new launch starts with the game's static fields as a new process has them: the first launch's values, then
        // the type initializers run again, so a collection or object that the last run changed is made anew.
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
                foreach (var init in statics.Keys.Select(f => f.DeclaringType.TypeInitializer).Where(c => c != null).Distinct())
                {
                    var rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, typeof(Game).Module, true);
                    var il = rerun.GetILGenerator();
                    il.Emit(OpCodes.Call, init);
                    il.Emit(OpCodes.Ret);
                    rerun.Invoke(null, null);
                }
            }
        }
    }
}
