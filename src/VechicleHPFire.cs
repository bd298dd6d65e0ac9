/*
 * Shows smoke and fire according to a health ratio, with both off at start.
 */
using UnityEngine;

public class VechicleHPFire : MonoBehaviour {

    public ParticleSystem smoke;
    public ParticleSystem fire;

    private void Start () {
        Reset();
    }

    public void Evaluate ( float ratio ) {
        // Boundary values fall into the lower band: a ratio of 0.9 shows smoke only, and 0.5 shows
        // both fire and smoke. Negative ratios also land in the fire band.
        if ( ratio > 0.9f ) { // 90 - 100
            fire.gameObject.SetActive(false);
            smoke.gameObject.SetActive(false);
        }
        else if ( ratio <= 0.9f && ratio > 0.5f ) { // 50 - 90
            fire.gameObject.SetActive(false);
            smoke.gameObject.SetActive(true);
        }
        else { // 0 - 50
            fire.gameObject.SetActive(true);
            smoke.gameObject.SetActive(true);
        }
    }

    public void Reset () {
        smoke.gameObject.SetActive(false);
        fire.gameObject.SetActive(false);
    }

}
