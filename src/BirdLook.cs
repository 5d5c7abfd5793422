/*
 * Turns a head transform about its rest Z axis so that its look axis points toward a target in the
 * XY plane. In each LateUpdate it uses the nearest collider on the drop layer within dropRadius.
 * Failing that, it uses the mouse cursor, projected onto a camera-facing plane through the head,
 * but only when the cursor lies on the side the head faces at rest. With no target the head eases
 * back to the rest rotation captured in Awake. Smoothing is an exponential Slerp that does not
 * depend on frame rate. Running in LateUpdate with execution order 10000 lets it overwrite any
 * head rotation set earlier in the frame.
 */
using UnityEngine;

[DefaultExecutionOrder(10000)]
public class BirdLook : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private Camera mainCamera;
    [SerializeField] private Transform head;

    [Header("Направление головы")]
    [Tooltip("Локальная ось головы, направленная в сторону клюва. Обычно X или Y.")]
    [SerializeField] private Vector3 headLookAxis = Vector3.up;

    [Header("Поворот головы")]
    [SerializeField, Min(0f)] private float lookSpeed = 10f;
    [SerializeField, Range(0f, 180f)] private float maxLookAngle = 90f;

    [Header("Капли")]
    [SerializeField] private LayerMask dropLayer;
    [SerializeField, Min(0f)] private float dropRadius = 3f;

    /// <summary>
    /// Captured once in Awake; it is both the rest pose and the frame that target angles are
    /// measured in.
    /// </summary>
    private Quaternion defaultLocalRotation;
    /// <summary>
    /// Kept between frames so that a change of target, or a return to rest, turns the head
    /// gradually.
    /// </summary>
    private Quaternion smoothedLocalRotation;

    private void Awake()
    {
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        if (head == null)
        {
            Debug.LogError("BirdLook: не назначен объект Head.", this);
            enabled = false;
            return;
        }

        defaultLocalRotation = head.localRotation;
        smoothedLocalRotation = defaultLocalRotation;

        // Builds the look axis in world space at the rest pose and flattens it onto XY; if nothing
        // is left, the axis points along Z and no angle can be measured. The component stays
        // enabled after this error.
        Transform parent = head.parent;
        Quaternion parentRotation = parent != null ? parent.rotation : Quaternion.identity;
        Vector3 localAxis = (parentRotation * defaultLocalRotation * headLookAxis.normalized);

        // В двухмерной сцене глаза двигаются в плоскости XY.
        localAxis = Vector3.ProjectOnPlane(localAxis, Vector3.forward);
        if (localAxis.sqrMagnitude < 0.0001f)
        {
            Debug.LogError(
                "BirdLook: Head Look Axis направлена по оси Z. Для движения в плоскости XY укажи локальную ось X или Y.",
                this);
        }
    }

    private void LateUpdate()
    {
        if (head == null)
        {
            return;
        }

        Quaternion targetLocalRotation = defaultLocalRotation;

        if (TryGetLookPoint(out Vector3 point))
        {
            targetLocalRotation = GetTargetLocalRotation(point);
            Debug.DrawLine(head.position, point, Color.green);
        }

        // t = 1 − e^(−lookSpeed·dt). With lookSpeed 10 and dt 0.016, t ≈ 0.148, so about 15% of
        // the remaining turn is covered per frame. With lookSpeed 0, t is 0 and the head never
        // moves.
        float t = 1f - Mathf.Exp(-lookSpeed * Time.deltaTime);
        smoothedLocalRotation = Quaternion.Slerp(smoothedLocalRotation, targetLocalRotation, t);

        head.localRotation = smoothedLocalRotation;

        Debug.DrawRay(
            head.position,
            head.TransformDirection(headLookAxis.normalized),
            Color.red);
    }

    /// <summary>
    /// Rotates the head only about its rest-space Z axis, by the signed angle between the look axis
    /// and the target, clamped to ±maxLookAngle.
    /// </summary>
    private Quaternion GetTargetLocalRotation(Vector3 worldPoint)
    {
        Transform parent = head.parent;

        // Expresses the offset in the parent's space to match localRotation; with no parent, world
        // space plays that role.
        Vector3 localTarget = parent != null
            ? parent.InverseTransformDirection(worldPoint - head.position)
            : worldPoint - head.position;

        // Переводим направление цели в пространство исходной, еще не повернутой головы.
        Vector3 localDirection = Quaternion.Inverse(defaultLocalRotation) * localTarget;

        // Forward here is the rest head's local Z, so the rotation stays in the head's own 2D
        // plane.
        Vector3 planeNormal = Vector3.forward;

        Vector3 referenceDirection = Vector3
            .ProjectOnPlane(headLookAxis, planeNormal)
            .normalized;

        Vector3 targetDirection = Vector3
            .ProjectOnPlane(localDirection, planeNormal)
            .normalized;

        // If the look axis or the target direction lies along local Z, there is no angle to
        // measure, so the rest pose is kept.
        if (referenceDirection.sqrMagnitude < 0.001f ||
            targetDirection.sqrMagnitude < 0.001f)
        {
            return defaultLocalRotation;
        }

        float angle = Vector3.SignedAngle(
            referenceDirection,
            targetDirection,
            planeNormal);

        // Example: a target 120° from the look axis with maxLookAngle 90 is held at 90°.
        angle = Mathf.Clamp(angle, -maxLookAngle, maxLookAngle);

        // Multiplying on the right applies the angle in the rest head's local frame.
        return defaultLocalRotation * Quaternion.AngleAxis(angle, planeNormal);
    }

    private bool TryGetLookPoint(out Vector3 point)
    {
        bool hasCursorPoint = TryGetCursorPoint(out Vector3 cursorPoint);

        if (hasCursorPoint)
        {
            Debug.DrawLine(head.position, cursorPoint, Color.blue);
        }

        // A drop in range wins over the cursor, even when the cursor is on the facing side.
        if (TryGetNearestDrop(out point))
        {
            return true;
        }

        point = Vector3.zero;

        if (!hasCursorPoint)
        {
            return false;
        }

        Transform parent = head.parent;

        // Учитываем позу игрока: если смотрит вправо, выбирается точка справа.
        Vector3 faceDirection =
            (parent != null ? parent.rotation : Quaternion.identity) *
            defaultLocalRotation *
            headLookAxis.normalized;

        Vector3 cursorDirection = cursorPoint - head.position;

        // A zero-length direction cannot be normalized meaningfully, so no target is returned.
        if (faceDirection.sqrMagnitude < 0.0001f ||
            cursorDirection.sqrMagnitude < 0.0001f)
        {
            return false;
        }

        // A positive dot product means the cursor lies within 90° of the rest facing direction.
        bool isLookingToCursorSide =
            Vector3.Dot(faceDirection.normalized, cursorDirection.normalized) > 0f;

        if (!isLookingToCursorSide)
        {
            return false;
        }

        point = cursorPoint;
        return true;
    }

    private bool TryGetNearestDrop(out Vector3 point)
    {
        point = Vector3.zero;

        // An empty mask skips the physics query entirely.
        if (dropLayer.value == 0)
        {
            return false;
        }

        Collider[] hits = Physics.OverlapSphere(
            head.position,
            dropRadius,
            dropLayer,
            QueryTriggerInteraction.Collide);

        float bestSqrDistance = Mathf.Infinity;
        bool found = false;

        foreach (Collider hit in hits)
        {
            // Skips colliders on this object and its children, so the bird's own colliders on the
            // drop layer are never targeted.
            if (hit == null || hit.transform.IsChildOf(transform))
            {
                continue;
            }

            // Uses the bounds center rather than the transform position; because the comparison is
            // strict, the first of two equally close hits is kept.
            Vector3 candidate = hit.bounds.center;
            float sqrDistance = (candidate - head.position).sqrMagnitude;

            if (sqrDistance >= bestSqrDistance)
            {
                continue;
            }

            bestSqrDistance = sqrDistance;
            point = candidate;
            found = true;
        }

        return found;
    }

    private bool TryGetCursorPoint(out Vector3 point)
    {
        point = Vector3.zero;

        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        if (mainCamera == null || head == null)
        {
            return false;
        }

        // A plane that faces the camera through the head gives the cursor point at the head's
        // depth.
        Plane gameplayPlane = new Plane(
            mainCamera.transform.forward,
            head.position);

        Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);

        // Raycast returns false when the ray is parallel to the plane or the plane lies behind the
        // ray origin.
        if (!gameplayPlane.Raycast(ray, out float distance))
        {
            return false;
        }

        point = ray.GetPoint(distance);
        return true;
    }

    private void OnDrawGizmosSelected()
    {
        if (head == null)
        {
            return;
        }

        // Draws the drop search radius while the object is selected.
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(head.position, dropRadius);
    }
}
