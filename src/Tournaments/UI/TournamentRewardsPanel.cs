/*
 * Popup listing rewards granted to the player. The first instance to wake in a run asks
 * FirebaseController for the user's dynamic data, and any rewards found go through the static
 * Show, which fills the slots and activates the panel. Start hides the panel and stretches it over
 * its parent's anchors. Text and image slots are paired by index.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelCarNitroRacing3D;

public class TournamentRewardsPanel:MonoBehaviour{
	public static TournamentRewardsPanel Instance;

	[SerializeField]
	private Text[] textValueField;
	[SerializeField]
	private Image[] imageValueField;

	/// <summary>
	/// Static, so the dynamic-data check runs once per run even if the panel is recreated.
	/// </summary>
	private static bool alreadyChecked = false;

	void Awake(){
		Instance = this;
		if(!alreadyChecked){
			FirebaseController.CheckDynamicData(onChecked);
			alreadyChecked = true;
		}
	}

	private void onChecked(UserDynamicData data){
		if(data != null && data.Rewards != null){
			Show(data.Rewards);
		}
	}

	void Start(){
		hide();
		RectTransform rt = transform as RectTransform;
		// Zero offsets make the rect exactly fill its anchors.
		rt.offsetMax = rt.offsetMin = Vector3.zero;
	}

	public void hide(){
		gameObject.SetActive(false);
	}

	public void show(){
		gameObject.SetActive(true);
	}

	private void initialize(Reward[] rewards){
		if(rewards == null){
			hide();
			return;
		}
		for(int i = 0; i < textValueField.Length; i++){
			// Slots past the end of rewards, or with null entries, are hidden; rewards beyond the
			// slot count are not shown.
			Reward reward = i < rewards.Length ? rewards[i] : null;
			if(reward == null){
				textValueField[i].transform.parent.gameObject.SetActive(false);
				continue;
			}
			textValueField[i].transform.parent.gameObject.SetActive(true);
			switch(reward.Type){
			case GiftType.Money:
				textValueField[i].text = reward.Value.ToString();
				imageValueField[i].sprite = reward.GetHighQualityIcon();
				break;
			case GiftType.Car:
				// A car value of 0 shows the permanent text; any other value fills the rent
				// format.
				if(reward.Value == 0){
					textValueField[i].text = Localizator.Get("daily_forever");
				} else {
					textValueField[i].text = string.Format(Localizator.Get("rent_current"), reward.Value);
				}
				Automobile car = GameData.Instance.GameDataBase.GetCarById(reward.SubIndex);
				if(car != null){
					imageValueField[i].sprite = reward.GetHighQualityIcon();
				} else {
					// A car reward whose SubIndex matches no known car hides its slot.
					textValueField[i].transform.parent.gameObject.SetActive(false);
				}
				break;
			// Reward types other than money and car hide their slot.
			default:
				textValueField[i].transform.parent.gameObject.SetActive(false);
				break;
			}
		}
	}

	public static void Show(Reward[] rewards){
		if(Instance != null){
			Instance.initialize(rewards);
			Instance.show();
		}
	}

	public static void Hide(){
		if(Instance != null){
			Instance.hide();
		}
	}

	public void onClick_yes(){
		hide();
	}

	void OnDestroy(){
		// Clears the static reference so Show and Hide do nothing once the panel is gone.
		Instance = null;
	}
}
