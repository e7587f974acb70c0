/*
 * Fires a grid of firework shots once the child named FIT reports fit_stop. A coroutine walks rows
 * and columns, spawning a mortar and a shell particle at each cell with a random shot sound, waits
 * a random time between shots, and can pause between rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class bs : MonoBehaviour
{
    bool zalpa;
    /// <summary>
    /// The index of the charge for the current shot. In order mode it cycles 0..Count-2, and
    /// Count-1 is left for the final row when EndPart is set.
    /// </summary>
    public int snaradcount = -1;
    [SerializeField] int z_size = 4;
    [SerializeField] int x_size = 4;

    [SerializeField] float step = 0.3f;
    [SerializeField] float start_x = 0.6f;
    [SerializeField] float start_z = -0.6f;
    private float angley;
    bool start;
    [SerializeField] private ParticleSystem zalp; //ссылка на магазин салюта
    [SerializeField] private ParticleSystem snarad; //ссылка на снаряд
    [SerializeField] float y;

    [SerializeField] float WaitMin;
    [SerializeField] float WaitMax;

    [SerializeField] bool RandomZalp;
    [SerializeField] bool End;
    [SerializeField] bool EndPart;


    [SerializeField] public float EndMin;
    [SerializeField] public float EndMax;

    public List<ParticleSystem> Zaradi;

    public List<AudioClip> ShotSound;
    public List<AudioClip> ZaradSound;
    public List<AudioClip> TreskSound;
    public List<AudioClip> ShellkSound;

    AudioSource shot_audio;   
    private void Start()
    {
        angley = Random.Range(-30f, 30f);
        transform.Rotate(0, angley, 0);                                  //Рандомизация поворотов
        shot_audio = transform.GetChild(1).GetComponent<AudioSource>();  //Запись нужных компонентов в естественном пути

    }


    void Update()
    {
        if (transform.Find("FIT").GetComponent<fitil>().fit_stop && start == false) //Запуск по триггерной системе
        {
            shot_audio.spatialBlend = 0.75f;
            shot_audio.minDistance = 20f;
            shot_audio.maxDistance = 250f;
            StartCoroutine(Zalp_Event()); //Запуск

            start = true; //Что бы оно не перезапускалось много раз
        }
    }
    /// <summary>
    /// Rows run from 0 to z_size inclusive, and so do columns, so the defaults give 5×5 = 25 shots.
    /// </summary>
    private IEnumerator Zalp_Event()
    {
        float step_x = -step;
        for (int n = 0; n <= z_size; n++)
        {
            if (n == z_size && End == true)
            {
                WaitMin = EndMin;
                WaitMax = EndMax;
            }

            float z = start_z + n * step;

            // Flipping the start and the step each row makes a zigzag path. With 0.6 and 0.3, row
            // 0 runs x from -0.6 to 0.6 and row 1 runs back from 0.6 to -0.6. The start_x field
            // stays flipped after the coroutine ends.
            start_x = -start_x;
            step_x = -step_x;

            for (int i = 0; i <= x_size; i++)
            {
                if (RandomZalp == true) //Если на случайное, то оно случайное
                {
                    // Random.Range with ints excludes the maximum, so this picks 0..Count-2 and
                    // never the last charge.
                    snaradcount = Random.Range(0, Zaradi.Count - 1); //снаряд из заряда
                }
                else
                {
                    // With 4 charges, the sequence runs 0,1,2,0,1,2.
                    if (snaradcount == Zaradi.Count - 2)
                    {
                        snaradcount = -1;
                    }
                    snaradcount++;
                }

                if (EndPart & n == z_size)
                {
                    snaradcount = Zaradi.Count - 1;
                }

                float shotWait = Random.Range(WaitMin, WaitMax); //Жду сколько короч..

                float x = start_x + i * step_x;

                ParticleSystem zalpClone = Instantiate(zalp, gameObject.transform);
                zalpClone.transform.localPosition = new Vector3(x, y, z); //Запускаем...    
                zalpClone.Play();

                ParticleSystem snaradClone = Instantiate(snarad, gameObject.transform); //Снаряд
                snaradClone.transform.localPosition = new Vector3(x, y, z); //Запуск...
                snaradClone.Play();

                shot_audio.clip = ShotSound[Random.Range(0, ShotSound.Count)];  //Эффект выстрела
                shot_audio.Play();

                yield return new WaitForSeconds(shotWait); //Ждаем некоторое время
            }

            // When End is set, the last row uses the End wait times per shot instead, and no pause
            // comes between rows.
            if (End == false)
            {
                yield return new WaitForSeconds(Random.Range(EndMin, EndMax)); //Ждем время конца
            }
        }
    }
}
