using UnityEngine;

public class Destructor : MonoBehaviour
{
    public ReflectionProbe[] probes;
    // Start is called before the first frame update
    void Start()
    {
      // Collects the active reflection probes once, at Start.
      probes = FindObjectsOfType(typeof(ReflectionProbe)) as ReflectionProbe[];
    }
}
