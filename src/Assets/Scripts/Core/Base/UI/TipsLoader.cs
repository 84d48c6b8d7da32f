/*
 * On each enable, shows a random localized tip in this object's Text; a null or empty tips list
 * leaves the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsLoader : MonoBehaviour
{
  void OnEnable()
  {
    if(
      GameData.Instance.GameDataBase.Tips != null &&
      GameData.Instance.GameDataBase.Tips.Length > 0
    ){
      int tipsIndex = Random.Range
				(0, GameData.Instance.GameDataBase.Tips.Length);

			Text text = GetComponent<Text>();
			text.text = Localizator.Get
				(GameData.Instance.GameDataBase.Tips[tipsIndex]);
    }
  }
}
