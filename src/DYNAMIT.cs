using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Firecracker: the explosion effects are created in Start at a fixed world point near the origin,
/// not at the object, and are played once the fuse has burned.
/// </summary>
public class DYNAMIT : MonoBehaviour
{
    [SerializeField] ParticleSystem boom_part;
    [SerializeField] ParticleSystem boom_part2;
    ParticleSystem boomd2;
    ParticleSystem boomd3;

    [SerializeField] GameObject boom_sled;

  

    private float anglex;
    private float angley;
    private float anglez;
    bool boom;

    [SerializeField] List<AudioClip> Expl;

    AudioSource audio;
    void Start()
    {
        audio = transform.GetChild(1).GetComponent<AudioSource>();

        anglex = Random.Range(-3.0f, 3.0f);
        angley = Random.Range(-30f, 30f);
        anglez = Random.Range(-3.0f, 3.0f);
        transform.Rotate(anglex, angley, anglez);
        transform.GetChild(0).eulerAngles = Vector3.zero;

        boomd2 = Instantiate(boom_part, new Vector3(0, 0.35f, 0), Quaternion.identity);
        boomd3 = Instantiate(boom_part2, new Vector3(0, 0.35f, 0), Quaternion.Euler(-90, 0, 0));


    }

    void Update()
    {
        if (transform.Find("FIT").GetComponent<fitil>().fit_stop == true && boom == false)
        {
            audio.minDistance = 20f; //На какой дистанции звук это уже не звук
            audio.maxDistance = 400f; //На какой дистанции звук это уже не слышно
            audio.clip = Expl[Random.Range(0, Expl.Count)]; //Рандомный звук из звуков
            audio.Play();//Воспроизвести
            boomd2.Play(); //Эфффекты пималенького взрыва
            boomd3.Play();

            angley = Random.Range(0, 360); //Мусор, не должен был остаться, но если отключить - выглядит скучноооо
            // The burn mark is placed flat just above the ground at a random turn and is 2.5 times
            // its normal size.
            GameObject boomd_sled = Instantiate(boom_sled, new Vector3(0, 0.001f, 0), Quaternion.Euler(90.0f, 0, angley));
            boomd_sled.transform.localScale = new Vector3(2.5f, 2.5f, 1);
            boomd_sled.transform.Rotate(0, 0, Random.Range(0, 360));
            // Moves the firecracker one unit down to hide it; the boom flag makes the explosion
            // happen only once.
            gameObject.transform.Translate(0, -1, 0); //Уводим со сцены в пустоту


            boom = true;
        }
    }
}
