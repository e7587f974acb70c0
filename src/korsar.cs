/*
 * Fires a firework in place once it is clicked. Flame, smoke and spark particles start together,
 * then Wait counts down and stops the flame and the sparks at their own thresholds. At zero it
 * plays a random clip from Expl, plays the burst, spawns boom_sled and moves the object one unit
 * down.
 */
using System.Collections.Generic;
using UnityEngine;

public class korsar : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem boomd;

    private ParticleSystem boomd2;

    [SerializeField]
    private GameObject boom_sled;

    [SerializeField]
    private ParticleSystem flame_part;
    [SerializeField]
    private ParticleSystem smoke_part;
    [SerializeField]
    private ParticleSystem iskr_part;
    [SerializeField]
    private int mat_id;
    [SerializeField]
    private List<AudioClip> Expl;
    [SerializeField]
    private float boomSledSize;

    [SerializeField]
    private float Wait = 3;

    [SerializeField]
    private float Wait_smoke = 3;
    [SerializeField]
    private float Wait_iskr = 3;
    [SerializeField]
    private float randomang = 4f;
    [SerializeField]
    private float offset = 0.125f;

    float anglex;
    float angley;
    float anglez;
    bool flame;
    bool smoke;

    AudioSource audios;

    void Start()
    {
        audios = GetComponent<AudioSource>();

        anglex = Random.Range(-randomang, randomang);
        angley = Random.Range(-30f, 30f);
        anglez = Random.Range(-randomang, randomang);

        transform.Rotate(anglex, angley, anglez);

        transform.GetChild(0).eulerAngles = Vector3.zero;
        // The burst is created at start, unparented, at a fixed world position near the origin
        // rather than at this object.
        boomd2 = Instantiate(boomd, new Vector3(0, 0.2f, 0), Quaternion.identity);
    }

    void Update()
    {

        // activ is set by this object's own Pyrotechnics when it is clicked.
        if (GetComponent<Pyrotechnics>().activ)
        {
            Wait -= Time.deltaTime;

            if (!flame)
            {
                audios.Play();
                flame_part.Play();
                smoke_part.Play();
                iskr_part.Play();
                flame = true;
            }

            // Example: with Wait 3 and Wait_smoke 3 the flame stops on the first frame; with
            // Wait_smoke 1 it stops two seconds after ignition. From then on the texture offset on
            // material mat_id is set every frame.
            if (Wait < Wait_smoke)
            {
                flame_part.Stop();
                GetComponent<Renderer>().materials[mat_id].mainTextureOffset = new Vector2(offset, 0);
            }
            // The sparks stop on their own threshold, independent of the flame.
            if (Wait < Wait_iskr)
            {
                iskr_part.Stop();
            }

            // The smoke flag makes the explosion step run only once.
            if (Wait <= 0 && !smoke)
            {
                audios.maxDistance = 300;
                audios.clip = Expl[Random.Range(0, Expl.Count)];
                audios.Play();

                boomd2.Play();
                angley = Random.Range(0, 360);
                // Placed at a fixed world point near the origin, turned 90 degrees about x with a
                // random z angle, and scaled by boomSledSize on x and y.
                Instantiate(boom_sled, new Vector3(0, 0.001f, 0), Quaternion.Euler(90, 0, angley)).transform.localScale = new Vector3(boomSledSize, boomSledSize, 1);
                // Moves the object one unit down along its own y axis.
                gameObject.transform.Translate(0, -1, 0);
                smoke_part.Stop();

                smoke = true;
            }
        }
    }
}
