/*
 * Clicking a thumbnail selects its level, and a click on the level already selected also launches
 * it, because the check runs before the selection changes.
 */
using UnityEngine;

public class LevelThumbnailCheckClick : MonoBehaviour
{
    public void OnMouseDown() 
	{
        LSLevel lslevel = gameObject.GetComponentInParent<LSLevel>();
        bool waspreviouslyselected = LevelDisplayArea.instance.GetCurrentLSLevelSelected() == lslevel;
        LevelDisplayArea.instance.GotSelected(lslevel);
        if (waspreviouslyselected)
		{
			LevelDisplayArea.instance.LaunchWithSelectedLevel();
		}
    }
}
