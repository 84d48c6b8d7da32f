/*
 * Each time the object is enabled, it initializes every assigned FarmQuest and builds that quest's
 * UI according to its state. Available and InProgress quests are created, and Complete quests are
 * created and then completed with no rewards. FarmQuest.Initialize as shown always sets Available,
 * so only the create path runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Farm.Code
{
    public class FarmController : MonoBehaviour
    {
        public FarmQuest[] DummyQuests;
        public Dictionary<int, bool> SpawnedQuests;

        private void OnEnable()
        {
            Initialize();
        }

        private void Initialize()
        {
            foreach (var quest in DummyQuests)
            {
                quest.Initialize();

                // A quest in any other state, such as Unavailable, gets no UI here.
                switch (quest.State)
                {
                    case StateQuest.Available:
                        quest.Create();
                        break;
                    case StateQuest.InProgress:
                        quest.Create();
                        break;
                    case StateQuest.Complete:
                        quest.Create();
                        quest.Complete();
                        break;
                }
            }
        }
    }
}
