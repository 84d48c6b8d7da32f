/*
 * Shows the player's name, level, experience bar, silver and gold, and refreshes them whenever
 * PlayerData raises onDataUpdated. It subscribes in Awake, so ProfileData.Instance and its
 * PlayerData must already exist by then, and it unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class Profile_UI : MonoBehaviour {

    public static Profile_UI Instance;

    public Text PlayerName;
    public Image PlayerPhoto;
    public Text PlayerLevel;
    public Text PlayerEXP;
    public Slider EXP_Line;


    public Text PlayerSilver;
    public Text PlayerGold;

    private void Awake() {
        Instance = this;
        ProfileData.Instance.PlayerData.onDataUpdated += onPlayerDataUpdated;
    }

    void Start() {
        onPlayerDataUpdated();
        PlayerName.text = ProfileData.Instance.PlayerData.PlayerName;
    }

    void OnDestroy() {
        ProfileData.Instance.PlayerData.onDataUpdated -= onPlayerDataUpdated;
    }

    public void onPlayerDataUpdated() {
        Debug.Log("Profile ui updated");
        // PlayerLevel is zero-based: the displayed level is PlayerLevel + 1, and the experience
        // target comes from the next entry in Levels. At the last level, the bar shows current
        // experience over itself and appears full.
        if (ProfileData.Instance.PlayerData.PlayerLevel + 1 < GameData.Instance.GameDataBase.Levels.Count) {
            PlayerEXP.text = string.Format("{0}/{1}", ProfileData.Instance.PlayerData.PlayerExp, GameData.Instance.GameDataBase.Levels[ProfileData.Instance.PlayerData.PlayerLevel + 1].ExpToLevel);
            if (EXP_Line.maxValue != GameData.Instance.GameDataBase.Levels[ProfileData.Instance.PlayerData.PlayerLevel + 1].ExpToLevel) {
                EXP_Line.maxValue = GameData.Instance.GameDataBase.Levels[ProfileData.Instance.PlayerData.PlayerLevel + 1].ExpToLevel;
            }
            if (EXP_Line.value != ProfileData.Instance.PlayerData.PlayerExp) {
                EXP_Line.value = ProfileData.Instance.PlayerData.PlayerExp;
            }
        } else {
            PlayerEXP.text = string.Format("{0}/{1}", ProfileData.Instance.PlayerData.PlayerExp, ProfileData.Instance.PlayerData.PlayerExp);
            EXP_Line.maxValue = ProfileData.Instance.PlayerData.PlayerExp;
            EXP_Line.value = ProfileData.Instance.PlayerData.PlayerExp;
        }
        if (PlayerLevel.text != (ProfileData.Instance.PlayerData.PlayerLevel + 1).ToString()) {
            PlayerLevel.text = (ProfileData.Instance.PlayerData.PlayerLevel + 1).ToString();
        }
        if (PlayerSilver.text != ProfileData.Instance.PlayerData.PlayerSilver.ToString()) {
            // The custom format groups digits by three with spaces, so 1234567 becomes "1 234
            // 567". Zero is written as "0" directly, because the # placeholders print no digit for
            // it.
            PlayerSilver.text = ProfileData.Instance.PlayerData.PlayerSilver == 0 ? "0" : string.Format("{0:### ### ###}", ProfileData.Instance.PlayerData.PlayerSilver);
        }
        // Gold uses the same grouping and the same zero rule as silver.
        if (PlayerGold.text != ProfileData.Instance.PlayerData.PlayerGold.ToString()) {
            PlayerGold.text = ProfileData.Instance.PlayerData.PlayerGold == 0 ? "0" : string.Format("{0:### ### ###}", ProfileData.Instance.PlayerData.PlayerGold);
        }
    }
}
