using UnityEngine;

public class Timer {
	private float timeLeft;
	
	#region Properties
	/// <summary>
	/// Gets the time left
	/// </summary>
	public TimeStamp CountdownTime {
		get {
			int left = Mathf.CeilToInt(this.timeLeft);
			return new TimeStamp { minutes = left / 60, seconds = left % 60 };
		}
	}
	#endregion
	
	#region Methods
	public Timer(TimeStamp time) {
		this.timeLeft = time.ToSeconds();
	}
	
	/// <summary>
	/// Counts down, stopping at zero
	/// </summary>
	public void Countdown(float deltaTime) {
		this.timeLeft = Mathf.Clamp(this.timeLeft - deltaTime, 0, this.timeLeft);
	}
	#endregion
}
