/*
 * Moves this platform between its starting position and upPosition when the player touches or
 * leaves it. Each move waits delay seconds, then interpolates over duration seconds, shaped by
 * curve. Starting a move stops the previous one, so only one move coroutine runs at a time. While
 * the lift rises, the player is parented to it so it is carried along, and it is given back to its
 * former parent on arrival or when it steps off.
 */
using UnityEngine;
using System.Collections;

public class LiftController : MonoBehaviour
{
    /// <summary>
    /// Used directly as transform.position, so this is a world-space position.
    /// </summary>
    [SerializeField] private Vector3 upPosition;
    [SerializeField] private float delay, duration;
    [SerializeField] private AnimationCurve curve;

    private IEnumerator liftRoutine;
    /// <summary>
    /// Taken from the lift's position in Start and used as the target of every downward move.
    /// </summary>
    private Vector3 downPosition;
    /// <summary>
    /// The player's parent before the lift took it; set only once a rise gets past its delay.
    /// </summary>
    private Transform playerParent;

	void Start ()
    {
        downPosition = transform.position;
	}
	
    void OnCollisionEnter(Collision c)
    {
        if (c.gameObject.tag == "Player")
        {
            Lift();
        }
    }
    
    void OnCollisionExit(Collision c)
    {
        if (c.gameObject.tag == "Player")
        {
            Down();
        }
    }

    private void Lift()
    {
        if (liftRoutine != null)
        {
            StopCoroutine(liftRoutine);
        }

        liftRoutine = liftCoroutine();
        StartCoroutine(liftRoutine);
    }

    private void Down()
    {
        if (liftRoutine != null)
        {
            StopCoroutine(liftRoutine);
        }

        // The player is given back only if the lift still holds it; if the rise never got past its
        // delay, nothing was reparented.
        if (PlayerController.Instance.transform.parent == transform)
        {
            PlayerController.Instance.transform.SetParent(playerParent);
        }

        liftRoutine = downCoroutine();
        StartCoroutine(liftRoutine);
    }

    private IEnumerator liftCoroutine()
    {
        yield return new WaitForSeconds(delay);

        // Starting from the current position lets a reversed move continue from mid-way instead of
        // jumping.
        Vector3 initialPosition = transform.position;
        float startTime = Time.time;
        float timeSinceStarted = 0;
        float t = 0;

        playerParent = PlayerController.Instance.transform.parent;
        PlayerController.Instance.transform.SetParent(transform);

        while (t < 1)
        {
            timeSinceStarted = Time.time - startTime;
            // Example: with duration 2 and 1 second elapsed, t is 0.5 before the curve reshapes
            // it; the loop ends only once the curve's output reaches 1.
            t = Mathf.Clamp01(timeSinceStarted / duration);
            t = curve.Evaluate(t);
            transform.position = Vector3.Lerp(initialPosition, upPosition, t);
            
            yield return null;
        }

        // Snaps to the exact target so no interpolation error remains.
        transform.position = upPosition;
        PlayerController.Instance.transform.SetParent(playerParent);
    }

    private IEnumerator downCoroutine()
    {
        yield return new WaitForSeconds(delay);

        Vector3 initialPosition = transform.position;
        float startTime = Time.time;
        float timeSinceStarted = 0;
        float t = 0;

        while (t < 1)
        {
            timeSinceStarted = Time.time - startTime;
            t = Mathf.Clamp01(timeSinceStarted / duration);
            t = curve.Evaluate(t);
            transform.position = Vector3.Lerp(initialPosition, downPosition, t);

            yield return null;
        }

        // Snaps to the exact starting position once the curve reaches 1.
        transform.position = downPosition;
    }
}
