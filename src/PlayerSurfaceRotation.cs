/*
 * Tilts this object to follow the surface below it. Each frame while the player is not falling, a
 * raycast up to 5 units straight down looks for a Beam or Ground collider, and the object turns
 * toward an orientation whose up is that surface's normal while keeping its right side.
 */
using UnityEngine;

public class PlayerSurfaceRotation : MonoBehaviour
{
    private RaycastHit hit;
    private Vector3 surfaceNomal;
    private Vector3 forwardRelativeToSurfaceNormal;

	void Update ()
    {
        if (!PlayerController.Instance.IsFalling)
        {
            CharacterFaceRelativeToSurface();
        }
	}

    private void CharacterFaceRelativeToSurface()
    {
        if (Physics.Raycast(transform.position, -Vector3.up, out hit, 5))
        {
            if (hit.collider.tag == "Beam" || hit.collider.tag == "Ground")
            {
                surfaceNomal = hit.normal;
                // Crossing right with the normal gives a forward that lies in the surface plane.
                forwardRelativeToSurfaceNormal = Vector3.Cross(transform.right, surfaceNomal);
                Quaternion targetRotation = Quaternion.LookRotation(forwardRelativeToSurfaceNormal, surfaceNomal);
                // A Lerp factor of deltaTime times 2 eases the turn; at 60 frames per second that
                // is about 3% of the remaining turn each frame.
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * 2);
            }
        }
    }
}
