using UnityEngine;

public class MBSingletonGlobal<T> : MonoBehaviour where T : MBSingletonGlobal<T> {
	private static T instance;
	
	#region Properties
	/// <summary>
	/// Gets the one instance of T in play
	/// </summary>
	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<T>();
			}
			return instance;
		}
	}
	#endregion
	
	#region Methods
	/// <summary>
	/// Called when the object comes alive: it lives on across scene loads
	/// </summary>
	protected virtual void Awake() {
		instance = (T)this;
		DontDestroyOnLoad(base.gameObject);
	}
	#endregion
}
