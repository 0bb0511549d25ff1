public static class Level {
	/// <summary>
	/// The levels, in play order
	/// </summary>
	public enum LevelID {
		LEVEL_1,
		LEVEL_2,
		LEVEL_3,
		LEVEL_3b1,
		LEVEL_3b2,
		LEVEL_3b3,
		LEVEL_3b4,
		LEVEL_4,
		LEVEL_5,
	};
	
	#region Methods
	/// <summary>
	/// Gives the level that follows; LEVEL_5 is the last
	/// </summary>
	public static LevelID Next(this LevelID levelID) {
		return (levelID == LevelID.LEVEL_5) ? levelID : levelID + 1;
	}
	#endregion
}
