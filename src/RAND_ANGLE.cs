/*
 * Tilts the object on start by a random angle of up to randoma_xz degrees about x and z and up to
 * randoma_y degrees about y. It then sets the first child's world rotation to zero so the child
 * stays upright.
 */
using UnityEngine;

public class RAND_ANGLE : MonoBehaviour
{
    public bool create_fitil = true;

    public GameObject fitil;
    public Vector3 fitil_pos = Vector3.zero;

    public float fitil_depth;
    public float fitil_speed;

    public bool random_anglxz = true;
    public float randoma_xz = 4f;
    public float randoma_y = 30f;
    float anglex;
    float angley;
    float anglez;

    void Start()
    {
        anglex = Random.Range(-randoma_xz, randoma_xz);
        angley = Random.Range(-randoma_y, randoma_y);
        anglez = Random.Range(-randoma_xz, randoma_xz);

        transform.Rotate(anglex, angley, anglez);

        transform.GetChild(0).eulerAngles = Vector3.zero;
    }

    void Update()
    {

    }
}
