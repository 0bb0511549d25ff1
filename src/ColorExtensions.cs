using UnityEngine;

public static class ColorExtensions {
	#region Methods
	/// <summary>
	/// Gives the color as "#RRGGBBAA", as rich text takes it
	/// </summary>
	public static string ToRGBAHex(this Color color) {
		return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a));
	}
	
	private static int ToByte(float value) {
		return (int)(Mathf.Clamp01(value) * 255 + 0.5f);
	}
	#endregion
}
