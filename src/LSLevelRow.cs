/*
 * Lays out one horizontal row of level thumbnails and scrolls it to keep the selection centered.
 * SetLevelFilter spawns a thumbnail per level, picks the initial selection and sets the label.
 * SetSelectedLevel records a target offset that FixedUpdate eases the container toward each step.
 * GetLevelRelativeToSelection lets callers step left or right from the current selection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LSLevelRow : MonoBehaviour {
    public GameObject levelThumbnailPrefab;
    public GameObject levelContainer;

    private LSLevel selectedLevel;
    private float targetXOffset;
    private float XOFFSET_PER_LEVEL = 600f;

    /// <summary>
    /// The row label (e.g. "Recently played")
    /// </summary>
    private string rowLabel;

    private bool showRowLabel = true;

    /// <summary>
    /// Called once per frame for visual manipulation
    /// </summary>
    void FixedUpdate() {
        // Moves 10% of the remaining distance per step, so a 1000 gap shrinks to 900, then 810,
        // easing toward targetXOffset.
        levelContainer.transform.position = Vector3.Lerp(levelContainer.transform.position, new Vector3(targetXOffset, levelContainer.transform.position.y, 0), 0.1f);
        UpdateRowLabel();
    }

    /// <summary>
    /// Updates the label of this row.
    /// </summary>
    private void UpdateRowLabel(bool forceUpdate = false) {
        // Aspect-ratio check: 1920x1080 gives 1.78 and shows the label, while 1080x1920 gives 0.56
        // and hides it.
        bool shouldShowRowLabel = (1f * Screen.width / Screen.height >= .90f); // For narrow spaces, no labels are shown
        // The Text is only rewritten when visibility changes, or when forced after the label
        // string itself has changed.
        if (shouldShowRowLabel != showRowLabel || forceUpdate) {
            this.showRowLabel = shouldShowRowLabel;
            if (this.showRowLabel) {
                // Row label shown
                Transform labelTransform = this.transform.Find("RowCanvas/Label");
                labelTransform.GetComponentInChildren<Text>().text = this.rowLabel;
            } else {
                // Row label hidden
                Transform labelTransform = this.transform.Find("RowCanvas/Label");
                labelTransform.GetComponentInChildren<Text>().text = string.Empty;
            }
        }
    }

    public LSLevel GetLevelRelativeToSelection(int offset) {
        // Requires a selection from SetLevelFilter or SetSelectedLevel. The sibling index is used
        // directly as an index into the LSLevel array, and out-of-range results return null.
        int newSiblingIndex = selectedLevel.transform.GetSiblingIndex() + offset;
        LSLevel[] levels = levelContainer.GetComponentsInChildren<LSLevel>();
        if (newSiblingIndex >= 0 && levels.Length > newSiblingIndex) {
            return levels[newSiblingIndex];
        }
        return null;
    }

    public void SetSelectedLevel(LSLevel newSelectedLevel) {
        // The furthest to the left is -offset; subtract from it to center view on this thumbnail
        this.targetXOffset = 0 - newSelectedLevel.transform.localPosition.x;
        this.selectedLevel = newSelectedLevel;
    }

    public void SetLevelFilter(LevelFilter levelFilter) {
        // Thumbnails are placed 600 apart starting at -1800, so four levels sit at x -1800, -1200,
        // -600 and 0.
        float initialXOffset = -XOFFSET_PER_LEVEL * 3;
        int offsetFromStartToSelected = -1;
        int i = 0;
        foreach (var currentLevel in levelFilter.listOfLevels) {
            if (GlobalModel.getInstance().menuModel.selectedLevel != null && currentLevel.levelId.Equals(GlobalModel.getInstance().menuModel.selectedLevel.levelId)) {
                offsetFromStartToSelected = i;
            }
            // Spawn a copy of the thumbnail
            GameObject instantiatedLevel = GameObject.Instantiate(levelThumbnailPrefab, Vector3.zero, Quaternion.identity);
            LSLevel newLSLevel = instantiatedLevel.GetComponent<LSLevel>();
            newLSLevel.SetLevel(currentLevel);
            instantiatedLevel.transform.SetParent(levelContainer.transform);
            instantiatedLevel.transform.position = new Vector3(initialXOffset, transform.position.y, 0);
            initialXOffset += XOFFSET_PER_LEVEL;
            i++;
        }
        this.rowLabel = levelFilter.name;
        UpdateRowLabel(true);
        // When no level matches the menu's selected levelId, the middle one is selected; for four
        // levels that is index 2.
        int centeredOffset = levelFilter.listOfLevels.Count / 2; // default is center
        if (offsetFromStartToSelected == -1) {
            offsetFromStartToSelected = centeredOffset;
        }
        SetSelectedLevel(levelContainer.GetComponentsInChildren<LSLevel>()[offsetFromStartToSelected]);
        if (levelFilter.listOfLevels.Count % 2 == 0) {
            // With an even count there is no single middle thumbnail; half a spacing, 300, is
            // added to the target offset whichever level was selected.
            targetXOffset += XOFFSET_PER_LEVEL / 2;
        }
    }
}
