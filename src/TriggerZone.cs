/*
 * When the player enters this trigger, it activates one list of objects and deactivates another.
 * This repeats on every entry and is never undone, and deactivation runs last, so an object in
 * both lists ends up inactive.
 */
using UnityEngine;

public class TriggerZone : MonoBehaviour
{
    [SerializeField] GameObject[] enabeledObject;
    [SerializeField] GameObject[] desabeledObject;

    private void OnTriggerEnter(Collider other)
    {
        if (!IsPlayer(other))
            return;

        setActiveObjects();
    }
    void setActiveObjects()
    {
        foreach (GameObject obj in enabeledObject)
        {
            obj.SetActive(true);
        }
        foreach(GameObject obj in desabeledObject)
        {
            obj.SetActive(false);
        }
    }

    private bool IsPlayer(Collider other)
    {
        if (other.attachedRigidbody != null)
            return other.attachedRigidbody.CompareTag("Player");

        return other.CompareTag("Player");
    }
}
