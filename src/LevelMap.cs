using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A level as stored in its text asset: settings, field and hole outlines, acids, enemies, bonuses
/// and the player's start.
/// </summary>
public class LevelMap {
	public LevelInfo info = new LevelInfo();
	public List<List<Vector2>> fieldPaths = new List<List<Vector2>>();
	public List<List<Vector2>> holePaths = new List<List<Vector2>>();
	public List<AcidInfo> acids = new List<AcidInfo>();
	public List<EnemyInfo> enemies = new List<EnemyInfo>();
	public List<BonusInfo> bonuses = new List<BonusInfo>();
	public Vector2 playerPosition;

	/// <summary>
	/// Reads the XML of the text asset Resources/name into this map.
	/// </summary>
	public void Load(string name, ObjectsManager manager) {
		TextAsset asset = (TextAsset)Resources.Load(name);
		XmlSerializer serializer = new XmlSerializer(typeof(LevelMap));
		LevelMap map = (LevelMap)serializer.Deserialize(new StringReader(asset.text));
		info = map.info;
		fieldPaths = map.fieldPaths;
		holePaths = map.holePaths;
		acids = map.acids;
		enemies = map.enemies;
		bonuses = map.bonuses;
		playerPosition = map.playerPosition;
	}
}
