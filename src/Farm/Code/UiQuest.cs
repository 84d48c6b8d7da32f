using UnityEngine;

namespace Farm.Code
{
    /// <summary>
    /// Holds the header object that FarmQuest creates and replaces.
    /// </summary>
    public class UiQuest
    {
        public GameObject HeaderQuest;
    }
}
