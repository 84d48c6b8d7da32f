/*
 * In trace tutorials, registers itself with the quest manager and shows one finish particle object
 * at a time. ActiveFihishParticles hides every entry, then activates the one at the given index.
 */
using UnityEngine;

public class ParticleTraceManager : MonoBehaviour
{ 
    [SerializeField]
    public GameObject[] ParticleFinish;
    // Use this for initialization
    void Start()
    {
        if (QuestSystem.QuestManager.Instance.IsTraceTutorial)
        {
            QuestSystem.QuestManager.Instance.ParticleManager = this;
        }
    }
    public void ActiveFihishParticles(int indexTutorial)
    {

        for (int i = 0; i < ParticleFinish.Length; i++)
        {
            ParticleFinish[i].SetActive(false);
        }
        // The index must lie within ParticleFinish, or the array access throws.
        ParticleFinish[indexTutorial].SetActive(true);
    }
    // Update is called once per frame
    void Update()
    {

    }
}
