/*
 * Saved campaign progress mirrors the chapter and quest layout. ApplyRewarded[c] marks cup c's
 * rewards as already granted.
 */
using System;

[Serializable]
public class CampainProgress
{
    public ProfileChapterData[] Chapters;
}

[Serializable]
public class ProfileChapterData
{
    public ProfileQuestData[] QuestData;
}

[Serializable]
public class ProfileQuestData
{
    public bool[] ApplyRewarded;
}
