/*
 * Builds the level selection screen. Awake groups the available levels into one LevelFilter per
 * category and spawns a vertically stacked row for each. It then selects either the level already
 * chosen in the menu model or a level from the last row. GotSelected moves the indicator, stores
 * the selection statically and sets the scroll target that Update eases toward. While the level
 * selector is shown, Update reads throttled navigation input and hands launches to the level
 * selector controller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelDisplayArea : MonoBehaviour {

    public GameObject levelThumbnailPrefab;
    public GameObject levelRowPrefab;
    public GameObject levelSelectionIndicator;
    public UnityEngine.UI.Text levelSelectionText;
    /// <summary>
    /// Y the area scrolls toward, taken from the selected row's negated local y.
    /// </summary>
    private float targetY;
    /// <summary>
    /// Time.time before which navigation input is ignored, so a held axis moves one entry per pause
    /// rather than one per frame.
    /// </summary>
    private float readyForInput;
    private List<Level> listOfLevels = new List<Level>();

    private LSLevelRow selectedLevelRow;
    /// <summary>
    /// Static, so the selection outlives this instance and is read by GetCurrentLSLevelSelected and
    /// LaunchWithSelectedLevel.
    /// </summary>
    private static Level currentLevelSelected;
    private static LSLevel currentLSLevelSelected;

    public static LevelDisplayArea instance = null;

    private List<LevelFilter> listOfFilters = new List<LevelFilter>();

    private void Awake() {
        instance = this;

        foreach (Level l in ResourceLoaderUtils.ListAvailableLevels().Values) {
            listOfLevels.Add(l);
        }

		List<LevelCategory> levelCategories = ResourceLoaderUtils.ListAvailableLevelCategories ();
        foreach(LevelCategory lc in levelCategories) {
            List<Level> filteredList = new List<Level>();

            // Levels follow the category's id order, not load order; unmatched ids are skipped and
            // a repeated id adds the level again.
            foreach (string levelId in lc.includedLevelIds) {
                foreach(Level l in listOfLevels) {
                        if (l.levelId.Equals(levelId)) {
                            filteredList.Add(l);
                        }
                }
            }
            // Categories with no available levels get no row.
            if (filteredList.Count > 0) {
                listOfFilters.Add(new LevelFilter(lc.name, filteredList));
            }
        }

        // After reversing, the first category is built last, gets the highest Y and supplies the
        // default selection.
        listOfFilters.Reverse();

        // Check for pre-selected level
        LSLevelRow rowWithPreselectedLevel = null;
        if (GlobalModel.getInstance().menuModel.selectedLevel != null) {
            Debug.Log ("Attempting to reselect already loaded level: " + GlobalModel.getInstance().menuModel.selectedLevel.levelId);
        }

        float levelRowSpacing = 1500.0f;
        // Rows are centred on -30000: with three filters currentY starts at -30000 - 1500 * 1 =
        // -31500, giving rows at -31500, -30000 and -28500.
        float startingY = -levelRowSpacing * 20;
        float currentY = startingY - levelRowSpacing * ((listOfFilters.Count - 1) / 2.0f);
        foreach (LevelFilter lf in listOfFilters) {
                var levelRow = Instantiate (levelRowPrefab, Vector3.zero, Quaternion.identity);
                levelRow.name = lf.name;
                levelRow.transform.SetParent (this.transform);
                levelRow.transform.position = new Vector3 (0.0f, currentY, 0.0f);
                LSLevelRow levelRowScript = levelRow.GetComponent<LSLevelRow> ();
                levelRowScript.SetLevelFilter (lf);
                currentY += levelRowSpacing;

            if (GlobalModel.getInstance().menuModel.selectedLevel != null) {
                // Only the row's currently shown level (offset 0) is compared with the
                // pre-selected one.
                if (levelRowScript.GetLevelRelativeToSelection(0).GetLevel().levelId.Equals(GlobalModel.getInstance().menuModel.selectedLevel.levelId)) {
                    rowWithPreselectedLevel = levelRowScript;
                }
            }
        }

        if (rowWithPreselectedLevel != null) {
            GotSelected(rowWithPreselectedLevel.GetLevelRelativeToSelection(0));
        } else {
            // Without a match, the last child row supplies the selection.
            GotSelected(GetComponentsInChildren<LSLevelRow>()[listOfFilters.Count - 1].GetLevelRelativeToSelection(0));
        }

    }

    public void GotSelected(LSLevel selectedLevelThumbnail) {

        levelSelectionIndicator.transform.SetParent(selectedLevelThumbnail.transform);
        levelSelectionIndicator.transform.localScale = new Vector3(180.0f, 160.0f, 0.0f);
        levelSelectionIndicator.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
        // The thumbnail's grandparent is treated as its row; negating that row's local y gives the
        // offset Update eases the container toward.
        targetY = -selectedLevelThumbnail.transform.parent.parent.localPosition.y;
        this.selectedLevelRow = selectedLevelThumbnail.GetComponentInParent<LSLevelRow>();
        this.selectedLevelRow.SetSelectedLevel(selectedLevelThumbnail);

        currentLSLevelSelected = selectedLevelThumbnail;
        currentLevelSelected = selectedLevelThumbnail.GetLevel();
        levelSelectionText.text = selectedLevelThumbnail.GetLevel().name;
	}

    public LSLevel GetCurrentLSLevelSelected()
    {
        return currentLSLevelSelected;
    }

    public void LaunchWithSelectedLevel() {
		MenuSingleton.instance.levelSelectorController.SelectLevel (currentLevelSelected);
    }

    /// <summary>
    /// Vertical axes and scroll wheel are summed: any positive total moves to the next sibling row,
    /// any negative total to the previous one.
    /// </summary>
    private void CheckRowNavigation() {
		LSLevelRow newSelectedRow = null;
		if (Input.GetAxis("VerticalA") + Input.GetAxis("VerticalB") + Input.GetAxis("Mouse ScrollWheel") > 0) {
            newSelectedRow = GetRowRelativeToSelection(1);
		} else if (Input.GetAxis ("VerticalA") + Input.GetAxis ("VerticalB") + Input.GetAxis ("Mouse ScrollWheel") < 0) {
			newSelectedRow = GetRowRelativeToSelection (-1);
		}
		if (newSelectedRow != null) {
			GotSelected(newSelectedRow.GetLevelRelativeToSelection(0));
			// Waits 150 ms before accepting more navigation.
			readyForInput = Time.time + 0.150f;
		}
	}

	private void CheckLevelNavigation() {
        LSLevel newSelectedLevel = null;
        // Horizontal moves need a summed deflection beyond 0.5, so slight stick drift does not
        // change level.
        if (Input.GetAxis("HorizontalA") + Input.GetAxis("HorizontalB") > 0.5) {
            newSelectedLevel = selectedLevelRow.GetLevelRelativeToSelection(1);
		} else if (Input.GetAxis ("HorizontalA") + Input.GetAxis ("HorizontalB") < -0.5) {
            newSelectedLevel = selectedLevelRow.GetLevelRelativeToSelection(-1);
		}
        if (newSelectedLevel != null) {
            GotSelected(newSelectedLevel);
			readyForInput = Time.time + 0.120f;
		}	
	}


	public void Update () {
		if (GlobalModel.getInstance ().menuModel.screen == MenuModel.Screen.LevelSelector) {
			// Covers 10% of the remaining distance per frame, easing out toward targetY without
			// quite reaching it.
			transform.position = Vector3.Lerp (transform.position, new Vector3 (0.0f, targetY, 0.0f), 0.1f);

            // Not throttled by readyForInput, so holding the input calls LaunchWithSelectedLevel
            // every frame.
            if (Input.GetAxis("ThrustA") + Input.GetAxis("CycleB") > 0.5 || Input.GetKey(KeyCode.Return)) {
                LaunchWithSelectedLevel();
            }

            if (Time.time > readyForInput) {
				CheckRowNavigation ();
				CheckLevelNavigation ();
			}

			if (Input.GetButtonDown ("ImmediatePlay")) {
				this.LaunchWithSelectedLevel();
			}

		}
	}

	private LSLevelRow GetRowRelativeToSelection(int offset) {
        // The sibling index plus offset indexes the child rows; an index past either end returns
        // null, so navigation stops at the first and last rows.
        int index = this.selectedLevelRow.transform.GetSiblingIndex() + offset;
		LSLevelRow[] levels = this.GetComponentsInChildren<LSLevelRow>();
        if (0 <= index && index < levels.Length)
        {
            return levels[index];
        }
        return null;
    }
}


/// <summary>
/// Pairs a category name with its levels; the list passed in is stored by reference, not copied.
/// </summary>
public class LevelFilter {

	public List<Level> listOfLevels { get; private set; }
	public string name { get; private set; }

	public LevelFilter(string name, List<Level> listOfLevels) {
		this.name = name;
		this.listOfLevels = listOfLevels;
	}

}
