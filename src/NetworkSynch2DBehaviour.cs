/*
 * Synchronizes a 2D rigidbody's position, velocity, angular velocity and rotation through a
 * network view. Extra player data follows when a PlayerController is attached.
 */
using UnityEngine;

public class NetworkSynch2DBehaviour : MonoBehaviour {

    #region SEND_RECEIVE

    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        float posx = GetComponent<Rigidbody2D>().position.x;
        float posy = GetComponent<Rigidbody2D>().position.y;
        float velx = GetComponent<Rigidbody2D>().velocity.x;
        float vely = GetComponent<Rigidbody2D>().velocity.y;

        float angveloz = GetComponent<Rigidbody2D>().angularVelocity;
        float rotz = GetComponent<Rigidbody2D>().rotation;

        // Serialize writes these locals when sending and overwrites them when receiving, so both
        // sides must keep this exact field order.
        stream.Serialize(ref posx);
        stream.Serialize(ref posy);
        stream.Serialize(ref velx);
        stream.Serialize(ref vely);
        stream.Serialize(ref angveloz);
        stream.Serialize(ref rotz);

        // synchronize custom network data for player objects
        PlayerController playerController = this.gameObject.GetComponent<PlayerController>();
        if (playerController != null)
        {
            playerController.SerializeProperties(ref stream);
        }

        // On receipt the rigidbody is updated only after every field, including player data, has
        // been read.
        if (!stream.isWriting)
        {
            GetComponent<Rigidbody2D>().position = new Vector2(posx, posy);
            GetComponent<Rigidbody2D>().velocity = new Vector2(velx, vely);
            GetComponent<Rigidbody2D>().angularVelocity = angveloz;
            GetComponent<Rigidbody2D>().rotation = rotz;
        }
    }

    #endregion
}
