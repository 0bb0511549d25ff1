/*
 * Moves the player character along a list of PathPoints with a Rigidbody and sets the animator
 * parameters for walking, jumping, hanging and falling. SetPath loads the route and either walks
 * the player to a start point or places it there at once. StartParcour then walks the whole route,
 * and ending the walk near its last point reports the level's success. Every walk goes through
 * Move, which replaces any running MoveCoroutine, and StopMoving cancels it. Contacts tagged
 * Ground, Slab or Beam set the walking speed and animation. ReplaceCharacter puts the player back
 * at the first path point with the rotations saved when it was placed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerController : MBSingletonGlobal<PlayerController>
{
    public delegate void PlayerControllerEvent();
    /// <summary>
    /// Raised at the start of ReplaceCharacter, before the player is moved back.
    /// </summary>
    public static event PlayerControllerEvent ReplaceCharacterEvent;

    private enum WalkingSurface { GROUND, SLAB, BEAM }
    public enum JumpType { NORMAL, HANGING }

    public float walkSpeed;
    public float onBeamSpeed;
    public float rotationSpeed;

    /// <summary>
    /// Set while MoveCoroutine is walking and cleared by StopMoving.
    /// </summary>
    [HideInInspector] public bool isMoving;

    // PROPERTIES
    public bool IsFalling { get { return isFalling; } }
    public bool InStartPosition { get {  return inStartPosition; } }

    // PRIVATE M
    private List<PathPoint> parcourPath = new List<PathPoint>();

    /// <summary>
    /// isParcouring marks a route run whose end counts as level success; when it is false, the end
    /// of a walk is treated as reaching the start position instead.
    /// </summary>
    private bool isFalling, isParcouring, isHanging, inStartPosition;

    private float actualSpeed;
    private Rigidbody rb;
    private Transform character;
    private Animator animator;
    private WalkingSurface walkingSurface;
    private IEnumerator moveRoutine;

    /// <summary>
    /// Saved by PlaceCharacter and at the end of a walk outside a route run; ReplaceCharacter
    /// restores both.
    /// </summary>
    private Quaternion[] playerInPositionRotations = new Quaternion[2];    // 0 -> Itselft // 1 -> Model

    // Use this for initialization
    void Start ()
    {
        character = transform.FindChild("Character");
        rb = GetComponent<Rigidbody>();
        animator = character.GetComponent<Animator>();
        actualSpeed = walkSpeed;
    }

    /// <summary>
    /// Speed and animation change only when the surface tag differs from the current one; contacts
    /// with any other tag leave the surface unchanged.
    /// </summary>
    void OnCollisionStay(Collision c)
    {
        switch (c.gameObject.tag)
        {
            case "Ground":
                if (walkingSurface != WalkingSurface.GROUND)
                {
                    walkingSurface = WalkingSurface.GROUND;
                    actualSpeed = walkSpeed;
                    SetMovingAnimation(walkingSurface, isMoving);
                }
                break;
            case "Slab":
                if (walkingSurface != WalkingSurface.SLAB)
                {
                    walkingSurface = WalkingSurface.SLAB;
                    actualSpeed = walkSpeed;
                    SetMovingAnimation(walkingSurface, isMoving);
                }
                break;
            case "Beam":
                if (walkingSurface != WalkingSurface.BEAM)
                {
                    walkingSurface = WalkingSurface.BEAM;
                    actualSpeed = onBeamSpeed;
                    SetMovingAnimation(walkingSurface, isMoving);
                }
                break;
            default:
                break;
        }
    }

    public void ContinueParcour(PathPoint fromPoint)
    {
        isParcouring = true;
        // A copy is trimmed so parcourPath keeps its full length for the end-of-route check.
        // Example: for route A,B,C,D and fromPoint B, IndexOf gives 1, two points are removed and
        // the walk covers C,D. A point not in the route gives -1, nothing is removed and the whole
        // route is walked.
        List<PathPoint> tmpPath = new List<PathPoint>(parcourPath);
        tmpPath.RemoveRange(0, parcourPath.IndexOf(fromPoint) + 1);
        Move(0, tmpPath);
    }

    public void Jump(float verticalForce, float horizontalForce, JumpType jumpType, Vector3 jumpDirection = new Vector3())
    {
        string animationTrigger = string.Empty;

        switch (jumpType)
        {
            case JumpType.NORMAL:
                animationTrigger = "Jump";
                break;
            case JumpType.HANGING:
                animationTrigger = "Hanging Jump";
                break;
            default:
                break;
        }
        
        if (inStartPosition)
        {
            inStartPosition = false;
        }


        // After both lines only rotation is frozen, which releases the full freeze that Hang sets.
        rb.constraints = RigidbodyConstraints.None;
        rb.constraints = RigidbodyConstraints.FreezeRotation;

        // If we dont give a specific jump direction, take the forward direction
        if (jumpDirection == new Vector3())
        {
            jumpDirection = character.forward;
        }

        // One impulse applies both parts at once: horizontalForce along jumpDirection and
        // verticalForce straight up.
        rb.AddForce(jumpDirection * horizontalForce + Vector3.up * verticalForce, ForceMode.Impulse);

        StopHanging();
        animator.SetTrigger(animationTrigger);
    }

    public void Hang()
    {
        if (isHanging)
        {
            return;
        }

        StopMoving();

        if (animator.GetBool("isWalking"))
        {
            animator.SetBool("isWalking", false);
        }

        // The body is held fully in place while hanging, until StopHanging restores the
        // rotation-only freeze.
        rb.constraints = RigidbodyConstraints.FreezeAll;

        if (!animator.GetBool("isHanging"))
        {
            animator.SetBool("isHanging", true);
        }
        isHanging = true;
    }

    private void StopHanging()
    {
        if (!isHanging)
        {
            return;
        }

        if (animator.GetBool("isHanging"))
        {
            animator.SetBool("isHanging", false);
        }

        rb.constraints = RigidbodyConstraints.None;
        rb.constraints = RigidbodyConstraints.FreezeRotation;

        isHanging = false;
    }

    public void Fall()
    {
        if (isFalling)
        {
            return;
        }

        // Falling detaches the camera; the next Move attaches it again.
        CameraManager.Instance.AttachCamera(false);

        StopMoving();
        // Removing every constraint lets the body tumble freely while falling.
        rb.constraints = RigidbodyConstraints.None;

        if (!animator.GetBool("isFalling"))
        {
            animator.SetBool("isFalling", true);
        }

        isFalling = true;
    }

    private void StopFalling()
    {
        if (!isFalling)
        {
            return;
        }

        // Only rotation is frozen again; ReplaceCharacter resets the rotations before calling
        // this.
        rb.constraints = RigidbodyConstraints.FreezeRotation;

        if (animator.GetBool("isFalling"))
        {
            animator.SetBool("isFalling", false);
        }

        isFalling = false;
    }

    public void SetPath(PathPoint[] points, int index, bool teleport)
    {
        StopMoving();
        parcourPath.Clear();

        foreach (PathPoint point in points)
        {
            parcourPath.Add(point);
        }

        // Walking in: for index 2 in route A,B,C,D, the player walks A,B,C and the stored route
        // becomes C,D. An index of 0 or out of range walks only to the first point. The walk's
        // list is copied before the stored route is trimmed, so trimming does not change it.
        if (!teleport)
        {
            if (index > 0 && index < parcourPath.Count)
            {
                List<PathPoint> tmp = new List<PathPoint>();

                for (int i = 0; i <= index; i++)
                {
                    tmp.Add(parcourPath[i]);
                }

                Move(0, tmp);
                parcourPath.RemoveRange(0, index);
            }
            else
            {
                Move(0, parcourPath[0]);
            }
        }
        else
        {
            // Teleporting places the player at once and starts the level intro without a walk.
            PlaceCharacter(index);
            GameManager.Instance.IntroLevel();
        }
    }

    public void Success()
    {
        StopMoving();
        animator.SetTrigger("Victory");
    }

    public void Failure()
    {
        StopMoving();
        animator.SetTrigger("Defeat");
    }

    public void Power()
    {
        animator.SetTrigger("Power");
    }

    /// <summary>
    /// Sets the route-run flag so the end of this walk is checked against the route's last point.
    /// </summary>
    public void StartParcour(float delay = 0)
    {
        isParcouring = true;
        Move(delay, parcourPath);
    }

    public void ReplaceCharacter(bool incrementFalls = true)
    {
        if (ReplaceCharacterEvent != null)
        {
            ReplaceCharacterEvent();
        }

        rb.velocity = Vector3.zero;

        // parcourPath[0] is the chosen start point, because SetPath and PlaceCharacter drop the
        // points before a valid index.
        transform.position = parcourPath[0].transform.position;
        transform.localRotation = playerInPositionRotations[0];
        character.localRotation = playerInPositionRotations[1];

        StopMoving();
        StopFalling();
        StopHanging();

        if (incrementFalls)
        {
            // Each replacement counts as a fall unless the caller passes false.
            GameManager.Instance.CurrentLevel.FallsAmount++;
        }

        inStartPosition = true;
    }

    // Lvl replaced on a specified position
    public void PlaceCharacter(int parcourStartPositionIndex)
    {
        Vector3 direction = Vector3.zero;

        // A valid index moves the player there and permanently drops the earlier points; 0 or out
        // of range uses the first point.
        if (parcourStartPositionIndex > 0 && parcourStartPositionIndex < parcourPath.Count)
        {
            transform.position = parcourPath[parcourStartPositionIndex].transform.position;
            parcourPath.RemoveRange(0, parcourStartPositionIndex);
        }
        else
        {
            transform.position = parcourPath[0].transform.position;
        }

        if (parcourPath.Count > 1)
        {
            direction = (parcourPath[1].transform.position - transform.position);
        }

        // The direction toward the next point is flattened to the horizontal, so the character
        // faces along the ground.
        direction = new Vector3(direction.x, 0, direction.z).normalized;
        character.rotation = Quaternion.LookRotation(direction);

        playerInPositionRotations[0] = transform.localRotation;
        playerInPositionRotations[1] = character.localRotation;

        inStartPosition = true;
    }

    /// <summary>
    /// Wraps the given points in a list for the main overload.
    /// </summary>
    private void Move(float delay = 0, params PathPoint[] points)
    {
        List<PathPoint> path = new List<PathPoint>();

        foreach (PathPoint point in points)
        {
            path.Add(point);
        }

        Move(delay, path);
    }

    private void Move(float delay, List<PathPoint> path)
    {
        // Each walk attaches the camera again, undoing the detach done by Fall.
        CameraManager.Instance.AttachCamera(true);

        if (moveRoutine != null)
        {
            StopCoroutine(moveRoutine);
        }

        moveRoutine = MoveCoroutine(delay, path);
        StartCoroutine(moveRoutine);
    }

    public void StopMoving()
    {
        // The coroutine is stopped even when isMoving is false, so a walk still waiting out its
        // start delay is also cancelled.
        if (moveRoutine != null)
        {                 
            StopCoroutine(moveRoutine);
        }

        if (!isMoving)
        {
            return;
        }

        SetMovingAnimation(walkingSurface, false);

        isMoving = false;
    }

    /// <summary>
    /// Ground and slab play the walking animation; a beam plays the balance-shifting animation with
    /// walking off.
    /// </summary>
    private void SetMovingAnimation(WalkingSurface ws, bool play)
    {
        switch (ws)
        {
            case WalkingSurface.GROUND:
                animator.SetBool("isWalking", play);
                animator.SetBool("isShiftingInBalance", false);
                break;
            case WalkingSurface.SLAB:
                animator.SetBool("isWalking", play);
                animator.SetBool("isShiftingInBalance", false);
                break;
            case WalkingSurface.BEAM:
                animator.SetBool("isWalking", false);
                animator.SetBool("isShiftingInBalance", play);
                break;
            default:
                break;
        }
    }

    private IEnumerator MoveCoroutine(float delay, List<PathPoint> path)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        inStartPosition = false;

        // Reached points are removed from this copy, so the caller's list is not changed.
        List<PathPoint> currentPath = new List<PathPoint>(path);
        SetMovingAnimation(walkingSurface, true);

        isMoving = true;
        while (currentPath.Count > 0)
        {
            Vector3 direction = currentPath[0].transform.position - transform.position;
            direction = new Vector3(direction.x, 0, direction.z).normalized;

            Vector2 characterPlanPosition = new Vector2(transform.position.x, transform.position.z);
            Vector2 pathPointPlanPosition = new Vector2(currentPath[0].transform.position.x, currentPath[0].transform.position.z);
            // Distance is measured on the horizontal plane, so height differences from jumps or
            // slopes do not stop a point from counting as reached.
            float distance = Vector2.Distance(characterPlanPosition, pathPointPlanPosition);

            // Each step moves actualSpeed times Time.deltaTime toward the point; e.g. a speed of 2
            // and a step of 0.02 s gives 0.04 units.
            rb.MovePosition(transform.position + direction * actualSpeed * Time.deltaTime);

            if (direction != Vector3.zero)
            {
                character.rotation = Quaternion.Slerp(character.rotation, Quaternion.LookRotation(direction), Time.deltaTime * rotationSpeed);
            }
            
            // Within 0.2 units the point counts as reached: the walk waits there if needed, may
            // jump, and then moves on to the next point.
            if (distance <= 0.2f)
            {
                if (currentPath[0].WaitTime > 0)
                {
                    SetMovingAnimation(walkingSurface, false);
                    yield return new WaitForSeconds(currentPath[0].WaitTime);
                    SetMovingAnimation(walkingSurface, true);
                }

                // A jump needs a following point; its direction runs from this point to the next,
                // flattened to the horizontal.
                if (currentPath[0].Jump && currentPath.Count > 1 && currentPath[1] != null)
                {
                    Vector3 jumpDirection = currentPath[1].transform.position - currentPath[0].transform.position;
                    jumpDirection = new Vector3(jumpDirection.x, 0, jumpDirection.z).normalized;

                    Jump(currentPath[0].VerticalForce, currentPath[0].HorizontalForce, JumpType.NORMAL, jumpDirection);
                    SetMovingAnimation(walkingSurface, false);
                }

                currentPath.RemoveAt(0);
            }

            // Resuming after each physics step keeps MovePosition in step with the physics update.
            yield return new WaitForFixedUpdate();      // VERY IMPORTANT
        }

        // A route run succeeds only if the player ends within 1 unit horizontally of the route's
        // last point.
        if (isParcouring)
        {
            Vector2 characterPlanPosition = new Vector2(transform.position.x, transform.position.z);
            Vector2 lastPathPointPlanPosition = new Vector2(parcourPath[parcourPath.Count - 1].transform.position.x, parcourPath[parcourPath.Count - 1].transform.position.z);

            if (Vector2.Distance(characterPlanPosition, lastPathPointPlanPosition) < 1f)
            {
                isParcouring = false;
                GameManager.Instance.CurrentLevel.Success();
            }
        }
        else
        {
            // Outside a route run, this walk brought the player to its start, so its rotations are
            // saved for ReplaceCharacter.
            playerInPositionRotations[0] = transform.localRotation;
            playerInPositionRotations[1] = character.localRotation;

            inStartPosition = true;

            GameManager.Instance.IntroLevel();
        }

        // Clears isMoving and the walking animation once the walk is over.
        StopMoving();
    }
}
