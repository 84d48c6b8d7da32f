/*
 * Header and row block for one league in the tournament leaderboard. Initialize fills the row
 * views in reverse order of the incoming data, numbers them from startPlace, marks the player's
 * own row, sets the localized league name, hands rewards to the collapsible rewards container and
 * re-stacks the rows' layout. Clicking toggles the rewards, flips the triangle arrow and re-stacks
 * the enclosing layout.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TournamentLeaderboard{
	public class LeagueTitle:MonoBehaviour{
		[SerializeField]
		private Text leagueTitle;
		[SerializeField]
		private RewardsContainer rewardsContainer;
		[SerializeField]
		private LeaderboardTableRow[] rows;
		[SerializeField]
		public int leagueId;
		[SerializeField]
		private RectTransform triangle;

		private CustomLayoutImproved parentLayout;
		private CustomLayoutImproved bodyLayout;


		void Awake(){
			parentLayout = transform.parent.GetComponentInParent<CustomLayoutImproved>();
			// Requires at least one row; their shared parent is expected to carry the row layout.
			bodyLayout = rows[0].transform.parent.GetComponent<CustomLayoutImproved>();
			
			if(rewardsContainer != null){
				// Rewards start collapsed, so the arrow starts flipped (-1 on y).
				rewardsContainer.gameObject.SetActive(false);
				triangle.localScale = new Vector3(1, rewardsContainer.gameObject.activeInHierarchy ? 1 : -1, 1);
			}
		}

		public void onClick(){
			rewardsContainer.gameObject.SetActive(!rewardsContainer.gameObject.activeInHierarchy);
			triangle.localScale = new Vector3(1, rewardsContainer.gameObject.activeInHierarchy ? 1 : -1, 1);
			if(parentLayout != null){
				parentLayout.Recalculate();
			}
		}

		public void Initialize(T_LeaderboardScoreData[] dataRows, int startPlace, Reward[] rewards){
			for(int i = 0; i < rows.Length; i++){
				// Row i shows entry Length - 1 - i at place i + 1 + startPlace: with 3 entries row
				// 0 shows entry 2, and rows from 3 on get a negative index and are hidden.
				int ind = dataRows != null ? dataRows.Length - i - 1 : 0;
				if(dataRows != null && ind < dataRows.Length && ind >= 0){
					rows[i].SetActive(true);
					bool isMine = FirebaseController.PlayerID == dataRows[ind].playerId;
					rows[i].Initialize(dataRows[ind], i + 1 + startPlace, isMine, false);
					if(isMine){
						// Recorded globally so the panel can later scroll to the player's row.
						LeaderboardTableRow.MineRow = rows[i].transform as RectTransform;
					}
				} else {
					rows[i].SetActive(false);
				}
			}
			leagueTitle.text = Localizator.Get("league_" + leagueId);
			rewardsContainer.Initialize(rewards);
			if(bodyLayout != null){
				bodyLayout.Recalculate();
			}
		}
	}
}
