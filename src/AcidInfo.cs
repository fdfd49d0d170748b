/*
 * Data record pairing an AcidType kind with a starting position.
 */
using System.Xml.Serialization;
using UnityEngine;
public class AcidInfo {
	public enum AcidType
	{
		None,
		ExtraSmall,
		Small,
		Vertical,
		Horizontal,
		Large
	}

    public AcidType type;
    public Vector2 initialPosition;
}
