/*
 * Adds GameData to a bare GameManager object and checks the database lookups. The store order must
 * match the sorted cars, and cars, traces and chests must be found by their keys. An unknown car
 * id gives null.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameDataTests : GameTest
{
    [Fact]
    public void GameDatabaseLoadsAndAnswersTheGarageLookups()
    {
        new GameObject("GameManager").AddComponent<GameData>();
        var db = GameData.Instance.GameDataBase;

        Assert.Equal(db.AutostoreOrder, db.SortedAutomobiles.Select(a => a.Id));
        foreach (int id in new[] { 1, 2, 34, db.FirstCarId })
            Assert.Equal(id, db.GetCarById(id).Id);
        Assert.Equal("Nissan_370Z", db.GetCarById(1).NameId);
        Assert.Null(db.GetCarById(-1));
        Assert.Equal(db.DefaultTraceId, db.GetTraceById(db.DefaultTraceId).Id);
        Assert.NotEmpty(db.Levels[0].Reward);
        foreach (ChestType type in new[] { ChestType.General, ChestType.Premium })
            Assert.Equal(type, db.GetChestByType(type).Type);
    }
}
