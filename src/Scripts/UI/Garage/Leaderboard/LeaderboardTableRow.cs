/*
 * Fills one leaderboard row from either of two score record types: both Initialize overloads pass
 * the same fields to _initialize, which sets the place cell, text fields, car icon and own-row
 * highlight, then shows the row. The cup sprites are loaded from Resources on first use and kept
 * in static fields that every row shares.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardTableRow : MonoBehaviour {
	[SerializeField]
	Image cup;
	[SerializeField]
	Text place;
	[SerializeField]
	Text username;
	[SerializeField]
	Text score;
	[SerializeField]
	Image carImage;
	[SerializeField]
	Text carRating;
	[SerializeField]
	Image background;

	public static RectTransform MineRow;
	static Sprite FirstPlace;
	static Sprite SecondPlace;
	static Sprite ThirdPlace;

	public void SetActive(bool active) {
		gameObject.SetActive(active);
	}

	public void Initialize(LeaderboardScoreData data, int palceNumber, bool isMine, bool drawCups = true) {
		_initialize(data.Username, data.CarRating, data.CarId, data.Score, palceNumber, isMine, drawCups);
	}

	public void Initialize(T_LeaderboardScoreData data, int palceNumber, bool isMine, bool drawCups = true) {
		_initialize(data.Username, data.CarRating, data.CarId, data.Score, palceNumber, isMine, drawCups);
	}

	void _initialize(string usernameValue, float carRatingValue, int carIdValue, int scoreValue, int palceNumber, bool isMine, bool drawCups) {
		if (drawCups) {
			// Each sprite is loaded only while its cached field is still null, so later rows reuse
			// the first load.
			if (FirstPlace == null)  {
				FirstPlace = Resources.Load<Sprite>("UI/Leaderboard/FirstPlace");
			}

			if (SecondPlace == null) {
				SecondPlace = Resources.Load<Sprite>("UI/Leaderboard/SecondPlace");
			}
				
			if (ThirdPlace == null) {
				ThirdPlace = Resources.Load<Sprite>("UI/Leaderboard/ThirdPlace");
			}

			// Places 1 to 3 hide the number and show a cup sprite instead. Any other value,
			// including 0 or a negative number, shows the number as text. With drawCups false the
			// number is always shown.
			switch (palceNumber){
				case 1:
					place.gameObject.SetActive(false);
					cup.gameObject.SetActive(true);
					cup.sprite = FirstPlace;
					break;
				case 2:
					place.gameObject.SetActive(false);
					cup.gameObject.SetActive(true);
					cup.sprite = SecondPlace;
					break;
				case 3:
					place.gameObject.SetActive(false);
					cup.gameObject.SetActive(true);
					cup.sprite = ThirdPlace;
					break;
				default:
					place.gameObject.SetActive(true);
					place.text = palceNumber.ToString();
					cup.gameObject.SetActive(false);
					break;
			}
		} else {
			place.gameObject.SetActive(true);
			place.text = palceNumber.ToString();
			cup.gameObject.SetActive(false);
		}

		username.text = usernameValue;
		// Two decimals are always shown, e.g. 3.5 becomes "3.50".
		carRating.text = carRatingValue.ToString("0.00");
		score.text = scoreValue.ToString();
		// The car id is resolved through the game database, and the car's NameId picks the icon
		// under Cars/Icons.
		Automobile car = GameData.Instance.GameDataBase.GetCarById(carIdValue);
		carImage.sprite = Resources.Load<Sprite>("Cars/Icons/" + car.NameId);
		// The own-row strip comes from the garage leaderboard when its instance exists, otherwise
		// from the tournament panel. A null override lets the Image fall back to its normal
		// sprite.
		if (LeaderboardController.Instance != null) {
			background.overrideSprite = isMine ? LeaderboardController.Instance.activeStrip : null;
		} else {
			background.overrideSprite = isMine ? TournamentLeaderboard.TournamentLeaderboardPanel.ActiveStrip : null;
		}

		gameObject.SetActive(true);
	}
}
