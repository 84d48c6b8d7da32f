using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuestSystem
{
    /// <summary>
    /// Serializable so QuestManager can expose these UI references in the Inspector.
    /// </summary>
    [Serializable]
    public class QuestBriefing
    {
        public GameObject Panel;
        public GameObject TempButtons;
        public Button ButtonActiveQuest;
        public Text Briefing;
        public Text TextButton;
        public Text TextLine;
        public Image Image;
        public Image questPanelImage;
        public RectTransform AnimCircle;
    }
}
