/*
 * Keeps the first child active only while the menu screen is the level selector.
 */
using UnityEngine;

public class LevelSelectorView: MonoBehaviour
{
    void OnGUI()
    {
		if (GlobalModel.getInstance().menuModel.screen == MenuModel.Screen.LevelSelector)
		{
			transform.GetChild(0).gameObject.SetActive(true);
		}
		else
		{
			transform.GetChild(0).gameObject.SetActive(false);
		}
    }
    
}
