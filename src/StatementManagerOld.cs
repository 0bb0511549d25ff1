/*
 * Declares an empty global singleton and a serializable record holding an image and four string
 * arrays.
 */
using UnityEngine;

public class StatementManagerOld : MBSingletonGlobal<StatementManagerOld> {

}

[System.Serializable]
public class StatementOld {

	public Sprite image;
	public string[] rightTexts;
	public string[] leftTexts;
	public string[] upTexts;
	public string[] downTexts;
}
