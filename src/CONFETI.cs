/*
 * Gives the object a small random tilt and yaw on start. On the first frame its Pyrotechnics
 * component reports activ, it removes the second child, fires the confetti particle burst and
 * plays the sound once.
 */
using UnityEngine;

public class CONFETI : MonoBehaviour
{

    public ParticleSystem zalp;  

    bool zalpa;
    private float anglex;
    private float anglez;
    private float angley;

    // Start is called before the first frame update
    void Start()
    {

        anglex = Random.Range(-3.0f, 3.0f);
        angley = Random.Range(-30, 30);
        anglez = Random.Range(-3.0f, 3.0f);
        transform.Rotate(anglex, angley, anglez);
        // Keeps the first child level whatever tilt the parent received.
        transform.GetChild(0).eulerAngles = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<Pyrotechnics>().activ == true && zalpa == false)
        {
            Destroy(transform.GetChild(1).gameObject);
            zalp.Play();
            GetComponent<AudioSource>().Play();
            // Latches, so the burst and sound happen only once.
            zalpa = true;
        }
    }
}
