using UnityEngine;

public class FinishTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (!IsPlayer(other))
            return;

        // Stops movement, look and footsteps before the white fade starts.
        other.GetComponent<Character>().enabled = false;

        other.GetComponent<BirdLook>().enabled = false;

        other.GetComponent<PlayerFootsteps>().enabled = false;

        FadeControl.instance.FadeOn(true);
    }
    private bool IsPlayer(Collider other)
    {
        // A collider on a tagged Rigidbody counts as the player even if the collider's own object
        // is untagged.
        if (other.attachedRigidbody != null)
            return other.attachedRigidbody.CompareTag("Player");

        return other.CompareTag("Player");
    }
}
