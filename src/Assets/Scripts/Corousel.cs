/*
 * Lays a row of UI images out side by side and pages through them with horizontal mouse or touch
 * drags that start between about 62% and 91% of screen height. While the button is held, the row
 * follows the pointer. Once the drag passes swipeThrustHold pixels, OnSwipeComplete moves
 * pageCount and sets lerpPage, and Update then eases screenPosition toward -lerpPage for about a
 * third of a second. Each frame, every image is placed at screenPosition plus its index times
 * (wide + spaceBetweenProfileImages), the focused image scales toward 1.2 and the rest scale
 * toward 0.7.
 */
using UnityEngine;

public class Corousel : MonoBehaviour
{
    public RectTransform[] introImages;

    public int pageCount = 1;
    /// <summary>
    /// Direction of the last completed swipe, "right" or "left"; the empty start value takes the
    /// same scaling branch as "left".
    /// </summary>
    public string side = string.Empty;
    private float wide;
    private float mousePositionStartX;
    private float mousePositionEndX;
    private float dragAmount;
    private float screenPosition;
    private float lastScreenPosition;
    private float lerpTimer;
    private float lerpPage;
    private bool canSwipe;

    public int swipeThrustHold = 30;
    public int spaceBetweenProfileImages = 30;

    private void Update()
    {
        lerpTimer += Time.deltaTime;
        // lerpTimer * 3 runs from 0 to about 1 over 0.333 s, and the start point is the previous
        // frame's position, so each frame covers a growing share of the remaining gap to -lerpPage
        // and the motion slows to a stop.
        if (lerpTimer < 0.333)
        {
            screenPosition = Mathf.Lerp(lastScreenPosition, lerpPage * -1, lerpTimer * 3);
            lastScreenPosition = screenPosition;
        }

        if (Input.GetMouseButtonDown(0))
        {
            if (Input.mousePosition.y > Screen.height * 0.6173f)
            {
                if (Input.mousePosition.y < Screen.height * 0.91f)
                {
                    canSwipe = true;
                    mousePositionStartX = Input.mousePosition.x;
                }
            }
        }

        if (Input.GetMouseButton(0) && canSwipe)
        {
            mousePositionEndX = Input.mousePosition.x;
            dragAmount = mousePositionEndX - mousePositionStartX;
            screenPosition = lastScreenPosition + dragAmount;
        }

        if (Mathf.Abs(dragAmount) > swipeThrustHold && canSwipe)
        {
            // Clearing canSwipe allows each press at most one page change, however far it is
            // dragged.
            canSwipe = false;
            lastScreenPosition = screenPosition;
            if (pageCount < introImages.Length)
            {
                OnSwipeComplete();
            }

            else if (pageCount == introImages.Length && dragAmount < 0)
            {
                // On the last page, a further leftward swipe only restarts the ease back to the
                // current page.
                lerpTimer = 0f;
            }

            else if (pageCount == introImages.Length && dragAmount > 0)
            {
                OnSwipeComplete();
            }
        }

        if (Input.GetMouseButtonUp(0) && (Mathf.Abs(dragAmount) < swipeThrustHold))
        {
            // A release below the threshold eases the row back to the current page.
            lerpTimer = 0f;
        }

        for (int i = 0; i < introImages.Length; i++)
        {
            introImages[i].anchoredPosition = new Vector2(screenPosition + ((wide + spaceBetweenProfileImages) * i), 0);
            // After a swipe with side "right", pageCount was incremented after lerpPage was set,
            // so the focused image is index pageCount - 1; otherwise it is index pageCount.
            if (side == "right")
            {
                if (i == pageCount - 1)
                {
                    introImages[i].localScale =
                        Vector3.Lerp(introImages[i].localScale, new Vector3(1.2f, 1.2f, 1.2f), Time.deltaTime * 5);
                }

                else
                {
                    introImages[i].localScale =
                        Vector3.Lerp(introImages[i].localScale, new Vector3(0.7f, 0.7f, 0.7f), Time.deltaTime * 5);
                }
            }

            else
            {
                if (i == pageCount)
                {
                    introImages[i].localScale =
                        Vector3.Lerp(introImages[i].localScale, new Vector3(1.2f, 1.2f, 1.2f), Time.deltaTime * 5);
                }

                else
                {
                    introImages[i].localScale =
                        Vector3.Lerp(introImages[i].localScale, new Vector3(0.7f, 0.7f, 0.7f), Time.deltaTime * 5);
                }

            }


        }

    }

    /// <summary>
    /// Example with three images, pageCount 1 and side empty: a leftward swipe sets side "right",
    /// lerpPage to (wide + spacing) * 1 and pageCount to 2, focusing index 1. A following rightward
    /// swipe lowers pageCount twice to 0 and sets side "left" and lerpPage 0, focusing index 0.
    /// </summary>
    private void OnSwipeComplete()
    {
        lastScreenPosition = screenPosition;
        if (dragAmount > 0)
        {
            if (Mathf.Abs(dragAmount) > swipeThrustHold)
            {
                if (pageCount == 0)
                {
                    lerpTimer = 0;
                    lerpPage = 0;
                }
                else
                {
                    if (side == "right")
                    {
                        pageCount--;
                    }
                    side = "left";
                    pageCount--;
                    lerpTimer = 0;
                    // For example, pageCount 1 after a rightward swipe drops to -1 above and is
                    // raised back to 0 here.
                    if (pageCount < 0)
                    {
                        pageCount = 0;
                    }
                    lerpPage = ((wide + spaceBetweenProfileImages) * pageCount);
                }

            }
            else
            {
                lerpTimer = 0f;
            }
        }


        else if (dragAmount < 0)
        {
            if (Mathf.Abs(dragAmount) > swipeThrustHold)
            {
                if (pageCount == introImages.Length)
                {
                    lerpTimer = 0;
                    lerpPage = ((wide + spaceBetweenProfileImages) * introImages.Length) - 1;
                }
                else
                {
                    if (side == "left")
                    {
                        pageCount++;
                    }
                    side = "right";
                    lerpTimer = 0;
                    lerpPage = ((wide + spaceBetweenProfileImages) * pageCount);
                    pageCount++;

                }

            }
            else
            {
                lerpTimer = 0f;
            }
        }
    }
}
