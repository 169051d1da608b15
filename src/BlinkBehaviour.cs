using UnityEngine;

public class BlinkBehaviour : MonoBehaviour {
    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update ()
    {
        gameObject.GetComponent<Renderer>().material.color = new Color( 1, 1, 1, Mathf.Sqrt(1 - (int)(Time.time * 256) % 256 / 255f));
    }
}
