/*
 * Lets a solid segment collider find its owning node and its paired trigger.
 */
using UnityEngine;

public class TwinRef : MonoBehaviour {

	public BoxCollider2D twinCollider;
	public PathNode node;
}
