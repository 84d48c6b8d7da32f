/*
 * Manages the result table. Opponent rows are children of rowsContainer, and the animated player
 * row is reordered among them. moveRowTo moves that row upward in the layout while keeping every
 * row's content at its old screen position. A coroutine then slides the contents back to their
 * slots, so the player's row appears to climb past the others.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TableController : MonoBehaviour {
    [SerializeField]
    private TableRowController animatedRow;
    [SerializeField]
    private Transform rowsContainer;
    [SerializeField]
    private Text[] placeFields;

    public float speedFactor {
        get; set;
    }

    public void initializeRow(int index, string name, int score) {
        getRow(index).initialize(name, score, false);
        // Filling rows resets the animation speed factor to normal.
        speedFactor = 1f;
    }

    public void clearRow(int index) {
        getRow(index).clear();
    }

    public void initializePlayer(string name, int score) {
        animatedRow.initialize(name, score, true);
    }

    public void setPlacesFrom(int from) {
        for (int i = 0; i < placeFields.Length; i++) {
            // Labels start at from and rise by one per field.
            placeFields[i].text = (from + i).ToString();
        }
    }

    /// <summary>
    /// Only moves the row up: nothing happens if it is already at or above index. Row index + 1
    /// must exist.
    /// </summary>
    public void moveRowTo(int index) {
        int siblingIndex = animatedRow.transform.GetSiblingIndex();
        TableRowController tableRowController = null;
        if (siblingIndex > index) {
            tableRowController = this.getRow(index);
            Vector3 nextPosition = this.getRow(index + 1).getContentPosition();
            Vector3 rowPosition = tableRowController.getContentPosition();
            Vector3 animatedPosition = this.animatedRow.getContentPosition();
            // Reordering and forcing a layout pass moves each row's transform, and its content
            // with it, by one slot. The saved positions then put the contents back where they
            // were.
            this.animatedRow.transform.SetSiblingIndex(index);
            Canvas.ForceUpdateCanvases();
            tableRowController.setContentPosition(rowPosition);
            this.animatedRow.setContentPosition(animatedPosition);
            // Each shifted row gets the content position its row held before the move, carried
            // down the list through nextPosition.
            for (int i = index + 2; i <= siblingIndex; i++) {
                tableRowController = this.getRow(i);
                Vector3 currentPosition = tableRowController.getContentPosition();
                tableRowController.setContentPosition(nextPosition);
                nextPosition = currentPosition;
            }
            base.StartCoroutine(this.moveContentToStartPosition());
        }
    }

    private TableRowController getRow(int index) {
        Transform child = this.rowsContainer.GetChild(index);
        return child.GetComponent<TableRowController>();
    }

    private IEnumerator moveContentToStartPosition() {
        TableRowController[] rows = this.rowsContainer.GetComponentsInChildren<TableRowController>();
        bool moving = true;
        while (moving) {
            moving = false;
            foreach (TableRowController row in rows) {
                // A row slides home only after the player's content has moved past it (isUnder),
                // so displaced rows drop as the player's row rises. The loop ends when every
                // content sits at local y 0. speedFactor is read each frame, so skipping also
                // speeds up a move already running.
                if (row == this.animatedRow || row.isUnder(this.animatedRow.getContentPosition().y)) {
                    row.moveToZeroPosition(this.speedFactor);
                }
                if (!row.isZeroPosition()) {
                    moving = true;
                }
            }
            yield return null;
        }
        yield break;
    }
}
