using UnityEngine;

/// <summary>
/// Sets the parent of the gameobject on Start-event - used to place asteroids into parent "Asteroids"
/// that is not available at prefab construction time.
/// </summary>
public class SetParentOnCreate : MonoBehaviour
{
    public string nameOfParentObject;
    private GameObject newParentOnCreate;

    // Use this for initialization
    void Start()
    {
        if (nameOfParentObject == null)
        {
            Debug.LogWarning("nameOfParentObject is not set! Fix me! " + gameObject.name);
            return;
        }
        newParentOnCreate = GameObject.Find(nameOfParentObject);
        if (newParentOnCreate == null)
        {
            Debug.LogWarning("nameOfParentObject=" + nameOfParentObject + " cannot be found! Fix me! " + gameObject.name);
            return;
        }
        gameObject.transform.parent = newParentOnCreate.transform;
    }
}
