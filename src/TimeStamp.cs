[System.Serializable]
public class TimeStamp {
	public int minutes;
	public int seconds;
	
	#region Methods
	/// <summary>
	/// Gives the time in seconds
	/// </summary>
	public int ToSeconds() {
		return this.minutes * 60 + this.seconds;
	}
	#endregion
}
