using UnityEngine;

public class FinishTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (!IsPlayer(other))
            return;

        // Stops movement, look and footsteps before the white fade starts. They sit on the tagged
        // Rigidbody's object when the collider is a child of it.
        Component player = other.attachedRigidbody != null ? other.attachedRigidbody : other;
        player.GetComponent<Character>().enabled = false;

        player.GetComponent<BirdLook>().enabled = false;

        player.GetComponent<PlayerFootsteps>().enabled = false;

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
