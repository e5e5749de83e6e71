/*
 * Spins the object on each axis by the given degrees per second, scaled by frame time so the speed
 * does not depend on frame rate.
 */
using UnityEngine;

public class ShineRotate : MonoBehaviour
{
    public float xSpeed;
    public float ySpeed;
    public float zSpeed;

    void Update()
    {
        transform.Rotate(xSpeed * Time.deltaTime,
                         ySpeed * Time.deltaTime,
                         zSpeed * Time.deltaTime);
    }
}
