/*
 * Burns a fuse once its parent firework is clicked. It spawns fire and smoke particles, plays a
 * sound and slides the fuse along one local axis until it reaches fitil_depth. Wait then counts
 * down: below iskr_stop the sparks stop and the sound gets quieter, and at zero the smoke stops
 * and fit_stop is set. Other components poll fit_stop on their FIT child to start their own
 * effects.
 */
using UnityEngine;

public class fitil : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem fit_fire;
    [SerializeField]
    private ParticleSystem fit_smoke;
    [SerializeField]
    private Vector3 fit_speed;

    /// <summary>
    /// Selects the burn mode: 0 moves down along local y, 1 moves up along y, and 2 moves down
    /// along x. Any other value neither moves the fuse nor counts down Wait, so fit_stop is never
    /// set.
    /// </summary>
    [SerializeField]
    public int pipka;
    [SerializeField]
    public float fireangle;

    [SerializeField]
    private float Wait = 3;
    [SerializeField]
    private float iskr_stop = 2;
    [SerializeField]
    private float fitil_depth = 0.151f;
    [SerializeField]
    private float randomang = 4f;

    bool fit;
    bool zal;
    float anglex;
    float anglez;
    public bool fit_stop;

    ParticleSystem fire;
    ParticleSystem smoke;
    AudioSource audio;

    void Start()
    {
        audio = GetComponent<AudioSource>();

        anglex = Random.Range(-randomang, randomang);
        anglez = Random.Range(-randomang, randomang);

        // Tilts the fuse itself by up to randomang degrees about x and z.
        transform.Rotate(anglex, 0, anglez);
    }

    void Update()
    {
        // Reads the activ flag that the parent's Pyrotechnics sets on click; from then on the fuse
        // runs every frame.
        if (transform.parent.GetComponent<Pyrotechnics>().activ)
        {
            if (!fit)
            {
                fire = Instantiate(fit_fire, gameObject.transform);
                // The particles are parented to the fuse, so they move with it.
                fire.transform.localPosition = new Vector3(0, 0.265f, 0);
                var fireMain = fire.main;
                // startRotation takes radians, so the degree value is converted.
                fireMain.startRotation = fireangle * Mathf.Deg2Rad;
                smoke = Instantiate(fit_smoke, gameObject.transform);
                smoke.transform.localPosition = new Vector3(0, 0.3f, 0);

                fire.Play();
                smoke.Play();
                audio.Play();
                fit = true;
            }

            if (pipka == 0)
            {
                // Wait counts down only once the fuse has reached the depth. Example: with Wait 3
                // and iskr_stop 2, the sparks stop one second after arrival and fit_stop is set
                // two seconds later.
                if (transform.localPosition.y > fitil_depth)
                {
                    transform.Translate(fit_speed * Time.deltaTime);
                }

                if (transform.localPosition.y <= fitil_depth)
                {
                    Wait -= Time.deltaTime;

                    if (Wait < iskr_stop && !zal)
                    {
                        // zal latches, so the volume is halved only once.
                        audio.volume = audio.volume / 2;
                        audio.pitch = 1.5f;
                        fire.Stop();
                        zal = true;
                    }
                }
            }

            if (pipka == 1)
            {
                if (transform.localPosition.y < fitil_depth)
                {
                    transform.Translate(fit_speed * Time.deltaTime);
                }

                if (transform.localPosition.y >= fitil_depth)
                {
                    Wait -= Time.deltaTime;

                    if (Wait < iskr_stop && !zal)
                    {
                        audio.volume = audio.volume / 2;
                        audio.pitch = 1.5f;
                        fire.Stop();
                        zal = true;
                    }
                }
            }

            if (pipka == 2)
            {
                if (transform.localPosition.x > fitil_depth)
                {
                    transform.Translate(fit_speed * Time.deltaTime);
                }

                if (transform.localPosition.x <= fitil_depth)
                {
                    Wait -= Time.deltaTime;

                    if (Wait < iskr_stop && !zal)
                    {
                        audio.volume = audio.volume / 2;
                        audio.pitch = 1.5f;
                        fire.Stop();
                        zal = true;
                    }
                }
            }

            // Restores volume and pitch to 1 after the fuse ends; fit_stop then stays true.
            if (Wait <= 0 && !fit_stop)
            {
                smoke.Stop();
                GetComponent<AudioSource>().Stop();
                audio.volume = 1;
                audio.pitch = 1f;
                fit_stop = true;
            }
        }
    }
}
