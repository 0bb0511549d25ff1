/*
 * Marks one waypoint of the player's route, with an optional wait time and jump forces that
 * PlayerController reads while walking. When the player enters this trigger, the player's walk
 * restarts from the point after this one.
 */
using UnityEngine;

public class PathPoint : MonoBehaviour
{
    [SerializeField] private int index;
    [SerializeField] private float waitTime;

    [SerializeField] private bool jump;
    [SerializeField] private float horizontalForce, verticalForce;

    public float WaitTime { get { return waitTime; } }
    public bool Jump { get { return jump; } }
    public float HorizontalForce { get { return horizontalForce; } }
    public float VerticalForce { get { return verticalForce; } }

    void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.tag == "Player")
        {
            PlayerController.Instance.ContinueParcour(this);
        }
    }
}
