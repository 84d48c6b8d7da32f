/*
 * Checks the in-race helpers in two cases. In a drift race from the garage, the speed bar changes
 * colour once the car moves fast, and the minimap follows the car's position and heading. In the
 * tutorial race there is no minimap, and only the first finish effect is lit.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RaceHelperTests : GameTest
{
    [Fact]
    public void MapSpeedBarAndComboFollowThePlayersCarInADriftRace()
    {
        StartInGarage();
        Press("Go", "Single", "Drift", "Track1");
        Until(() => Host.Player.Car() != null);
        Engine.Run(1f);
        Assert.Contains("Letter3: e", Host.Player.Screen());
        var bar = GameObject.Find("SpeedBar").GetComponent<Image>();
        var still = bar.color;

        var car = GameManager.Instance.CurrentCar.transform;
        Assert.True(Host.Player.Checkpoint("Checkpoint0"));
        // The car is placed and turned to 90 degrees before driving. The map offset and the
        // container's 90-degree z rotation below follow from this pose.
        car.position = new Vector3(100f, 0f, -50f);
        car.eulerAngles = new Vector3(0f, 90f, 0f);
        Host.Player.Drive(80f, true);
        Assert.True(Host.Player.Checkpoint("Checkpoint1"));
        Engine.Run(3f);

        Assert.NotEqual(still, bar.color);
        var map = ((RectTransform)GameObject.Find("Map").transform).anchoredPosition;
        Assert.InRange(map.x, -17f, -16f);
        Assert.InRange(map.y, 12f, 12.5f);
        Assert.Equal(90f, GameObject.Find("Container").transform.eulerAngles.z);
    }

    [Fact]
    public void TutorialRaceLightsItsFinishAndHasNoMap()
    {
        Host.Game.Start();
        // The tutorial screens are clicked through with Next, half a second apart, until no Next
        // is left.
        Until(() => Host.Player.Click("Next"));
        while (Host.Player.Click("Next")) Engine.Run(0.5f);

        Assert.Null(GameObject.Find("MiniMap"));
        var finish = Object.FindObjectOfType<ParticleTraceManager>().ParticleFinish;
        Assert.True(finish[0].activeSelf);
        Assert.False(finish[1].activeSelf);
    }
}
