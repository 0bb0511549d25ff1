/*
 * Makes an object the player can hang from. Touching it makes the player hang, and after
 * jumpOffDelay the object either drops with the player under physics or turns its collider into a
 * trigger and launches the player with the configured forces. It returns to its recorded pose
 * whenever the character is replaced or a level is set, but only when its level is the current
 * one.
 */
using UnityEngine;
using System.Collections;

    [RequireComponent(typeof(Collider))]
    public class HangingElement : MonoBehaviour 
    {
        #region Editable variables

        [SerializeField] Level.LevelID levelIndex;
        [SerializeField] bool fallWithPlayer;
        [SerializeField] float jumpOffDelay;
        [SerializeField] float verticalForce;
        [SerializeField] float horizontalForce;
        [SerializeField] PlayerController.JumpType jumpType;

        #endregion

        #region Private variables

        IEnumerator jumpOffRoutine;
        Collider col;
        Rigidbody rb;
        Vector3 initialPosition;
        Quaternion initialRotation;

        #endregion

        #region Unity methods

        void OnEnable()
        {
            PlayerController.ReplaceCharacterEvent += Reset;
            LevelHandler.SetLevelEvent += Reset;
            col = GetComponent<Collider>();
            rb = GetComponent<Rigidbody>();
            // The pose is captured on each enable, so it is whatever the local transform holds at
            // that moment.
            initialPosition = transform.localPosition;
            initialRotation = transform.localRotation;
        }

        void OnDisable()
        {
            PlayerController.ReplaceCharacterEvent -= Reset;
            LevelHandler.SetLevelEvent -= Reset;
        }

        void OnCollisionEnter(Collision c)
        {
            if (c.gameObject.tag == "Player")
            {
                // A non-kinematic body means the object is already falling, so further contact is
                // ignored.
                if (rb != null && !rb.isKinematic)
                    return;

                PlayerController.Instance.Hang();

                // Restarting the coroutine lets each new contact restart the jump-off delay.
                if (jumpOffRoutine != null)
                    StopCoroutine(jumpOffRoutine);

                jumpOffRoutine = JumpOffCoroutine();
                StartCoroutine(jumpOffRoutine);
            }
        }

        void Reset()
        {
            // The events fire for every level, so objects that belong to other levels skip the
            // reset.
            if (GameManager.Instance.CurrentLevel.LevelID == levelIndex)
            {
                if (col != null && col.isTrigger)
                    col.isTrigger = false;
                if (rb != null && !rb.isKinematic)
                    rb.isKinematic = true;
                if (transform.localPosition != initialPosition)
                    transform.localPosition = initialPosition;
                if (transform.localRotation != initialRotation)
                    transform.localRotation = initialRotation;
            }
        }

        #endregion

        #region Coroutines

        IEnumerator JumpOffCoroutine()
        {
            yield return new WaitForSeconds(jumpOffDelay);
            if (fallWithPlayer)
            {
                // A Rigidbody is added on the first fall when none exists; Reset later makes it
                // kinematic again.
                if (rb == null)
                    rb = this.gameObject.AddComponent<Rigidbody>();

                rb.isKinematic = false;

                PlayerController.Instance.Fall();
            }
            else
            {
                // As a trigger, the collider no longer pushes the player, so the launch doesn't
                // hit it again.
                if (!col.isTrigger)
                    col.isTrigger = true;
                
                PlayerController.Instance.Jump(verticalForce, horizontalForce, jumpType);
            }
        }

        #endregion
    }
