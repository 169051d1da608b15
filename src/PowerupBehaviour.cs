/*
 * Controls a pickup that shows one of five child models chosen by its type number, gives that type
 * to a player who touches it, then shrinks and destroys itself. FixedUpdate first runs
 * CheckInitialized, which switches on the matching model whenever the type differs from the one
 * last shown. On the server this also sends the type to other peers through SetPowerupType. Only
 * the server decides a pickup: it awards the powerup and starts the fadeout locally and, in
 * networked games, on the other peers by RPC. When the fadeout time has passed, the object is
 * removed with Network.Destroy or Destroy, depending on whether the game is networked.
 */
using UnityEngine;

public class PowerupBehaviour : MonoBehaviour
{
    //
    // Powerup types are nr 1-5, 0 means not valid
    //
    public int powerupType;

    public GameObject powerupType1;
    public GameObject powerupType2;
    public GameObject powerupType3;
    public GameObject powerupType4;
    public GameObject powerupType5;
    
    /// <summary>
    /// Set by StartFadeout and never cleared; while it is true the pickup shrinks and can no longer
    /// be collected.
    /// </summary>
    private bool fadeout;
    public float fadeoutEndTime;
    /// <summary>
    /// Together with initializedWithType, this lets CheckInitialized run again when an RPC changes
    /// powerupType after the first display.
    /// </summary>
    private bool initialized = false;
    private int initializedWithType;

    void Awake()
    {
        Debug.Log("Created powerup, time is " + Time.time
            + " and powerup network ID is " + GetComponent<NetworkView>().viewID
            + " and isMine is " + GetComponent<NetworkView>().isMine + " random=" + Random.value);
    }

    private void CheckInitialized()
    {
        //
        // Initialize when not yet initialized or when the powerup type has changed
        //
        if (!initialized ||
            initializedWithType != powerupType)
        {
            Debug.Log("initializing powerup with type : " + powerupType + " at time " + Time.time
                + " for network ID " + GetComponent<NetworkView>().viewID
                + " and isMine is " + GetComponent<NetworkView>().isMine);
            // All models are hidden first, so a type change leaves only one of them visible; type
            // 0 or any value outside 1-5 leaves none visible.
            powerupType1.SetActive(false);
            powerupType2.SetActive(false);
            powerupType3.SetActive(false);
            powerupType4.SetActive(false);
            powerupType5.SetActive(false);
            switch (powerupType)
            {
                case 1:
                    powerupType1.SetActive(true);
                    break;
                case 2:
                    powerupType2.SetActive(true);
                    break;
                case 3:
                    powerupType3.SetActive(true);
                    break;
                case 4:
                    powerupType4.SetActive(true);
                    break;
                case 5:
                    powerupType5.SetActive(true);
                    break;
                default:
                    break;
            }
            initialized = true;
            initializedWithType = powerupType;

            // The server sends the type it now shows to the other peers, who store it and rebuild
            // their display on their next FixedUpdate.
            if (Network.isServer)
            {
                SetPowerupType(powerupType);
            }
        }
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        CheckInitialized();
        if (fadeout)
        {
            // Each physics step takes 0.1 off x and y, clamped to 0-1, so starting from scale 1
            // the pickup reaches zero size after ten steps.
            gameObject.transform.localScale = new Vector3(
                Mathf.Clamp(gameObject.transform.localScale.x - 0.1f, 0.0f, 1.0f),
                Mathf.Clamp(gameObject.transform.localScale.y - 0.1f, 0.0f, 1.0f),
                gameObject.transform.localScale.z);
            
            if (Time.time > fadeoutEndTime)
            {
                if (GlobalModel.getInstance().currentGame.networked)
                {
                    Network.Destroy(gameObject);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Debug.Log("OnTriggerEnter2D powerup: other tag is " + other.tag);
        // The !fadeout check stops a pickup that is already taken from being awarded again while
        // it shrinks.
        if (GlobalModel.getInstance().currentGame.server && 
            other.tag == "GF2Player" && 
            !fadeout)
        {
            // only do calculations on the server side
            PlayerController playerController = other.GetComponentInParent<PlayerController>();
            if (playerController != null)
            {
                Debug.Log("Awarded powerup! other tag is " + other.tag);
                playerController.GetPowerup(powerupType);
                GetComponent<AudioSource>().Play();
                if (GlobalModel.getInstance().currentGame.networked)
                {
                    // The other peers run StartFadeout through the RPC; the server then calls it
                    // directly, since RPCMode.Others leaves out the sender.
                    GetComponent<NetworkView>().RPC("StartFadeout", RPCMode.Others);
                }
                StartFadeout();
            }
        }
    }

    // all network code below
    public void SetPowerupType(int powerupType)
    {
        //
        // Remote-call to client computers only if if current node is server
        //
        if (GlobalModel.getInstance().currentGame.networked && GlobalModel.getInstance().currentGame.server)
        {
            GetComponent<NetworkView>().RPC("SetPowerupTypeRPC", RPCMode.Others, powerupType);
        }

        //
        // Call internally on server and on client using parameter
        //
        SetPowerupTypeInternal(powerupType);
    }
    [RPC]
    public void SetPowerupTypeRPC(int powerupType)
    {
        //
        // Call internally on server and on client using parameter
        //
        SetPowerupTypeInternal(powerupType);
    }
    public void SetPowerupTypeInternal(int powerupType)
    {
        //
        // Set the current local powerup type
        //
        this.powerupType = powerupType;
    }

    [RPC]
    public void StartFadeout()
    {
        fadeout = true;
        // The object is destroyed on the first FixedUpdate after this 3-second mark.
        fadeoutEndTime = Time.time + 3.0f;
    }
}
