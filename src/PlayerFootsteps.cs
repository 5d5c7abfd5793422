/*
 * Plays a random footstep clip at a fixed interval while the CharacterController is grounded and
 * moving fast enough along world z. Stopping or leaving the ground resets the timer, so the first
 * step sounds on the first frame of renewed movement.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerFootsteps : MonoBehaviour
{
    [Header("Звук")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip[] footstepClips;

    [Header("Настройки")]
    [SerializeField, Min(0.05f)] private float stepInterval = 0.4f;
    [SerializeField, Min(0.01f)] private float minMoveSpeed = 0.1f;
    [SerializeField, Range(0f, 1f)] private float volume = 1f;

    private CharacterController controller;
    private float stepTimer;

    private void Awake()
    {
        controller = GetComponent<CharacterController>();
    }

    private void LateUpdate()
    {
        // Only z velocity counts, so sideways or vertical motion alone plays no steps.
        bool isMoving = Mathf.Abs(controller.velocity.z) > minMoveSpeed;

        if (!controller.isGrounded || !isMoving)
        {
            stepTimer = 0f;
            return;
        }

        stepTimer -= Time.deltaTime;

        if (stepTimer <= 0f)
        {
            PlayFootstep();
            stepTimer = stepInterval;
        }
    }
    /// <summary>
    /// The new interval applies from the next step, since the running timer keeps its current
    /// value.
    /// </summary>
    public void SetInterval(float set)
    {
        stepInterval = set;
    }

    private void PlayFootstep()
    {
        if (audioSource == null || footstepClips == null || footstepClips.Length == 0)
            return;

        AudioClip clip = footstepClips[Random.Range(0, footstepClips.Length)];

        if (clip != null)
        {
            audioSource.PlayOneShot(clip, volume);
        }
    }
}
