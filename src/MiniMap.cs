/*
 * Drives a minimap image from the player's and the opponent's positions along the checkpoint
 * chain. Awake picks world borders and a map sprite from the current trace id, and Start reads the
 * image size a couple of frames later. Each Update projects a car onto the nearest sampled point
 * of the two checkpoint segments around its current checkpoint, smooths that point over time and
 * converts it into an anchored UI offset. SetTarget and SetOpponent are static entry points that
 * reach the single registered instance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MiniMap : MonoBehaviour
{
    static MiniMap Instance;
    [SerializeField] RectTransform map;
    [SerializeField] RectTransform container;
    [SerializeField] RectTransform opponentImage;

    Transform target;
    Transform opponent;
    Vector2 worldBorders;
    Vector2 imageBorders;

    /// <summary>
    /// World half-extents in x and z that map onto the image's half-size; the winter pair is used
    /// for trace ids 11 and 12.
    /// </summary>
    Vector2 worldBordersDefault = new Vector2(300, 200);
    Vector2 worldBordersWinter = new Vector2(350, 400);

    [SerializeField] Material testMat;

    Vector3 currentPosition;
    Vector3 opponentPosition;

    void Awake()
    {
        // In the trace tutorial the minimap is removed before Instance is set, so the static
        // setters do nothing.
        if (QuestSystem.QuestManager.Instance.IsTraceTutorial)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;

        if (Singleton<GameManager>.Instance.CurrentTraceId == 11 || Singleton<GameManager>.Instance.CurrentTraceId == 12)
        {
            worldBorders = worldBordersWinter;
        }
        else
        {
            worldBorders = worldBordersDefault;
        }

        // Two consecutive trace ids share one image: ids 1 and 2 load Minimaps/1, and ids 11 and
        // 12 load Minimaps/6.
        var sprite = Resources.Load<Sprite>("Minimaps/" + Mathf.CeilToInt(Singleton<GameManager>.Instance.CurrentTraceId / 2f));

        if (sprite != null)
        {
            Debug.Log("Minimap: Map sprite is loaded: " + sprite.texture.width + " " + sprite.texture.height);
        }
        else
        {
            Debug.Log("Minimap: Map sprite is null");
        }

        map.GetComponent<Image>().sprite = sprite;
        map.GetComponent<Image>().color = new Color(1, 1, 1, 0.8f);

        opponentImage.gameObject.SetActive(false);
    }

    IEnumerator Start()
    {
        // Waits two frames before reading the map size; until then imageBorders is zero and Update
        // keeps the map at the anchor origin.
        yield return null;
        yield return null;
        imageBorders = map.sizeDelta / 2;
    }

    public static void SetTarget(Transform target)
    {
        if (Instance != null)
        {
            Instance.target = target;
        }
    }

    public static void SetOpponent(Transform opponent)
    {
        if (Instance != null)
        {
            Instance.opponent = opponent;
            Instance.opponentImage.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        if (SideInspector.currentCheckPoint != null && target != null)
        {
            // Starts one checkpoint behind the current one and samples two consecutive segments in
            // steps of 0.2, keeping the sample closest to the car.
            CarSideDetection currentPoint = SideInspector.currentCheckPoint.Prev;

            Vector3 innerPoint = currentPosition;

            // Starting value larger than any expected distance, so the first sample always wins.
            float deviation2 = 9999;
            Vector3 innerPoint2 = Vector3.zero;

            for (int j = 0; j < 2; j++) {
                for (float i = 0; i <= 1; i += 0.2f)
                {
                    Vector3 _innerPoint = Vector3.Lerp(currentPoint.transform.position, currentPoint.Next.transform.position, i);
                    float _deviation2 = Vector3.Distance(_innerPoint, target.transform.position);

                    if (_deviation2 < deviation2)
                    {
                        deviation2 = _deviation2;
                        innerPoint2 = _innerPoint;
                    }
                }

                currentPoint = currentPoint.Next;
            }

            innerPoint = innerPoint2;

            // The marker moves toward the projected point at a rate of twice deltaTime per frame,
            // which hides jumps between samples.
            currentPosition = Vector3.Lerp(currentPosition, innerPoint, Time.deltaTime * 2f);

            // A world x of 150 with the default border of 300 gives 0.5 of the image half-width.
            // The result is negated because the map slides under a fixed player marker.
            Vector2 newPos = new Vector2(currentPosition.x / worldBorders.x, currentPosition.z / worldBorders.y);
            Vector2 pos = Vector2.Scale(newPos, imageBorders) * -1;
            map.anchoredPosition = pos;

            // The container takes the player's yaw, so the map turns with the car's heading.
            float z = target.eulerAngles.y;
            Vector3 containerRotation = container.eulerAngles;
            containerRotation.z = z;
            container.eulerAngles = containerRotation;
        }

        if (SideInspector.opponentCheckPoint != null && opponent != null)
        {
            CarSideDetection currentPoint = SideInspector.opponentCheckPoint.Prev;

            Vector3 innerPoint = opponentImage.position;

            float deviation2 = 9999;
            Vector3 innerPoint2 = Vector3.zero;

            for (int j = 0; j < 2; j++)
            {
                for (float i = 0; i <= 1; i += 0.2f)
                {
                    Vector3 _innerPoint = Vector3.Lerp(currentPoint.transform.position, currentPoint.Next.transform.position, i);
                    float _deviation2 = Vector3.Distance(_innerPoint, opponent.transform.position);

                    if (_deviation2 < deviation2)
                    {
                        deviation2 = _deviation2;
                        innerPoint2 = _innerPoint;
                    }
                }

                currentPoint = currentPoint.Next;
            }

            innerPoint = innerPoint2;

            opponentPosition = Vector3.Lerp(opponentPosition, innerPoint, Time.deltaTime * 2f);

            Vector2 newPos = new Vector2(opponentPosition.x / worldBorders.x, opponentPosition.z / worldBorders.y);
            // Unlike the player's offset, the opponent's offset is not negated: the icon moves
            // while the player's marker stays put.
            Vector2 pos = Vector2.Scale(newPos, imageBorders);
            opponentImage.anchoredPosition = pos;

            // The yaw is negated relative to the player's container rotation.
            float z = opponent.eulerAngles.y * -1;
            Vector3 containerRotation = opponentImage.localEulerAngles;
            containerRotation.z = z;
            opponentImage.localEulerAngles = containerRotation;
        }

    }

    /// <summary>
    /// Editor gizmos: six checkpoints starting two behind the current one, the third previous
    /// checkpoint in yellow, the smoothed player position in blue and the four winter border
    /// corners in black.
    /// </summary>
    void OnDrawGizmos()
    {
        if (SideInspector.currentCheckPoint != null)
        {
            Gizmos.color = new Color(0.1f, 0.1f, 0.1f, 1);
            CarSideDetection currentPoint = SideInspector.currentCheckPoint.Prev.Prev;
            for (int i = 0; i < 6; i += 1)
            {
                Gizmos.DrawSphere(currentPoint.transform.position, 1);
                // Multiplying doubles every channel, so the spheres brighten from 0.1 to 0.2, 0.4
                // and so on along the chain.
                Gizmos.color *= 2;

                currentPoint = currentPoint.Next;
            }

            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(SideInspector.currentCheckPoint.Prev.Prev.Prev.transform.position, 2);

            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(currentPosition, 1);
        }

        Gizmos.color = Color.black;
        Gizmos.DrawSphere(new Vector3(-worldBordersWinter.x, 0, -worldBordersWinter.y), 5);

        Gizmos.DrawSphere(new Vector3(-worldBordersWinter.x, 0, worldBordersWinter.y), 5);
        Gizmos.DrawSphere(new Vector3(worldBordersWinter.x, 0, worldBordersWinter.y), 5);
        Gizmos.DrawSphere(new Vector3(worldBordersWinter.x, 0, -worldBordersWinter.y), 5);
    }
}
