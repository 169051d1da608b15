/*
 * Drives the fuel and ammo sliders from the assigned player, easing each displayed value toward
 * the player's current percentage on every physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour {
    public Slider shield;
    public Slider fuel;
    public Slider ammo;
    public Slider special;

    float fuelPercent = 1;
    float ammoPrimaryPercent = 1;
    float ammoSecondaryPercent = 1;

    PlayerController player;

    public void Initialize (Camera camera) {
        gameObject.GetComponent<Canvas> ().worldCamera = camera;
    }

    public void SetPlayer (PlayerController player) {
        if (this.player != player) {
            Debug.Log ("player=" + player);
            this.player = player;
        }
    }

    void FixedUpdate () {
        if (player != null) {
            // Each step closes 5% of the remaining gap. A display at 1 chasing 0.5 reads 0.975,
            // then about 0.951, so changes settle over many steps rather than jumping.
            float lerpSpeed = 0.05f;

            fuelPercent = Mathf.Lerp (fuelPercent, player.GetFuelPercent (), lerpSpeed);
            ammoPrimaryPercent = Mathf.Lerp (ammoPrimaryPercent, player.GetAmmoPrimaryPercent (), lerpSpeed);
            ammoSecondaryPercent = Mathf.Lerp (ammoSecondaryPercent, player.GetAmmoSecondaryPercent (), lerpSpeed);

            SetSliderValue (fuel, fuelPercent);
            SetSliderValue (ammo, ammoPrimaryPercent);
            SetSliderValue (special, ammoSecondaryPercent);
        }
    }

    void SetSliderValue (Slider slider, float percent) {
        // normalizedValue maps 0..1 onto the slider's own min to max range.
        slider.normalizedValue = percent;
    }
}
