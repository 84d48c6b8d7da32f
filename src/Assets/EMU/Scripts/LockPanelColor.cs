/*
 * Tints the listed UI graphics with disabledColor while enabled and sets them to white on disable,
 * skipping null entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockPanelColor : MonoBehaviour
{
	[SerializeField] private Graphic [] graphicsToSwitchColor;
	/// <summary>
	/// Disabling restores white, not each graphic's earlier colour.
	/// </summary>
	[SerializeField] private Color disabledColor = new Color(0.7f, 0.7f, 0.7f);

	private void OnEnable ()
	{
		foreach (var graphics in this.graphicsToSwitchColor)
		{
			if(graphics != null) 
				graphics.color = this.disabledColor;
		}
	}
	
	private void OnDisable ()
	{
		foreach (var graphics in this.graphicsToSwitchColor)
		{
			if (graphics != null)
				graphics.color = Color.white;
		}
	}
}
