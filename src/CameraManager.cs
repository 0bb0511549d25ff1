using UnityEngine;

public class CameraManager : MBSingletonGlobal<CameraManager> {
	private Camera mainCamera;
	private Camera levelCamera;
	private Camera currentCamera;
	private Vector3 playerCameraLocalPosition;
	private Vector3 playerCameraLocalRotation;
	private bool isAttached;
	
	#region Properties
	/// <summary>
	/// Gets the camera in use
	/// </summary>
	public Camera CurrentCamera {
		get { return this.currentCamera; }
	}
	#endregion
	
	#region Methods
	/// <summary>
	/// Called at start
	/// </summary>
	private void Start() {
		this.mainCamera = Camera.main;
		this.currentCamera = this.mainCamera;
	}
	
	/// <summary>
	/// Attaches the main camera to the player, or leaves it where it is
	/// </summary>
	/// <param name="value">If set to <c>true</c> the camera follows the player.</param>
	public void AttachCamera(bool value) {
		this.isAttached = value;
		if (value) {
			this.mainCamera.transform.SetParent(PlayerController.Instance.transform);
			this.mainCamera.transform.localPosition = this.playerCameraLocalPosition;
			this.mainCamera.transform.localRotation = Quaternion.Euler(this.playerCameraLocalRotation);
		} else {
			this.mainCamera.transform.SetParent(null);
		}
	}
	
	/// <summary>
	/// Sets the place of the main camera under the player
	/// </summary>
	public void SetPlayerCamera(Vector3 localPosition, Vector3 localRotation) {
		this.playerCameraLocalPosition = localPosition;
		this.playerCameraLocalRotation = localRotation;
		if (this.isAttached) {
			this.AttachCamera(true);
		}
	}
	
	/// <summary>
	/// Sets the level camera, not in use until swapped
	/// </summary>
	public void SetLevelCamera(Camera camera) {
		this.levelCamera = camera;
		if (this.levelCamera != null && this.levelCamera != this.currentCamera) {
			this.levelCamera.enabled = false;
		}
	}
	
	/// <summary>
	/// Swaps the main camera and the level camera
	/// </summary>
	public void SwapCameras() {
		Camera other = (this.currentCamera == this.mainCamera) ? this.levelCamera : this.mainCamera;
		if (other == null) {
			return;
		}
		this.currentCamera.enabled = false;
		other.enabled = true;
		this.currentCamera = other;
	}
	#endregion
}
