using UnityEngine;

[System.Serializable]
public class Statement {
	public Sprite image;
	public Data[] data;
	
	[System.Serializable]
	public class Data {
		/// <summary>
		/// Header of the data, such as "Longueur :"
		/// </summary>
		public string header;
		
		/// <summary>
		/// The data, such as "12 m"
		/// </summary>
		public string data;
	}
}
