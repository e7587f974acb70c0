/*
 * Plays a sparkler-style burn once the Pyrotechnics component on the same object reports activ: it
 * starts the flame and sound, then scrolls a texture and lowers the flame each frame. Near the end
 * it fades the sound, and it stops both once the offset passes 0.74. Start gives the object a
 * random tilt.
 */
using UnityEngine;

public class BENGAL : MonoBehaviour
{
    private float anglex;
    private float anglez;

    public ParticleSystem fire;    
    bool stop;
       
    void Start()
    {
        anglex = Random.Range(-5.0f, 5.0f);               
        anglez = Random.Range(-5.0f, 5.0f);
           
          

        transform.Rotate(anglex, 0 , anglez);
     
    }
    /// <summary>
    /// Burn progress, used as the vertical texture offset. It rises 0.02 per second, so going from
    /// 0.245 to 0.74 takes about 24.75 seconds.
    /// </summary>
    public float offset=0.245f;
    // Update is called once per frame
    void Update()
    {

        if (GetComponent<Pyrotechnics>().activ== true )
        {
            if (offset < 0.74f)
            {
                if (stop == false)
                {
                    fire.Play();
                    GetComponent<AudioSource>().Play();
                    stop = true;
                }


                offset += 0.02f*Time.deltaTime;
                fire.transform.Translate(0, -0.07f*Time.deltaTime, 0);
              
                GetComponent<Renderer>().materials[2].mainTextureOffset = new Vector2(-0.111111f, offset);

            }
            if (offset > 0.7f && stop == true)
            {
                // Fades over the last 0.04 of progress: at 0.72 the volume is 1 - 0.02*22 = 0.56.
                GetComponent<AudioSource>().volume = 1- (offset - 0.7f)*22;

            }
            // Progress stays at 0.74 or above from here on, so the flame and sound never restart.
            if (offset >= 0.74f && stop == true)
            {
                    fire.Stop();
                    GetComponent<AudioSource>().Stop();
                    stop = false;
            }

        }

    }
}
