/*
 * Lays out a word one letter per child Text. Start collects and hides the children, then runs the
 * animation with a fixed word. Each letter shown is resized and shifted left by 20 units times a
 * running count. The goodness type decides which of the first three letters skip that step: A
 * skips index 0, AA skips index 2, and AAA skips none. Example: AAA on three letters shifts them
 * by 20, 40 and 60. The text must have no more letters than there are children, and all work
 * happens before the single yield.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UITextAnim : MonoBehaviour {

    public Text[] TextCombo;

    //hardcode
    public enum TypeGoodness
    {
        A,
        AA,
        AAA
    }

    private void Start()
    {
        TextCombo = new Text[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            TextCombo[i] = transform.GetChild(i).GetComponent<Text>();
            TextCombo[i].gameObject.SetActive(false);
        }

        StartCoroutine(ActivateAnimText("sssensational!", TypeGoodness.AAA));
    }

    public IEnumerator ActivateAnimText(string text, TypeGoodness Type)
    {
        int count = 0;
        for (int i = 0; i < text.Length; i++)
        {
            TextCombo[i].gameObject.SetActive(true);
            TextCombo[i].text = text[i].ToString();
            if (i < 3)
            {
                switch (Type)
                {
                    case TypeGoodness.A:
                        if (i == 0)
                            continue;
                        break;

                    case TypeGoodness.AA:
                        if (i > 1)
                            continue;
                        break;

                    case TypeGoodness.AAA:
                        if (i > 2)
                            continue;
                        break;
                }
            }

            Debug.Log(i);
            count++;
            TextCombo[i].rectTransform.sizeDelta = new Vector3(70, 120);
            TextCombo[i].rectTransform.anchoredPosition -= new Vector2(20 * count, 0f);
        }

        yield return null;
    }
}
