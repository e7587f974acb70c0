/*
 * Tilts the object randomly on start, then waits for the FIT child's fuse to finish. It then plays
 * a sound and a particle effect for a random lifetime between LifeTimeMin and LifeTimeMax seconds.
 * The boom and stop flags make the start and the stop each happen only once.
 */
using UnityEngine;

public class SMOKE : MonoBehaviour
{
    float anglex;
    float angley;
    float anglez;

    bool boom;
    bool stop;

    [SerializeField]
    private float LifeTimeMin;
    [SerializeField]
    private float LifeTimeMax;
    float LifeTime;

    [SerializeField]
    private ParticleSystem part;
    [SerializeField]
    private AudioClip sound;
    [SerializeField]
    private float volume;

    AudioSource audio;

    void Start()
    {
        // Expects the AudioSource on the second child; the first child is the one whose rotation
        // is reset below.
        audio = transform.GetChild(1).GetComponent<AudioSource>();

        anglex = Random.Range(-3f, 3f);
        angley = Random.Range(-30f, 30f);
        anglez = Random.Range(-3f, 3f);

        transform.Rotate(anglex, angley, anglez);

        transform.GetChild(0).eulerAngles = Vector3.zero;

        LifeTime = Random.Range(LifeTimeMin, LifeTimeMax);
    }

    void Update()
    {
        if (transform.Find("FIT").GetComponent<fitil>().fit_stop)
        {
            if (!boom)
            {
                audio.maxDistance = 61;
                audio.volume = volume;
                audio.clip = sound;
                audio.Play();
                part.Play();
                boom = true;
            }

            // The countdown starts only after the fuse stops, so the effect lasts LifeTime seconds
            // after the fuse ends.
            if (LifeTime > 0)
            {
                LifeTime -= Time.deltaTime;
            }
            if (LifeTime <= 0 && !stop)
            {
                audio.Stop();
                part.Stop();
                stop = true;
            }
        }
    }

}
