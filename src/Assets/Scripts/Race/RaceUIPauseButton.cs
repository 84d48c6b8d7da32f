/*
 * Opens a pause menu by instantiating a prefab under this button's parent and handing its PauseM
 * component to TraceManager, and ContinueButton destroys it again.
 */
using UnityEngine;

public class RaceUIPauseButton : MonoBehaviour
{
    public bool activeButton;
	public GameObject pauseMenu;
	private GameObject activePauseMenu;

	public void clickMyButton()
	{
		ShowSettings();
	}
	public void ContinueButton()
	{
		HideSettings();
	}
	private void ShowSettings()
	{
		// A second click while the menu is open reuses it instead of stacking another copy.
		if (activePauseMenu == null) {
			activePauseMenu = Instantiate(pauseMenu, transform.parent);
			TraceManager.Instance.Pause = activePauseMenu.GetComponent<PauseM> ();
			activePauseMenu.SetActive (true);
		}
	}
	private void HideSettings()
	{
		Destroy(activePauseMenu);
	}
    void Start ()
	{
		
	}
	void Update () {
        
    }
}
