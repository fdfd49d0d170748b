/*
 * Serializable record describing one enemy: its EnemyType kind, starting position, starting speed
 * and a snakeLength value.
 */
using System.Xml.Serialization;
using UnityEngine;
[System.Serializable]
public class EnemyInfo {
	public enum EnemyType
    {
        Simple,
        SimpleSquare,
        Snake,
		Bomber,
		RoundBomber
    }

    public EnemyType type;
    public Vector2 initialPosition;
    public Vector2 initialSpeed;
    public int snakeLength;
}
