/*
 * Serializable record pairing a bonus type with its position.
 */
using System.Xml.Serialization;
using UnityEngine;
[System.Serializable]
public class BonusInfo {
	public BonusController.BonusType type;
    public Vector2 position;
}
