/*
 * A trigger volume that, when the player enters, turns off the player's movement, head-look and
 * footstep components and fires the Dead animation trigger. fadeTime seconds later it asks
 * FadeControl to fade. The player object is found through the attached Rigidbody when one exists.
 */
using UnityEngine;

public class DeadZone : MonoBehaviour
{
    [SerializeField] private float fadeTime = 0.5f;
    private float fadeTimer;
    private bool playFade = false;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        fadeTimer = fadeTime;
    }

    // Update is called once per frame
    void Update()
    {
        if (playFade)
        {
            // fadeTimer is set only in Start, so the delay counts down once.
            if (fadeTimer > 0)
            {
                fadeTimer -= Time.deltaTime;
            }
            else
            {
                FadeControl.instance.FadeOn(false);
                playFade = false;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (IsPlayer(other))
        {
            // Components are looked up on the Rigidbody's object when one exists, otherwise on the
            // collider's object.
            Component player = other.attachedRigidbody != null ? other.attachedRigidbody : other;
            player.GetComponent<Character>().enabled = false;
            player.GetComponent<BirdLook>().enabled = false;
            player.GetComponent<PlayerFootsteps>().enabled = false;
            player.GetComponentInChildren<Animator>().SetTrigger("Dead");
            playFade = true;
        }
    }

    private bool IsPlayer(Collider other)
    {
        if (other.attachedRigidbody != null)
        {
            return other.attachedRigidbody.CompareTag("Player");
        }

        return other.CompareTag("Player");
    }
}
