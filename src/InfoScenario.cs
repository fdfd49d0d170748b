/*
 * Collects timed scenario points, each with an action name, an x,y vector and two text lines; init
 * must run before addPoint, which appends a point without touching totalTime.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoScenario {
  public float totalTime;
  public List<ScenarioPoint> points;
  
  public InfoScenario()
  {
  }

  public void init()
  {
    this.totalTime = 0f;
    this.points = new List<ScenarioPoint>(10);
  }

  public void addPoint(float atTime, string name, float x, float y, string line1, string line2)
  {
    ScenarioPoint point = new ScenarioPoint();

    point.atTime = atTime;
    point.actionName = name;
    point.vectorInfo.Set(x, y);
    point.line1 = line1;
    point.line2 = line2;

    points.Add(point);
  }
}
