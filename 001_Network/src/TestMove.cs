/*
 * Each frame, places the object on a sine-driven path around (0, 4, -1) and rotates it by angles
 * that vary with a sine. X and Z swing by 0.3 and Y ranges from 2 to 6.
 */
using UnityEngine;

public class TestMove : MonoBehaviour
{
    void Start()
    {
        
    }
    
    void Update()
    {
        transform.position = new Vector3(Mathf.Sin(Time.time * 0.5f) * 0.3f, 4.0f + Mathf.Sin(Time.time) * 2, -1.0f + Mathf.Sin(Time.time * 0.2f) * 0.3f);
        transform.Rotate(Mathf.Sin(Time.time), Mathf.Sin(Time.time), Mathf.Sin(Time.time));
    }
}
