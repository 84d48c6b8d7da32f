/*
 * Tournament leaderboard screen. On enable it hides the content, shows a loading overlay and asks
 * FirebaseController for both the leaderboards and the player's tournament data; a null reply to
 * either closes the panel. Leaderboard data fills every league view and then scrolls to the
 * player's row, while the player's info panel waits in a coroutine until leaderboard data has
 * arrived, since it needs that data's league rewards, and only then reveals the content and hides
 * the overlay. While open, the shared top panel is hidden and the previous-car canvas stops
 * overriding sorting; disabling restores both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using VoxelCarNitroRacing3D;

namespace TournamentLeaderboard{
	public class TournamentLeaderboardPanel:MonoBehaviour{
		/// <summary>
		/// Refreshed from the inspector sprite on every enable so other code can read it
		/// statically.
		/// </summary>
		public static Sprite ActiveStrip;

		[SerializeField]
		private LeagueTitle[] leaguesViews;

		[SerializeField]
		private GameObject leaderboardContainer;
		[SerializeField]
		private Sprite activeStrip;
		[SerializeField]
		private Text seasonTitleField;
		[SerializeField]
		private Text seasonTimerField;
		[SerializeField]
		private Text leagueField;
		[SerializeField]
		private Image leagueCupImage;
		[SerializeField]
		private Text myLeaguePoints;
		[SerializeField]
		private RewardView[] myRewardsViews;

		private TournamentLeaderboards data;

		void OnEnable(){
			ActiveStrip = activeStrip;

			Debug.Log("Start leaderboard loading");
			leaderboardContainer.SetActive(false);
			LoadingOverlay.Show();

			// The replies may arrive in either order; initializeMyInfoPanel waits for the
			// leaderboard one.
			FirebaseController.GetTournamentLeaderboards(onLoadLeaderboard);
			FirebaseController.GetTournamentData(onLoadTournamentData);

			if(UIPanelController.Instance != null){
				UIPanelController.Instance.TopPanel.gameObject.SetActive(false);
				UIPanelController.Instance.PrevCar.transform.parent.GetComponent<Canvas>().overrideSorting = false;
			}
		}

		void OnDisable(){
			if(UIPanelController.Instance != null){
				UIPanelController.Instance.TopPanel.gameObject.SetActive(true);
				UIPanelController.Instance.PrevCar.transform.parent.GetComponent<Canvas>().overrideSorting = true;
			}
		}

		public void onClick_back(){
			gameObject.SetActive(false);
		}

		private void onLoadTournamentData(TournamentCompleteGameResponse res){
			if(res == null){
				onClick_back();
				return;
			}
			StartCoroutine(initializeMyInfoPanel(res));
		}
		private IEnumerator initializeMyInfoPanel(TournamentCompleteGameResponse res){
			// Polls each frame until onLoadLeaderboard stores data; disabling the panel stops this
			// coroutine.
			while(data == null){
				yield return null;
			}

			leagueField.text = Localizator.Get("league_" + res.league);
			myLeaguePoints.text = res.score.ToString();
			// Uses the same slot mapping as RewardsContainer: money SubIndex 0 in slot 1, SubIndex
			// 1 in slot 0, detail in slot 2.
			Reward[] myRewards = data.GetLeagueRewards(res.league);
			if(myRewards != null){
				foreach(RewardView rw in myRewardsViews){
					rw.icon.transform.parent.gameObject.SetActive(false);
				}
				foreach(Reward rw in myRewards){
					if(rw.Type == GiftType.Money && rw.SubIndex == 0){
						myRewardsViews[1].textField.text = rw.Value.ToString();
						myRewardsViews[1].icon.transform.parent.gameObject.SetActive(true);
					} else if(rw.Type == GiftType.Money && rw.SubIndex == 1){
						myRewardsViews[0].textField.text = rw.Value.ToString();
						myRewardsViews[0].icon.transform.parent.gameObject.SetActive(true);
					} else if(rw.Type == GiftType.Detail){
						myRewardsViews[2].textField.text = rw.Value.ToString();
						myRewardsViews[2].icon.sprite = rw.GetDetailCarIcon();
						myRewardsViews[2].icon.transform.parent.gameObject.SetActive(true);
					}
				}
			}

			// Cup, timer and season title are filled only when both tournament singletons exist;
			// otherwise they keep their earlier text.
			if(TournamentController.Instance != null && TournamentManager.Instance != null){
				leagueCupImage.sprite = TournamentController.Instance.AddCup(res.league);
				seasonTimerField.text = TournamentController.GetEndSeasonTime();
				// The season shows one-based, e.g. currentSeason 0 displays as 1.
				seasonTitleField.text = string.Format(Localizator.Get("season_number") + ":" + Localizator.Get("season_name"), res.currentSeason + 1);
			}

			// Runs only after both replies, so the content never appears half filled.
			leaderboardContainer.SetActive(true);
			LoadingOverlay.Hide();
		}

		private void onLoadLeaderboard(TournamentLeaderboards data){
			// Stored before the null check; a null value keeps the info coroutine waiting until
			// the panel closes.
			this.data = data;

			if(data == null){
				Debug.LogError("Leaderboard data is null");
				onClick_back();
				return;
			}

			Debug.Log("Start leaderboard initialization");
			T_LeaderboardScoreData[] rows = null;
			int startPlace = 0;
			Reward[] rewards = null;
			// Cleared so a row from an earlier opening is not scrolled to when the player is in no
			// league.
			LeaderboardTableRow.MineRow = null;
			foreach(LeagueTitle lt in leaguesViews){
				// Reset per view, so league 13, which sets no start place, numbers its rows from
				// 1.
				startPlace = 0;
				switch(lt.leagueId){
				// League n takes its start place from counters.l(n+1), so its first row is that
				// count plus one.
				case 1:
					rows = data.league1;
					startPlace = data.counters.l2;
					rewards = data.rewards.league1;
					break;
				case 2:
					rows = data.league2;
					startPlace = data.counters.l3;
					rewards = data.rewards.league2;
					break;
				case 3:
					rows = data.league3;
					startPlace = data.counters.l4;
					rewards = data.rewards.league3;
					break;
				case 4:
					rows = data.league4;
					startPlace = data.counters.l5;
					rewards = data.rewards.league4;
					break;
				case 5:
					rows = data.league5;
					startPlace = data.counters.l6;
					rewards = data.rewards.league5;
					break;
				case 6:
					rows = data.league6;
					startPlace = data.counters.l7;
					rewards = data.rewards.league6;
					break;
				case 7:
					rows = data.league7;
					startPlace = data.counters.l8;
					rewards = data.rewards.league7;
					break;
				case 8:
					rows = data.league8;
					startPlace = data.counters.l9;
					rewards = data.rewards.league8;
					break;
				case 9:
					rows = data.league9;
					startPlace = data.counters.l10;
					rewards = data.rewards.league9;
					break;
				// Fixed offsets: bottom of league 10 starts at place 51, top50 at 11, top10 at 2.
				case 10:	//league10_bottom
					rows = data.league10_bottom;
					startPlace = 50;
					rewards = data.rewards.league10;
					break;
				case 11:	//top50
					rows = data.top50;
					startPlace = 10;
					rewards = data.rewards.top50;
					break;
				case 12:	//top10
					rows = data.top10;
					startPlace = 1;
					rewards = data.rewards.top10;
					break;
				case 13:	//top1
					rows = data.top1;
					rewards = data.rewards.top1;
					break;
				}
				lt.Initialize(rows, startPlace, rewards);
			}

			// Scrolling happens after every league view has been laid out.
			StartCoroutine(updateScroll());
		}

		/// <summary>
		/// Waits half a second for layouts to settle, then turns the player's row offset into a
		/// ScrollRect normalized position, where 1 is the top.
		/// </summary>
		private IEnumerator updateScroll(){
			yield return new WaitForSeconds(0.5f);
			if(LeaderboardTableRow.MineRow != null){
				RectTransform mine = LeaderboardTableRow.MineRow;
				float mineOwnPos = mine.anchoredPosition.y;
				float containerPos = (mine.parent as RectTransform).anchoredPosition.y;
				ScrollRect scroll = mine.GetComponentInParent<ScrollRect>();
				float scrollSize = (scroll.transform as RectTransform).rect.height;
				float maxScrollSize = (mine.parent.parent as RectTransform).sizeDelta.y - scrollSize;
				// Offset of the row from the content top, less half the viewport to centre it: row
				// at -300 in a block at -200 with a 400 viewport gives 300; with a 1400-high
				// grandparent the max scroll is 1000, so the result is 1 - 0.3 = 0.7.
				float normalizedPos = Mathf.Abs(mineOwnPos) + Mathf.Abs(containerPos) - scrollSize / 2f;
				float result = Mathf.Clamp01(1 - normalizedPos / maxScrollSize);
				// Values within 0.05 of either end snap to that end.
				if(result > 0.95f){
					result = 1;
				}
				if(result < 0.05f){
					result = 0;
				}
				StartCoroutine(scrollTo(scroll, result));
			}
		}

		/// <summary>
		/// Eases from the current position to pos over 16 frames (i from 0 to 15), reaching pos
		/// exactly on the last.
		/// </summary>
		private IEnumerator scrollTo(ScrollRect scroll, float pos){
			float startV = scroll.verticalNormalizedPosition;
			int steps = 15;
			for(int i = 0; i <= steps; i++){
				float lerpVal = (float)i / (float)steps;
				scroll.verticalNormalizedPosition = Mathf.Lerp(startV, pos, lerpVal);
				yield return null;
			}
		}
	}
}
