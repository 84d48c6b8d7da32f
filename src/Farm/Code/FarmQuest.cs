/*
 * Holds one farm quest's state and header UI. Initialize resets the state to Available. Create
 * replaces any earlier header with a new instance of the UI/Quest[Farm] resource, parented under
 * this object. Complete grants the given rewards and marks the quest Unavailable.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace Farm.Code
{
    public class FarmQuest : MonoBehaviour
    {
        public StateQuest State;

        private UiQuest _quest;

        /// <summary>
        /// The arguments are ignored.
        /// </summary>
        public void Initialize(params object[] initializeObjects)
        {
            State = StateQuest.Available;
        }

        public void Create()
        {
            // Destroying the earlier header keeps repeated Create calls, one for each enable, from
            // stacking copies.
            if (_quest != null)
                Object.Destroy(_quest.HeaderQuest);

            _quest = new UiQuest
            {
                HeaderQuest = Object.Instantiate(Resources.Load<GameObject>("UI/Quest[Farm]"))
            };
            _quest.HeaderQuest.transform.SetParent(transform);
        }

        public void Complete(params Reward[] rewards)
        {
            foreach (var reward in rewards)
                reward.TakeReward(MoneySource.Unknown);

            State = StateQuest.Unavailable;
        }
    }
}
