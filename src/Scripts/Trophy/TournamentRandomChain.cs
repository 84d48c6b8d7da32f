/*
 * Serializable wrapper holding the ordered quests of one chain.
 */
using System;

[Serializable]
public class TournamentRandomChain
{
    public TournamentQuest[] QuestChain;
}
