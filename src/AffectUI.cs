/// <summary>
/// Which canvases a canvas effect covers
/// </summary>
public enum AffectUI {
	DEFAULT,
	ALL,
	NONE,
}
