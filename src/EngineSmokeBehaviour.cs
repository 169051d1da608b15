/*
 * Animates a smoke puff on each physics step: it can fade its shader tint alpha by 0.01, pulse its
 * scale and spin at 30 degrees per second, and it removes itself as soon as its position is inside
 * level terrain.
 */
using UnityEngine;

public class EngineSmokeBehaviour : MonoBehaviour {

	public float lifeTime = 5f;
	public bool rotation;
	public bool variableSize;
	public float startSize = 5f;
	public bool fadeAlpha;

	private float startLife;
		
	void Start () {
		startLife = Time.time;
	}
	
	void FixedUpdate () {
		if ( fadeAlpha ) {
			Color color = GetComponent<Renderer>().material.GetColor("_TintColor");
			GetComponent<Renderer>().material.SetColor("_TintColor", new Color(color.r, color.g, color.b, color.a - 0.01f ));
		}
		if ( variableSize ) {
			// Scale is 7 at birth, smallest at lifeTime/2 (7 − 5 = 2 with the defaults), and back
			// to 7 at lifeTime.
			gameObject.transform.localScale = new Vector3( 7 - startSize*Mathf.Sin( Mathf.PI*(Time.time-startLife)/lifeTime), 7 - startSize*Mathf.Sin( Mathf.PI*(Time.time-startLife)/lifeTime), gameObject.transform.localScale.z );
		}
		if ( rotation ) {
			gameObject.transform.rotation = Quaternion.Euler(0,0,(Time.time-startLife)*30);
		}
		if ( PixelLevel.instance.CheckCollision( transform.position.x, transform.position.y, false ) != CollisionType.NO_COLLISION) {
			Destroy(gameObject);
		}
	}
	
}
