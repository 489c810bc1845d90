using UnityEngine;

public class lightScript : MonoBehaviour
{
    bool Impact;
    public float Sqr;

    // Use this for initialization
    void Start()
    {
        Impact = true;
        gameObject.GetComponent<Light>().intensity = 7;
        // Square of intensity with its sign kept: 7 gives 49.
        Sqr = gameObject.GetComponent<Light>().intensity * gameObject.GetComponent<Light>().intensity * ((gameObject.GetComponent<Light>().intensity < 0) ? -1 : 1);
    }

    // Update is called once per frame
    void Update()
    {
        if (Impact)
        {
            // The step follows frame time: each 1/60 s takes 60 * 49 * 0.0001 = 0.294, so the light
            // reaches 0 in about 0.4 s at any frame rate, and holds while paused.
            gameObject.GetComponent<Light>().intensity = gameObject.GetComponent<Light>().intensity - (((Time.deltaTime * 3600) * Sqr) * 0.0001f);
            if (gameObject.GetComponent<Light>().intensity <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
