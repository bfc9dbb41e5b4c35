using UnityEngine;

/// <summary>
/// Moves its object back and forth between where it starts and offset from there. speed is in
/// trips per second.
/// </summary>
public class MoveOnLine : MonoBehaviour
{
    [SerializeField] private Vector3 offset = Vector3.zero;
    [SerializeField] private float speed = 1f;

    private Vector3 startPos;
    private float passed;

    void Start()
    {
        startPos = transform.position;
    }

    void FixedUpdate()
    {
        passed += Time.fixedDeltaTime;
        transform.position = startPos + offset * Mathf.PingPong(passed * speed, 1f);
    }
}
