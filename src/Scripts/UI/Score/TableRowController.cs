/*
 * Controls one table row: it sets the name and score text and moves its inner content container,
 * whose offset from the row TableController animates back to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableRowController : MonoBehaviour {
    [SerializeField]
    private Text nameField;
    [SerializeField]
    private Text scoreField;
    [SerializeField]
    private RectTransform contentContainer;

    public void initialize(string name, int score, bool animated = false) {
        this.nameField.text = name;
        // An animated row keeps its score text; only the name is set.
        if (!animated) {
            this.scoreField.text = score.ToString();
        }
    }

    public void clear() {
        this.nameField.text = string.Empty;
        this.scoreField.text = string.Empty;
    }

    public void setContentPosition(Vector3 position) {
        this.contentContainer.position = position;
    }

    public Vector3 getContentPosition() {
        return this.contentContainer.position;
    }

    public void moveToZeroPosition(float speedFactor) {
        if (this.contentContainer.localPosition.y != 0f) {
            // Moves 300 units per second, scaled by speedFactor, so at 60 fps and factor 1 an
            // offset of 450 takes 90 frames. Within one step it snaps to zero, which also clears x
            // and z.
            float step = 300f * Time.deltaTime * speedFactor;
            if (Mathf.Abs(this.contentContainer.localPosition.y) < step) {
                this.contentContainer.localPosition = Vector3.zero;
            } else {
                this.contentContainer.localPosition += new Vector3(0f, step * Mathf.Sign(this.contentContainer.localPosition.y) * -1f, 0f);
            }
        }
    }

    public bool isZeroPosition() {
        return this.contentContainer.localPosition.y == 0f;
    }

    public bool isUnder(float y) {
        // rect.y is the rect's lower edge relative to the pivot. With a centred pivot and height
        // 40 it is -20, so the test holds once the content is at most 30 units above y.
        float rectY = (base.transform as RectTransform).rect.y;
        return this.getContentPosition().y + rectY * 1.5f <= y;
    }
}
