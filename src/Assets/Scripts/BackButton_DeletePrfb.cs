using UnityEngine;

public class BackButton_DeletePrfb : MonoBehaviour
{

    public BackButton_DeletePrfb()
    {

    }
    public void BackButton()
    {
        // Destroys the grandparent, so this button must sit exactly two levels below the object to
        // remove.
        DestroyObject(transform.parent.parent.gameObject);
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
