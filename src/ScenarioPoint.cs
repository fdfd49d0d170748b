using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One timed step of a level scenario, holding two text lines and a vector.
/// </summary>
public class ScenarioPoint {
    public float atTime;
    public string actionName;
    public string line1;
    public string line2;
    public Vector2 vectorInfo;
}
