/*
 * Moves one train forever: each run reparents it to a random spawn, steps its local z by one unit
 * per frame up to TraceLenth, then waits Wait seconds.
 */
using System.Collections;
using UnityEngine;

public class trainSystem : MonoBehaviour {
    [SerializeField]
    private Transform[] _spawns;

    [SerializeField]
    private GameObject _train;

    public int TraceLenth;

    public int Wait;

    private IEnumerator Start() {
        while (true) {
            _train.transform.SetParent(_spawns[Random.Range(0, _spawns.Length)]);
            // SetParent keeps world position, so each run starts from the train's local z under
            // the new spawn.
            float currentPosition = _train.transform.localPosition.z;
            
            while (currentPosition < TraceLenth) {
                _train.transform.localPosition = new Vector3(0, 0, currentPosition);
                yield return null;
                currentPosition++;
            }
            
            yield return new WaitForSeconds(Wait);
        }
    }
}
