/*
 * Keeps the campaign position for the current scene as a static singleton: a chapter index, and a
 * quest index whose setter rolls over into the next chapter. It also holds flags that the finish
 * screen and the map read.
 */
using UnityEngine;

public class CampainManager : MonoBehaviour
{
    public static CampainManager Instance;
    public bool IsACampain;

    public bool IsNextBool;

    private int _currentQuest;

    public int CurrentChapter
    {
        get { return _currentChapter; }
        set { _currentChapter = value; }
    }

    private int _currentChapter;
    public int CurrentQuest
    {
        get { return _currentQuest; }
        set
        {
            // If the new value equals the chapter's quest count, it moves to quest 0 of the next
            // chapter. For example, with 5 quests, setting 5 in chapter 0 gives chapter 1 and
            // quest 0. On the last chapter it only logs, and the old quest stays.
            if (GameData.Instance.GameDataBase.ChaptersCampain[CurrentChapter].QuestCampain.Length == value
            && GameData.Instance.GameDataBase.ChaptersCampain.Length - 1 > CurrentChapter)
            {
                CurrentChapter++;
                _currentQuest = 0;
            }
            else if (GameData.Instance.GameDataBase.ChaptersCampain[CurrentChapter].QuestCampain.Length == value
            && GameData.Instance.GameDataBase.ChaptersCampain.Length - 1 == CurrentChapter)
            {
                Debug.Log("TheEnd");
            }
            else
            {
                _currentQuest = value;
            }
        }
    }

            public bool IsRestartCompleteQuest;

    private void Awake()
    {
        Instance = this;
        IsNextBool = false;
    }

}
