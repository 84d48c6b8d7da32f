/*
 * A one-time reward bundle keyed by id. ApplyData grants every reward and then writes a
 * PlayerPrefs marker, which IsAlreadyTaken checks by key presence.
 */
using UnityEngine;

public class UserDynamicData
{
    public int id;
    public Reward[] Rewards;

    public UserDynamicData()
    {
    }

    public bool IsAlreadyTaken()
    {
        return PlayerPrefs.HasKey("user_dynamic_data_" + this.id);
    }

    public void ApplyData()
    {
        // With no rewards the marker is not written, so IsAlreadyTaken stays false. ApplyData does
        // not check the marker itself.
        if (this.Rewards == null)
        {
            return;
        }
        foreach (Reward reward in this.Rewards)
        {
            reward.TakeReward(MoneySource.Unknown);
        }
        PlayerPrefs.SetString("user_dynamic_data_" + this.id, "taken");
    }
}
