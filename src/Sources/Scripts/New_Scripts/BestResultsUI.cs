/*
 * Shows the current car's best drift, time and combo, with "-" for anything that is missing.
 * OnEnable refreshes the view each time it appears, and the static UpdateUI lets other code
 * refresh the instance that ran Awake last.
 */
using UnityEngine;
using UnityEngine.UI;

public class BestResultsUI : MonoBehaviour
{
    static BestResultsUI Instance;

    [SerializeField] private Text bestDriftValue;
    [SerializeField] private Text bestTimeValue;
    [SerializeField] private Text bestComboValue;

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        update();
    }

    public static void UpdateUI()
    {
        if (Instance != null)
        {
            Instance.update();
        }
    }

    private void update()
    {
        CarGameResults result = ProfileData.Instance.PlayerData.GetBestResult(ProfileData.CurrentCar.carId);

        if (result != null)
        {
            bestDriftValue.text = result.bestDrift.ToString();
            bestTimeValue.text = result.bestTime.ToString();

            // The combo indexes the congratulation texts, and past the last text it uses that last
            // one plus a number. With 5 texts, combo 3 shows text 3, combo 5 shows text 4 with "
            // 2", and combo 6 shows text 4 with " 3".
            if(result.bestCombo > 0)
            {
                TextStyle text = null;

                int lastCongratumationId = GameData.Instance.GameDataBase.DriftComboCongratulations.Length;

                int additional = 0;

                if(result.bestCombo < lastCongratumationId)
                {
                    text = GameData.Instance.GameDataBase.DriftComboCongratulations[result.bestCombo];
                }
                else
                {
                    text = GameData.Instance.GameDataBase.DriftComboCongratulations[lastCongratumationId - 1];
                    additional = result.bestCombo - lastCongratumationId + 1;
                }

                bestComboValue.text = Localizator.Get(text.Text) + ((additional > 0) ? " " + (additional + 1) : string.Empty);


                // An empty localized text falls back to "-".
                if (string.IsNullOrEmpty(bestComboValue.text))
                {
                    bestComboValue.text = "-";
                }
            }
            else
            {
                bestComboValue.text = "-";
            }
        }
        else
        {
            bestDriftValue.text = "-";
            bestTimeValue.text = "-";
            bestComboValue.text = "-";
        }
    }
}
