/*
 * A one-time pickup. While the player is inside the trigger, a prompt is shown, and pressing E
 * consumes the pickup. When useIfTriggered is set, entering consumes it instead. Use notifies
 * EuphoriaController and destroys the object, and the used flag blocks repeats during the rest of
 * that frame.
 */
using UnityEngine;

public class DropInteraction : MonoBehaviour
{
    [Header("Панель с двумя надписями")]
    [SerializeField] private GameObject interactionCanvas;
    [SerializeField] bool useIfTriggered = false;

    private bool playerInRange;
    private bool used;

    private void Awake()
    {
        SetPromptVisible(false);
    }

    private void Update()
    {
        if (!playerInRange || used)
        {
            return;
        }

        // In auto-use mode the E key is ignored.
        if (Input.GetKeyDown(KeyCode.E) && !useIfTriggered)
        {
            Use();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!IsPlayer(other) || used)
        {
            return;
        }

        playerInRange = true;
        SetPromptVisible(true);
        if (useIfTriggered)
        {
            Use();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!IsPlayer(other))
        {
            return;
        }

        playerInRange = false;
        SetPromptVisible(false);
    }

    private bool IsPlayer(Collider other)
    {
        if (other.attachedRigidbody != null)
        {
            return other.attachedRigidbody.CompareTag("Player");
        }

        return other.CompareTag("Player");
    }

    public void Use()
    {
        // Use is public but still requires the player to be inside the trigger.
        if (!playerInRange || used)
        {
            return;
        }

        used = true;
        SetPromptVisible(false);
        Debug.Log("Использовали каплю", this);
        EuphoriaController.instance.UseDrop();
        Destroy(gameObject);
    }

    /// <summary>
    /// Disabling clears the in-range flag, so after re-enabling, the player has to enter the
    /// trigger again.
    /// </summary>
    private void OnDisable()
    {
        playerInRange = false;
        SetPromptVisible(false);
    }

    private void SetPromptVisible(bool visible)
    {
        if (interactionCanvas != null)
        {
            interactionCanvas.SetActive(visible);
        }
    }
}
