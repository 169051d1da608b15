/*
 * Carries a targeting cannon's animation state across the network view. Objects without the cannon
 * component send and read nothing.
 */
using UnityEngine;

// only send sprite animation number
public class NetworkSynchCustomDataTargetingCannon : MonoBehaviour {
    #region SEND_RECEIVE
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        TargetingCannonBehaviour targetingCannonBehaviour = this.gameObject.GetComponent<TargetingCannonBehaviour>();
        if (targetingCannonBehaviour != null) {
            int spriteAnimationNumber = targetingCannonBehaviour.GetSpriteAnimationNumber();
            stream.Serialize(ref spriteAnimationNumber);
            // The same local is written when sending and filled when receiving, and only a
            // received value is applied back.
            if (!stream.isWriting)
            {
                targetingCannonBehaviour.SetSpriteAnimationNumber(spriteAnimationNumber);
            }
        }
    }
    #endregion
}
