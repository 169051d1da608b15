using UnityEngine;

public class RaceGateBehaviour : MonoBehaviour
{
    //
    // Race Gate
    //
    public int raceGateNumber;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "GF2Player")
        {
            //
            // In race mode, only cross this gate if it is the right one!
            //
            PlayerController playerController = other.gameObject.GetComponentInParent<PlayerController>();
            if (playerController != null)
            {
                bool properGatePassed = playerController.PassedRaceGate(raceGateNumber);
                if (properGatePassed)
                {
                    GetComponent<AudioSource>().Play();
                }
            }
        }
    }
}
