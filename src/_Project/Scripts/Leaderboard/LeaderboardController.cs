/*
 * Keeps the current leaderboard mode and track selection and requests that table from
 * FirebaseController. It passes only replies that match the selection on to LeaderboardTable, and
 * dims the mode and track buttons that are not chosen. The last instance to wake is exposed
 * through Instance.
 */
using UnityEngine;

public class LeaderboardController : MonoBehaviour
{
    public static LeaderboardController Instance;

    [SerializeField] public Sprite activeStrip;
    [SerializeField] LeaderboardTable table;
    [SerializeField] CanvasGroup[] trackButtons;
    [SerializeField] CanvasGroup[] modeButtons;
    /// <summary>
    /// 0 means no track is chosen. Track button i stands for track i + 1.
    /// </summary>
    int chosenTrackId;
    int chosenMode;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        requestNewTableData();
        updateButtons();
    }
    
    public void onChooseMode(int mode)
    {
        // Choosing a mode clears the track. The same mode is reloaded only if a track was
        // selected.
        if (chosenMode != mode || chosenTrackId > 0)
        {
            chosenTrackId = 0;
            chosenMode = mode;
            requestNewTableData();
            updateButtons();
        }
    }

    public void onChooseTrack(int trackId)
    {
        if (chosenTrackId != trackId)
        {
            chosenTrackId = trackId;
            requestNewTableData();
            updateButtons();
        }
    }

    void updateButtons()
    {
        for (int i = 0; i < modeButtons.Length; i++)
        {
            modeButtons[i].alpha = (i == chosenMode ? 1f : 0.3f);
        }

        for (int i = 0; i < trackButtons.Length; i++)
        {
            // With chosenTrackId 0 no track button matches, so all track buttons are dimmed.
            trackButtons[i].alpha = (i + 1 == chosenTrackId ? 1f : 0.3f);
        }
    }

    void requestNewTableData()
    {
        FirebaseController.RequestLeaderboard(chosenMode, chosenTrackId, onTableLoaded);
    }

    void onTableLoaded(LeaderboardData table)
    {
        // Replies for an older selection, or null replies, are dropped, so a slow earlier request
        // cannot overwrite the current table.
        if (table != null && table.trackId == chosenTrackId && table.mode == chosenMode)
        {
            Debug.Log("Table is loaded. Rows loaded=" + table.rows.Count + " Total rows=" + table.totalPlayers);
            if (table.me != null)
            {
                Debug.Log("My object: score=" + table.me.Score+" place="+table.myPlace+" total="+table.totalPlayers);
            }
            this.table.Initialize(table);
        }
    }

    public void HideLeaderboard()
    {
        UIPanelController.Instance.HideLeaderboard();
    }
}
