/*
 * One trigger segment in a ring of sibling objects under an RCC_AIWaypointsContainer. Each segment
 * gates its own flag in the container's TriggersRace array on the flag of the segment before it,
 * so flags can only be set in order around the ring.
 */
using UnityEngine;
[RequireComponent(typeof(BoxCollider))]
public class CarSideDetection : MonoBehaviour
{
    private RCC_AIWaypointsContainer parent;

    public int ID;
    public CarSideDetection Next;
    public CarSideDetection Prev;

    public bool IsAction
    {
        get
        {
            // For example, ID 3 is active when TriggersRace[2] is true and TriggersRace[3] is
            // false; ID 0 is never active.
            return ID > 0 ? (parent.TriggersRace[ID - 1] && !parent.TriggersRace[ID]) : false;
        }

        set
        {
            // Writes are ignored unless this is segment 0 or the previous segment's flag is
            // already set; a negative ID is always ignored.
            if (ID > 0 && parent.TriggersRace[ID - 1])
            {
                parent.TriggersRace[ID] = value;
            }
            else if (ID == 0)
            {
                parent.TriggersRace[ID] = value;
            }
        }
    }

    private void Awake()
    {
        parent = transform.GetComponentInParent<RCC_AIWaypointsContainer>();
        int nextID = transform.GetSiblingIndex() + 1;
        if (transform.parent.childCount <= nextID)
            nextID = 0;

        // Prev comes from the next sibling index and Next from the previous one, wrapping at both
        // ends. For example, with 4 siblings, index 3 takes Prev from index 0 and Next from index
        // 2.
        Prev = transform.parent.GetChild(nextID).GetComponent<CarSideDetection>();

        int prevID = transform.GetSiblingIndex() - 1;
        if (prevID < 0)
            prevID = transform.parent.childCount - 1;
        Next = transform.parent.GetChild(prevID).GetComponent<CarSideDetection>();
    }
    public void SetId(int id)
    {
        ID = id;
    }
}
