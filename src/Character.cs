/*
 * Moves a player on a CharacterController along world Z only, turns it to face forward or back,
 * and handles gravity plus curve-shaped jumps with coyote time. Update first moves the camera,
 * then Movement uses the verticalVelocity from the previous Gravitation. Gravitation then reads
 * isGrounded as left by this frame's Move. Along the way it feeds Animator parameters and the
 * footstep interval, and it exposes speed, jump and footstep values to EuphoriaController through
 * a get/set pair.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
    public static Character instance;

    [Header("Camera")]
    [SerializeField] private Vector3 CameraOffset;
    [SerializeField] private float LerpSpeed = 2f;
    private Camera _camera;

    [Header("Animator")]
    [SerializeField] private Animator _anim;
    private float moveForce;

    [Header("Move")]
    [SerializeField] private float moveSpeed = 5f;
    [SerializeField, Range(0f, 1f)] private float AnimationMoveSpeed = 1f;
    [SerializeField] private float footStep = 0.2f;

    [Header("Rotate")]
    [SerializeField] private float rotationSpeed = 12f;
    private Quaternion targetRotation;

    [Header("Gravitation")]
    [SerializeField] private float gravity = -20f;

    [Header("Прыжок")]
    [SerializeField, Min(0f)] private float jumpForce = 8f;
    [SerializeField, Min(0f)] private float coyoteTime = 0.3f;
    [SerializeField] private AnimationCurve jumpCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
    [SerializeField, Min(0.01f)] private float jumpCurveSpeed = 2f;

    private bool grounded;
    private bool isJumping;
    private float jumpCurveTime;
    private float coyoteTimer;
    private CharacterController characterController;
    private CharacterAudioEffects audioEffects;
    private PlayerFootsteps playerFootsteps;
    private float verticalVelocity;

    private void Awake()
    {
        instance = this;
    }


    private void Start()
    {
        characterController = GetComponent<CharacterController>();
        audioEffects = GetComponent<CharacterAudioEffects>();
        playerFootsteps = GetComponent<PlayerFootsteps>();
        targetRotation = transform.rotation;
        _camera = Camera.main;
        // Places the camera at the offset right away, so the first Lerp does not sweep in from its
        // scene position. The offset is added along world axes and does not turn with the
        // character.
        _camera.transform.position = transform.position + Vector3.up * CameraOffset.y + Vector3.forward * CameraOffset.z + Vector3.right * CameraOffset.x;
    }

    private void Update()
    {
        CameraTransformUpdate();
        Movement();
        Gravitation();
    }

    private void Movement()
    {
        float horizontalInput = Input.GetAxisRaw("Horizontal");

        // Positive Horizontal input moves toward negative world Z.
        Vector3 motion = new Vector3(
            0f,
            verticalVelocity,
            -horizontalInput * moveSpeed);

        CollisionFlags collisionFlags =
            characterController.Move(motion * Time.deltaTime);

        RotateToDirection(horizontalInput);
        // Turns at most rotationSpeed degrees per second; at the default 12, a full 180° turn
        // takes 15 s.
        transform.rotation = Quaternion.RotateTowards(
            transform.rotation,
            targetRotation,
            rotationSpeed * Time.deltaTime);

        StopJumpIfHitCeiling(collisionFlags);

        // Eases the animator's Move value toward the absolute input at a rate of 8 per second.
        moveForce = Mathf.Lerp(moveForce, Mathf.Abs(horizontalInput), 8f * Time.deltaTime);
        _anim.SetFloat("Move", moveForce);
        _anim.SetFloat("Speed", AnimationMoveSpeed);
        _anim.SetBool("Grounded", grounded);
        playerFootsteps.SetInterval(footStep);
    }

    private void Gravitation()
    {
        // A controller touching ground counts as grounded only when it is not in a jump and not
        // rising, so the takeoff frame is not treated as landed.
        grounded = characterController.isGrounded &&
                   !isJumping &&
                   verticalVelocity <= 0f;

        if (grounded)
        {
            if (coyoteTimer < coyoteTime)
            {
                coyoteTimer = coyoteTime;
            }

            // A small downward speed keeps the controller pressed to the ground so that isGrounded
            // stays true.
            verticalVelocity = -2f;
        }
        else if (coyoteTimer > 0f)
        {
            coyoteTimer -= Time.deltaTime;
        }

        bool wantsToJump = Input.GetKeyDown(KeyCode.Space);
        // A jump is allowed on the ground or up to coyoteTime (default 0.3 s) after leaving it.
        // Zeroing the timer prevents a second jump from the same window.
        if ((grounded || coyoteTimer > 0f) && wantsToJump)
        {
            isJumping = true;
            grounded = false;
            coyoteTimer = 0f;
            jumpCurveTime = 0f;
            _anim.SetTrigger("Jump");

            // Передача номера в аудио плеер, чтобы выбрать нужный звук из списка эффектов
            audioEffects.PlayEffect(1);
        }

        if (isJumping)
        {
            // While jumping, vertical speed follows the curve instead of gravity. With the default
            // 1→0 linear curve, jumpForce 8 and jumpCurveSpeed 2, speed falls from 8 to 0 over 0.5
            // s. The value at curve time 1 is applied once before gravity takes over.
            verticalVelocity = jumpForce * jumpCurve.Evaluate(jumpCurveTime);

            if (jumpCurveTime >= 1f)
            {
                isJumping = false;
            }
            else
            {
                jumpCurveTime = Mathf.Min(
                    jumpCurveTime + Time.deltaTime * Mathf.Max(0.01f, jumpCurveSpeed),
                    1f);
            }
        }
        else
        {
            verticalVelocity += gravity * Time.deltaTime;
        }
    }

    private void StopJumpIfHitCeiling(CollisionFlags collisionFlags)
    {
        bool hitCeiling =
            (collisionFlags & CollisionFlags.Above) != 0;

        // Hitting a ceiling ends the jump only while it is still rising.
        if (!hitCeiling || !isJumping)
        {
            return;
        }

        if (verticalVelocity <= 0f)
        {
            return;
        }

        isJumping = false;
        jumpCurveTime = 1f;
        verticalVelocity = 0f;
    }

    private void RotateToDirection(float direction)
    {

        // Small input leaves the last target rotation in place, so the character keeps facing the
        // way it last moved.
        if (Mathf.Abs(direction) < 0.01f)
            return;

        // Прописка направления куда должен смотреть персонаж
        Vector3 targetDirection = direction > 0 ? Vector3.forward : Vector3.back;

        // Обновление поворота в переменную

        targetRotation = Quaternion.LookRotation(targetDirection);

    }

    private void CameraTransformUpdate()
    {
        _camera.transform.position = Vector3.Lerp(_camera.transform.position, transform.position + Vector3.up * CameraOffset.y + Vector3.forward * CameraOffset.z + Vector3.right * CameraOffset.x, LerpSpeed * Time.deltaTime);
        // Camera rotation is fixed every frame to look along +X.
        _camera.transform.rotation = Quaternion.Euler(0, 90, 0);
    }

    public EuphoriaController.CharacterStats GetEuphoriaParameters()
    {
        return new EuphoriaController.CharacterStats(
            moveSpeed,
            AnimationMoveSpeed,
            jumpForce,
            footStep,
            jumpCurveSpeed);
    }

    /// <summary>
    /// Clamps incoming values to their floors: 0 for speeds and force, 0.1 for footStep, and 0.01
    /// for jumpCurveSpeed.
    /// </summary>
    public void SetEuphoriaParameters(EuphoriaController.CharacterStats values)
    {
        moveSpeed = Mathf.Max(0f, values.moveSpeed);
        AnimationMoveSpeed = Mathf.Max(0f, values.runAnimationSpeed);
        jumpForce = Mathf.Max(0f, values.jumpForce);
        footStep = Mathf.Max(0.1f, values.footStep);
        jumpCurveSpeed = Mathf.Max(0.01f, values.jumpCurveSpeed);
    }
}
