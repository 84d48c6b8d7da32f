/*
 * Builds a confirmation prompt from the localized Message and the text set by AddText, so AddText
 * must run before the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanelPurchase : MonoBehaviour {
    public Text Label;
    public string Message;
    string SubMessage;

    private void OnEnable()
    {
        Label.text = string.Format("{0} {1}?", Localizator.Get(Message), SubMessage);
    }

    public void AddText(string key)
    {
        SubMessage = Localizator.Get(key);
    }
}
