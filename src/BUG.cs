using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ground spinner: once lit it spins faster and faster and then drifts across the ground for
/// about 2.75 to 3 seconds before bursting.
/// </summary>
public class BUG : MonoBehaviour
{

    private float angley;
    bool start;
    bool stop;
    float speed;
    float speed2;

    float posx;
    float posx2;
    float posz;
    float posz2;

    float wait;

    [SerializeField] ParticleSystem fire;

    [SerializeField] ParticleSystem boom;
    [SerializeField] ParticleSystem smoke;

    [SerializeField] List<AudioClip> bugsound;

    AudioSource audio;
    // Start is called before the first frame update
    void Start()
    {
        wait = Random.Range(2.75f, 3f);
        angley = Random.Range(-60f, 60f);
        transform.Rotate(0, angley, 0);

        posx = Random.Range(-5f, 5f);
        posz = Random.Range(-5f, 5f);

        audio = transform.GetChild(1).GetComponent<AudioSource>();

    }
      

    // Update is called once per frame
    void Update()
    {
        if (transform.Find("FIT").GetComponent<fitil>().fit_stop == true) //Fit это почему-то Fit и является "Следом фитильным", которого ты сжигаешь
        {
            if (wait > 0)
            {
                wait -= Time.deltaTime; //Таймер огонька, получается что сколько времени горит огонек, ракетки тоже

                // The spin drops by 100 every frame down to about -6000, so its speed depends on
                // the frame rate.
                if (speed > -6000)
                {
                    speed -= 100;
                }

                // The spinner starts to drift only after the spin passes -4500, which takes 45
                // frames.
                if (speed < -4500) //Здесь - стабильное отворачивание для вылета
                {
                    if (speed2 < 50)
                    {
                        speed2 += 0.275f;
                    }
                    posx2 += posx * Time.deltaTime;
                    posz2 += posz * Time.deltaTime;

                    transform.Translate(0, speed2 * Time.deltaTime, 0); //Работа с пустым обьектом на пролет ракетки
                    transform.position = new Vector3(posx2, transform.position.y, posz2);
                }
                transform.Rotate(0, speed * Time.deltaTime, 0); //Крутим ракетку если горим
                if (start == false)
                {
                    // The drift starts from where the spinner stands when it catches.
                    posx2 = transform.position.x;
                    posz2 = transform.position.z;
                    Destroy(transform.GetChild(0).gameObject); //Удаляем хрегнь под пламенем

                    fire.Play(); //Запуск пламени

                    // Only clips 0 to 2 are chosen for burning; clip 3 is kept for the burst, so
                    // the list needs at least four clips.
                    audio.clip = bugsound[Random.Range(0, 3)]; //Звуку выбираем случайный
                    audio.minDistance = 10f;//На расстоянии с которого звук становится услышным
                    audio.maxDistance = 200f;//На расстоянии, с котрого звук становится неуслышным
                    audio.Play(); //Воспроизвести

                    start = true; //Говорим что мы запустились
                }
            }
            if (wait <= 0 && stop == false)  //Если заполнили таймер даем звук и эффекты краша, этот краш случается только если призошел полет (в коде)
            {
                Instantiate(boom, transform.position, Quaternion.identity).Play(); 
                Instantiate(smoke, transform.position, Quaternion.identity).Play();

                fire.Stop();

                audio.clip = bugsound[3];

                audio.Play();

                stop = true; //Мы остановлены

                // Instead of being destroyed, the spinner is moved below the ground once the burst
                // has played.
                transform.position = new Vector3(0, -1, 0); //Удаляем (спавним под поверхность штоит)
            }
        }
    }
}
