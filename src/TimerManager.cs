using UnityEngine;
using UnityEngine.UI;

public class TimerManager : MBSingletonGlobal<TimerManager> {
	[SerializeField]
	private Text timerText;
	
	private Timer timer;
	private bool isPlaying;
	
	#region Properties
	/// <summary>
	/// Gets the level countdown
	/// </summary>
	public Timer Timer {
		get { return this.timer; }
	}
	#endregion
	
	#region Methods
	/// <summary>
	/// Called every frame: counts down with game time while playing
	/// </summary>
	private void Update() {
		if (this.isPlaying && this.timer != null) {
			this.timer.Countdown(Time.deltaTime);
			this.Refresh();
		}
	}
	
	/// <summary>
	/// Creates a countdown of the given length, not running
	/// </summary>
	public void NewTimer(TimeStamp time) {
		this.isPlaying = false;
		this.timer = new Timer(time);
		this.Refresh();
	}
	
	/// <summary>
	/// Starts or resumes the countdown
	/// </summary>
	public void PlayTimer() {
		this.isPlaying = true;
	}
	
	/// <summary>
	/// Stops the countdown
	/// </summary>
	public void StopTimer() {
		this.isPlaying = false;
	}
	
	/// <summary>
	/// Erases the countdown
	/// </summary>
	public void EraseTimer() {
		this.isPlaying = false;
		this.timer = null;
		this.Refresh();
	}
	
	/// <summary>
	/// Shows or hides the timer
	/// </summary>
	public void DisplayTimer(bool value) {
		this.timerText.enabled = value;
	}
	
	/// <summary>
	/// Writes the time left as "mm:ss"
	/// </summary>
	private void Refresh() {
		if (this.timer == null) {
			this.timerText.text = string.Empty;
		} else {
			TimeStamp time = this.timer.CountdownTime;
			this.timerText.text = string.Format("{0:00}:{1:00}", time.minutes, time.seconds);
		}
	}
	#endregion
}
