/*
 * Level settings (number, target percent, lives, time, three gem score thresholds) plus runtime
 * score, percentage and highscore fields that XmlIgnore keeps out of XML.
 */
using System.Xml.Serialization;
using UnityEngine;
[System.Serializable]
public class LevelInfo {
    public int number;
    [XmlIgnore]
    public int current_score;
    [XmlIgnore]
    public float current_percentage;
    public float reachPercent;
    [XmlIgnore]
    public int highscore;
	public int initialLives;
	public int lifeTime;

	public int score_gem1;
	public int score_gem2;
	public int score_gem3;

	/// <summary>
	/// Copies just the XML-persisted fields; the runtime score fields keep their values.
	/// </summary>
	public void CopyFrom(LevelInfo info) {
		number = info.number;
		reachPercent = info.reachPercent;
		initialLives = info.initialLives;
		lifeTime = info.lifeTime;
		score_gem1 = info.score_gem1;
		score_gem2 = info.score_gem2;
		score_gem3 = info.score_gem3;
	}
}
