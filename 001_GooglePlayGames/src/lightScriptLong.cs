using UnityEngine;

public class lightScriptLong : MonoBehaviour
{
    bool Impact;
    public float Sqr;

    // Use this for initialization
    void Start()
    {
        Impact = true;
        gameObject.GetComponent<Light>().intensity = 5;
        // Square of intensity with its sign kept: 5 gives 25.
        Sqr = gameObject.GetComponent<Light>().intensity * gameObject.GetComponent<Light>().intensity * ((gameObject.GetComponent<Light>().intensity < 0) ? -1 : 1);
    }

    // Update is called once per frame
    void Update()
    {
        if (Impact)
        {
            // The step follows frame time: each 1/60 s takes 60 * 25 * 0.00005 = 0.075, so the light
            // reaches 0 in about 1.1 s at any frame rate.
            gameObject.GetComponent<Light>().intensity = gameObject.GetComponent<Light>().intensity - (((Time.deltaTime * 3600) * Sqr) * 0.00005f);
            if (gameObject.GetComponent<Light>().intensity <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
