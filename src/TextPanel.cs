/*
 * Fades a world-space text in while the player is inside this trigger and out after they leave;
 * Start gives the canvas the main camera and makes the text transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextPanel : MonoBehaviour
{
    [SerializeField] private Text text;
    [SerializeField] private float SpeedView = 4f;

    private Color color;

    private bool view;

    private void Start()
    {
        GetComponentInChildren<Canvas>().worldCamera = Camera.main;
        color = text.color;
        color.a = 0;
        text.color = color;
    }
    private void Update()
    {
        if(view)
        {
            // Each frame closes SpeedView * deltaTime of the gap, for example 4 * 0.016 ≈ 6%, so
            // the fade slows near its end.
            color.a = Mathf.Lerp(color.a, 1f, SpeedView*Time.deltaTime);
        }
        else
        {
            color.a = Mathf.Lerp(color.a, 0f, SpeedView*Time.deltaTime);
        }

        text.color = color;

    }
    private void OnTriggerEnter(Collider other)
    {
        if (!IsPlayer(other))
            return;

        view = true;
    }
    private void OnTriggerExit(Collider other)
    {
        if (!IsPlayer(other))
            return;

        view = false;
    }

    /// <summary>
    /// A collider on a child of the player's Rigidbody is matched through the Rigidbody's tag.
    /// </summary>
    private bool IsPlayer(Collider other)
    {
        if (other.attachedRigidbody != null)
            return other.attachedRigidbody.CompareTag("Player");

        return other.CompareTag("Player");
    }

}
