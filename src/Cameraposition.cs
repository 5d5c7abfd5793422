/*
 * Each frame it eases the main camera toward one of several serialized transforms, and it shows a
 * back button whenever the selected index is not zero. Other code picks the target through the
 * static instance and setPosition, so the number passed in must be a valid index into points.
 */
using UnityEngine;

public class Cameraposition : MonoBehaviour
{
    public static Cameraposition instance;

    [Header("Positions")]
    [SerializeField] private Transform[] points;
    [SerializeField] private int currentPoint;

    [SerializeField] private float LerpSpeed = 4;

    [Header("UI")]
    [SerializeField] private GameObject BackButton;
    private Camera _camera;
    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        _camera = Camera.main;
    }

    void Update()
    {
        if(_camera != null && points[currentPoint] != null)
        {
            // Lerp by LerpSpeed * deltaTime closes a fixed share of the remaining gap each frame,
            // for example 4 * 0.016 ≈ 6%, so the motion slows near the point.
            _camera.transform.position = Vector3.Lerp(_camera.transform.position, points[currentPoint].position, LerpSpeed * Time.deltaTime);
            _camera.transform.rotation = Quaternion.Slerp(_camera.transform.rotation, points[currentPoint].rotation, LerpSpeed * Time.deltaTime);
        }

        if(currentPoint != 0)
        {
            BackButton.SetActive(true);
        }
        else
        {
            BackButton.SetActive(false);
        }
    }

    public void setPosition(int num)
    {
        currentPoint = num;
    }
}
