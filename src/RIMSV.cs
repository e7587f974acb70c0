/*
 * Gives the object a small random tilt on start and keeps its first child upright. It plays the
 * zalp particle system once, when the child named FIT reports that its fuse has finished.
 */
using UnityEngine;

public class RIMSV : MonoBehaviour
{
    public ParticleSystem zalp;
    bool zalpa;

    float anglex;
    float anglez;


    void Start()
    {
        anglex = Random.Range(-2f, 2f);
        anglez = Random.Range(-2f, 2f);

        transform.Rotate(anglex, 0, anglez);

        transform.GetChild(0).eulerAngles = Vector3.zero;
    }

    void Update()
    {
        if (transform.Find("FIT").GetComponent<fitil>().fit_stop && !zalpa)
        {
            zalp.Play();
            zalpa = true;
        }
    }
}
