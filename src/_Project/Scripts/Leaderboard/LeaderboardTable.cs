/*
 * Shows a LeaderboardData by filling pooled row objects over several frames, with CustomLayout
 * stacking them. A separate row is used when the player's place lies far below the list. The view
 * then scrolls so the player's place is near the middle. Initialize can be called again at any
 * time; it stops the running fill and starts over.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LeaderboardTable : MonoBehaviour
{
    [SerializeField] LeaderboardTableRow[] rowsPool;
    [SerializeField] LeaderboardTableRow playerRow;
    [SerializeField] Transform dots;
    [SerializeField] ScrollRect scroll;

    [SerializeField] CustomLayout layout;

    LeaderboardData data;
    bool meAlreadyShown;

    void Awake()
    {
        clear();
    }

    public void Initialize(LeaderboardData data)
    {
        Debug.Log("Initialize table with data: track="+data.trackId+" mode="+data.mode+" rows="+data.rows.Count);
        clear();
        // Stops a fill or scroll still running from an earlier table before the new one starts.
        StopAllCoroutines();
        scroll.normalizedPosition = Vector2.one;
        meAlreadyShown = false;
        this.data = data;
        currentPlace = 1;
        StartCoroutine(initialize());
    }

    int currentPlace;
    IEnumerator initialize()
    {
        yield return null;
        int myPlace = data.myPlace;
        while (currentPlace <= data.rows.Count)
        {
            dots.gameObject.SetActive(true);
            // Rows are read from the end: with 3 rows, place 1 shows rows[2] and place 3 shows
            // rows[0]. The pool row at the same index moves to sibling place - 1, so the pool must
            // have at least rows.Count entries.
            int index = data.rows.Count - currentPlace;
            int place = data.rows.Count - index;
            // The player's row is recognised by matching score, name and car id, not by place.
            bool isMine = data.me != null && data.rows[index].Score == data.me.Score && data.rows[index].Username == data.me.Username && data.rows[index].CarId == data.me.CarId;
            rowsPool[index].transform.SetSiblingIndex(place - 1);
            rowsPool[index].Initialize(data.rows[index], place, isMine);
            if (isMine)
            {
                meAlreadyShown = true;
                myPlace = place;
            }

            // The layout is rebuilt and a frame yielded after every fifth row and after the last
            // one, spreading the work across frames.
            if (currentPlace % 5 == 0 || currentPlace == data.rows.Count)
            {
                layout.Recalculate();
                yield return null;
            }

            currentPlace++;
        }

        if (!meAlreadyShown && data.rows.Count == currentPlace - 1)
        {
            meAlreadyShown = true;
            // The separate player row is shown only when the player's place is above 100;
            // otherwise no own row appears.
            if (data.me != null && data.myPlace > 100)
            {
                playerRow.transform.SetAsLastSibling();
                playerRow.Initialize(data.me, data.myPlace, true);
            }
        }

        layout.Recalculate();
        yield return null;

        if(meAlreadyShown)
        {
            var sv = GetComponent<ScrollRect>();
            float contentHeight = sv.content.rect.height;
            float viewportHeight = sv.viewport.rect.height;
            float maxScroll = contentHeight - viewportHeight;
            // 37 matches CustomLayout's 35-unit row plus 2-unit gap. For example, place 20 in a
            // 400-high viewport gives 20*37 - 200 = 540, clamped to 0..maxScroll.
            float rowHeight = 37;
            float targetPosition = Mathf.Clamp(myPlace * rowHeight - viewportHeight / 2, 0, maxScroll);
            StartCoroutine(goToScrollPosition(targetPosition));
        }
    }

    IEnumerator goToScrollPosition(float target)
    {
        float startPos = 0;
        // Moves from 0 to the target over about one second of frame time, then sets the exact
        // target.
        for (float k = 0; k < 1f; k += Time.deltaTime)
        {
            scroll.content.anchoredPosition = new Vector2(0, Mathf.Lerp(startPos, target, k));
            yield return null;
        }
        scroll.content.anchoredPosition = new Vector2(0, target);
    }

    /// <summary>
    /// Hides every pooled row, the player row and the dots, so only rows filled by the next pass
    /// become visible.
    /// </summary>
    void clear()
    {
        foreach (var row in rowsPool)
        {
            row.SetActive(false);
        }
        playerRow.SetActive(false);
        dots.gameObject.SetActive(false);
    }
}
