/*
 * Each frame it keeps this object under the assigned transform, following its x and z while
 * keeping its own height.
 */
using UnityEngine;

public class PlatformPosition : MonoBehaviour
{

    [Header("Components")]
    [SerializeField] private Transform Character;
    void Update()
    {
        transform.position = new Vector3(Character.position.x, transform.position.y, Character.position.z);
    }
}
