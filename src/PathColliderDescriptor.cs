/*
 * Links a collider object back to its owning PathNode.
 */
using UnityEngine;

public class PathColliderDescriptor : MonoBehaviour
{
    public PathNode parent;
}
