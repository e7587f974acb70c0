/*
 * Flies a shell launched from a parent object. On start it reads snaradcount from the parent's bs
 * component, picks a random tilt, speed and lifetime, and schedules its own destruction after
 * waitDestr seconds. When the lifetime ends it spawns the matching burst and smoke under the
 * parent, stops its own particles and plays a clip chosen by the burst's tag. Bursts tagged Shell
 * also get a second, delayed clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class snarad : MonoBehaviour
{
    [SerializeField]
    private float waitShell = 1.25f;

    bool play;
    [SerializeField]
    private ParticleSystem smoke;

    AudioSource audio;

    [SerializeField]
    private float AngleMin;
    [SerializeField]
    private float AngleMax;


    [SerializeField]
    private float SpeedMin;
    [SerializeField]
    private float SpeedMax;
    float Speed;

    [SerializeField]
    private float LifeTimeMin;
    [SerializeField]
    private float LifeTimeMax;
    [SerializeField]
    private float waitDestr;
    float LifeTime;

    bool boom;

    int zaradcount;

    void Start()
    {
        // The index into the parent's Zaradi list used for the burst, read once at start.
        zaradcount = transform.parent.GetComponent<bs>().snaradcount;

        Speed = Random.Range(SpeedMin, SpeedMax);
        LifeTime = Random.Range(LifeTimeMin, LifeTimeMax);
        audio = GetComponent<AudioSource>();

        transform.Rotate(Random.Range(AngleMin, AngleMax), 0, Random.Range(AngleMin, AngleMax));

        // Destruction is scheduled whatever happens to the burst; if waitDestr is shorter than
        // LifeTime plus waitShell, the burst or the delayed clip never happens.
        Destroy(gameObject, waitDestr);
    }

    void Update()
    {
        if (LifeTime > 0)
        {
            LifeTime -= Time.deltaTime;

            // Speed drops by 10 units per second, so the shell slows down and can reverse.
            // Example: starting at 30, it reaches zero after 3 seconds.
            Speed -= 10 * Time.deltaTime;
            transform.Translate(0, Speed * Time.deltaTime, 0);
        }

        if (LifeTime <= 0 && !boom)
        {
            // The burst is parented to the launcher, not to this shell, so it survives the shell's
            // destruction.
            var zaradSpawn = Instantiate(transform.parent.GetComponent<bs>().Zaradi[zaradcount], transform.position, Quaternion.identity, gameObject.transform.parent);
            zaradSpawn.Play();
            Instantiate(smoke, transform.position, Quaternion.identity, gameObject.transform.parent).Play();
            GetComponent<ParticleSystem>().Stop();

            List<AudioClip> boomSound = transform.parent.GetComponent<bs>().ZaradSound;
            List<AudioClip> treskSound = transform.parent.GetComponent<bs>().TreskSound;

            // Bursts tagged Tresk use TreskSound; all others use ZaradSound.
            if (zaradSpawn.tag == "Tresk")
            {
                audio.clip = treskSound[Random.Range(0, treskSound.Count)];
            }
            else
            {
                audio.clip = boomSound[Random.Range(0, boomSound.Count)];
            }

            if (zaradSpawn.tag == "Shell")
            {
                StartCoroutine(Shell());
            }

            audio.Play();
            boom = true;
        }
    }

    /// <summary>
    /// After waitShell seconds, plays one more clip from ShellkSound on the same AudioSource.
    /// </summary>
    IEnumerator Shell()
    {
        yield return new WaitForSeconds(waitShell);

        List<AudioClip> ShellSound = transform.parent.GetComponent<bs>().ShellkSound;
        audio.clip = ShellSound[Random.Range(0, ShellSound.Count)];
        audio.Play();
    }
}
