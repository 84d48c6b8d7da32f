/*
 * Holds a league's rewards and shows them each time the container is enabled; Initialize only
 * stores them. Every slot is hidden first, then money with SubIndex 0 goes to slot 1, money with
 * SubIndex 1 to slot 0, and detail rewards to slot 2 with their icon. Later rewards of the same
 * kind overwrite earlier ones.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TournamentLeaderboard{
	public class RewardsContainer:MonoBehaviour{
		[SerializeField]
		private RewardView[] rewardViews;

		private Reward[] rewards;

		public void Initialize(Reward[] rewards){
			this.rewards = rewards;
		}

		public void OnEnable(){
			if(rewards != null){
				foreach(RewardView rw in rewardViews){
					rw.icon.transform.parent.gameObject.SetActive(false);
				}
				foreach(Reward rw in rewards){
					if(rw.Type == GiftType.Money && rw.SubIndex == 0){
						rewardViews[1].textField.text = rw.Value.ToString();
						rewardViews[1].icon.transform.parent.gameObject.SetActive(true);
					} else if(rw.Type == GiftType.Money && rw.SubIndex == 1){
						rewardViews[0].textField.text = rw.Value.ToString();
						rewardViews[0].icon.transform.parent.gameObject.SetActive(true);
					} else if(rw.Type == GiftType.Detail){
						rewardViews[2].textField.text = rw.Value.ToString();
						rewardViews[2].icon.sprite = rw.GetDetailCarIcon();
						rewardViews[2].icon.transform.parent.gameObject.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Inspector-editable pair; the icon's parent is the object shown or hidden.
	/// </summary>
	[Serializable]
	public class RewardView{
		public Text textField;
		public Image icon;
	}
}
