/*
 * Swaps between two car prefabs loaded from Resources by path. Each button press destroys the
 * first child and instantiates the other car under this transform, starting with car1. Holding a
 * touch or the left mouse button spins the object at 50 degrees per second.
 */
using UnityEngine;

public class ModelSpawner : MonoBehaviour
{
    [SerializeField] private string car1;
    [SerializeField] private string car2;
    private string currentCar;

    void OnGUI()
    {
        if (GUI.Button(new Rect(0f,50f, 200,50), "Spawn another one"))
        {
            if (transform.childCount > 0)
                Destroy(transform.GetChild(0).gameObject);
            GameObject loadedCar = null;
            if (currentCar == car1)
            {
                loadedCar = Resources.Load<GameObject>(car2);
                currentCar = car2;
            }
            else
            {
                loadedCar = Resources.Load<GameObject>(car1);
                currentCar = car1;
            }
            Instantiate(loadedCar, transform);
        }

    }

    private void Update()
    {
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            transform.Rotate(new Vector3(0, Time.deltaTime * 50, 0));
        }
    }
}
