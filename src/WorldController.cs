/*
 * Empty behaviour: Start and Update do nothing.
 */
using UnityEngine;

public class WorldController : MonoBehaviour
{

    void Start()
    {
        
    }
    
    void Update()
    {
        
    }
}
