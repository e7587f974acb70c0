/*
 * Launches a rocket once the FIT child's fuse has finished. For a random lifetime it climbs with
 * rising speed while it wobbles and drifts. At the end it spawns burst and smoke effects at its
 * position, moves itself below the ground and plays a closing clip. Start tints the copied fire
 * trail and the trail's first child with FIRE_COLOR, tilts the rocket randomly and draws the drift
 * rates.
 */
using System.Collections.Generic;
using UnityEngine;

public class rocket : MonoBehaviour
{
    private float speed;
    [SerializeField]
    private float max_speed;
    float angle;

    [SerializeField]
    private float forward = 0.1f;
    [SerializeField]
    private float veterMin;
    [SerializeField]
    private float veterMax;

    float anglex;
    float angley;
    float anglez;

    [SerializeField]
    private float LifeTimeMin;
    [SerializeField]
    private float LifeTimeMax;
    float LifeTime;

    [SerializeField]
    private ParticleSystem fire;
    /// <summary>
    /// A copy of fire parented to the rocket at local offset pos; only this copy is played and
    /// stopped.
    /// </summary>
    ParticleSystem fire2;
    [SerializeField]
    private ParticleSystem boom;
    [SerializeField]
    private ParticleSystem smoke;

    [SerializeField]
    public List<AudioClip> VzletSound;
    [SerializeField]
    public List<AudioClip> BoomSound;
    [SerializeField]
    public List<AudioClip> TreskSound;

    [SerializeField]
    private Vector3 pos;
    [SerializeField]
    private Gradient FIRE_COLOR;

    AudioSource audio;

    bool start;
    bool stop;

    void Start()
    {
        fire2 = Instantiate(fire, gameObject.transform);
        fire2.transform.localPosition = pos;
        var fireMain = fire2.main;
        fireMain.startColor = new ParticleSystem.MinMaxGradient(FIRE_COLOR);
        var fireChildMain = fire2.transform.GetChild(0).GetComponent<ParticleSystem>().main;
        fireChildMain.startColor = new ParticleSystem.MinMaxGradient(FIRE_COLOR);

        anglex = Random.Range(-4f, 4f);
        angley = Random.Range(-30f, 30f);
        anglez = Random.Range(-4f, 4f);

        transform.Rotate(anglex, angley, anglez);

        // Reuses anglex and anglez as drift rates, in degrees per second, drawn between veterMin
        // and veterMax.
        anglex = Random.Range(veterMin, veterMax);
        anglez = Random.Range(veterMin, veterMax);

        LifeTime = Random.Range(LifeTimeMin, LifeTimeMax);

        audio = transform.GetChild(0).GetComponent<AudioSource>();
    }

    void Update()
    {
        if (transform.Find("FIT").GetComponent<fitil>().fit_stop)
        {
            if (LifeTime > 0)
            {
                if (!start)
                {
                    fire2.Play();
                    audio.clip = VzletSound[Random.Range(0, VzletSound.Count)];
                    audio.spatialBlend = 0.5f;
                    audio.minDistance = 10;
                    audio.maxDistance = 350;
                    audio.Play();
                    start = true;
                }
                LifeTime -= Time.deltaTime;

                // Speed grows by forward per frame, not per second, until it reaches or slightly
                // passes max_speed. Example: with forward 0.1 and max_speed 20, full speed comes
                // after 200 frames.
                if (speed < max_speed)
                {
                    speed += forward;
                }
                // PingPong over 0.2 makes a triangle wave, so angle swings between 1.2 and -1.2
                // degrees. It is applied each frame without deltaTime, while the drift is scaled
                // by deltaTime.
                angle = (0.1f - Mathf.PingPong(Time.time, 0.2f)) * 12;
                // Moves along the rocket's own y axis, which points wherever the tilts have turned
                // it.
                transform.Translate(0, speed * Time.deltaTime, 0);
                transform.Rotate(angle + anglex * Time.deltaTime, 0, angle + anglez * Time.deltaTime);
            }
            if (LifeTime <= 0 && !stop)
            {
                // The burst takes the rocket's rotation with x turned back by 90 degrees.
                Instantiate(boom, transform.position, Quaternion.Euler(transform.eulerAngles.x - 90, transform.eulerAngles.y, transform.eulerAngles.z)).Play();
                Instantiate(smoke, transform.position, Quaternion.identity).Play();
                fire2.Stop();
                // Parks the rocket at a fixed point below the origin rather than destroying it;
                // the child AudioSource plays the closing clip from there.
                transform.position = new Vector3(0, -2, 0);

                // TreskSound clips take priority; BoomSound is used only when TreskSound is empty.
                if (TreskSound.Count > 0)
                {
                    audio.clip = TreskSound[Random.Range(0, TreskSound.Count)];
                }
                else
                {
                    audio.clip = BoomSound[Random.Range(0, BoomSound.Count)];
                }
                audio.Play();

                stop = true;
            }
        }
    }

}
