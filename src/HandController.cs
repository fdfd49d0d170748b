/*
 * Animates a hand sprite through queued tween segments for alpha, position and scale, and swaps
 * between its idle and pressed sprites. AnimPart holds one segment, whose time counts down from
 * fullTime. HandController keeps one list per channel, and each public action (appear, disappear,
 * dismiss, swipe, tap) clears a list, queues new segments and raises that channel's flag.
 * FixedUpdate advances each active channel by the fixed time step through animateByTime and
 * applies the result. init must run before any action, because it creates the lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimPart
{
  /// <summary>
  /// When the position segment at the head of the queue has idle false, FixedUpdate switches to the
  /// pressed sprite; a segment with idle true switches it back.
  /// </summary>
  public bool idle = true;// for move part [Pressed = !Pressed]
  
  /// <summary>
  /// Four values per segment: x and y for position, w for alpha or scale.
  /// </summary>
  public Vector4 current;
  /// <summary>
  /// Time left in the segment; it counts down to 0 while fullTime stays fixed.
  /// </summary>
  public float time;
  public float fullTime;
  public Vector4 startPosition;
  public Vector4 deltaPosition;
    // Use this for initialization
  public AnimPart()
  {
    time = 0f;
    fullTime = 0f;
    current = new Vector4(0f, 0f, 0f, 0f);
    startPosition = new Vector4(0f, 0f, 0f, 0f);
    deltaPosition = new Vector4(0f, 0f, 0f, 0f);
  }
  public void calcCurrent()
  {
    // Passes elapsed time (fullTime - time), start, change and duration to TweenFunctions.linear
    // for each component.
    current.x = TweenFunctions.linear(fullTime - time, startPosition.x, deltaPosition.x, this.fullTime);
    current.y = TweenFunctions.linear(fullTime - time, startPosition.y, deltaPosition.y, this.fullTime);
    current.z = TweenFunctions.linear(fullTime - time, startPosition.z, deltaPosition.z, this.fullTime);
    current.w = TweenFunctions.linear(fullTime - time, startPosition.w, deltaPosition.w, this.fullTime);
  }
  public void setCurrentEnd()
  {
    // Snaps exactly to the end value, so a segment finishes on its target even when the last step
    // overshoots.
    current = this.startPosition + this.deltaPosition;
  }
}

public class HandController : MonoBehaviour {
  
  SpriteRenderer stateRenderer;
  bool _pressed;
  /// <summary>
  /// The setter uses stateRenderer, which Start fills in, so Pressed must not be set before Start.
  /// </summary>
  public bool Pressed
  {
    get {return _pressed;}
    set {
          _pressed = value;
          if (_pressed)
          {
            this.stateRenderer.sprite = pressedSprite;
          }
          else
          {
            this.stateRenderer.sprite = idleSprite;
          }
        }
  }
  public Sprite idleSprite;
  public Sprite pressedSprite;
  
  //anim vars
  private bool colorAnim;
  private bool posAnim;
  private bool scaleAnim;
  private List<AnimPart> colorTimes;
  private List<AnimPart> posTimes;
  private List<AnimPart> scaleTimes;
  
  /// <summary>
  /// Written by animateByTime and read right afterwards by FixedUpdate; reset to zero at each call.
  /// </summary>
  private Vector4 animResult;

  // Use this for initialization
  void Start () {
    this.stateRenderer = GetComponent<SpriteRenderer>();    
  }

  public void init()
  {
    this.animResult = Vector4.zero;
    this.colorTimes = new List<AnimPart>(5);
    this.posTimes =  new List<AnimPart>(5);
    this.scaleTimes = new List<AnimPart>(5);
  }

  /// <summary>
  /// animate is passed by ref so that it can clear the caller's channel flag when the queue
  /// empties.
  /// </summary>
  void animateByTime(ref bool animate, List<AnimPart> times)
  {   
    animResult = Vector4.zero;

    float currTime = 0f;
    if (animate)
    {
      currTime = times[0].time;
      // Subtracts one fixed step per call, since this runs from FixedUpdate.
      currTime -= Time.fixedDeltaTime;
      
      if (currTime <= 0)
      {
        times[0].setCurrentEnd();
        animResult.Set(times[0].current.x, times[0].current.y, times[0].current.z, times[0].current.w);
        times.RemoveAt(0);
        
        if (times.Count == 0)
        {
          animate = false;
        }
        else
        {
          // The overshoot carries into the next segment: a head time of 0.01 and a step of 0.02
          // give -0.01, so a next segment of 0.3 starts at 0.29. This step's result is still the
          // removed segment's end value.
          times[0].time += currTime;
        }
      }
      else
      {
        times[0].time = currTime;
        times[0].calcCurrent();
        animResult.Set(times[0].current.x, times[0].current.y, times[0].current.z, times[0].current.w);
      }
    }
  }

  //anim
  void FixedUpdate()
  {
    if (this.colorAnim)
    {
        this.animateByTime(ref colorAnim, this.colorTimes);
        setColor(animResult);
    }
    if (this.posAnim)
    {
        this.animateByTime(ref posAnim, this.posTimes);
        setPosition(animResult);

        // Checked after the step, against the new head: entering a segment with idle false turns
        // Pressed on, and the idle segment that follows turns it off.
        if (this.posTimes.Count > 0 && posTimes[0].idle == this.Pressed)
        {
          Pressed = !Pressed;
        }
    }
    if (this.scaleAnim)
    {
        this.animateByTime(ref scaleAnim, this.scaleTimes);
        setScale(animResult);
    }
  }

  void setColor(Vector4 value)
  {
    // Only alpha is taken from the vector (w); the color's RGB stays as it is.
    Color color = this.renderer.material.color;
    color.a = value.w;
    this.renderer.material.color = color;
  }
  void setPosition(Vector4 value)
  {
    Vector3 position = this.transform.position;
    position.x = value.x;
    position.y = value.y;
    this.transform.position = position;
  }
  void setScale(Vector4 value)
  {
    Vector3 scale = this.transform.localScale;
    scale.x = value.w;
    scale.y = value.w;
    this.transform.localScale = scale;
  }
  //actions
  //behaviour - usual ease
  public void appear(Vector2 atPosition)
  {
    this.colorTimes.Clear();
    AnimPart colorAnim = new AnimPart();
    colorAnim.fullTime = 0.3f;
    colorAnim.time = 0.3f;
    // Fades in from alpha 0 to 1 over 0.3 s, while rising from one unit below atPosition to
    // atPosition over 0.5 s.
    colorAnim.startPosition.w = 0f;
    colorAnim.deltaPosition.w = 1f;
    this.colorTimes.Add(colorAnim);
    this.colorAnim = true;
    
    this.posTimes.Clear();
    AnimPart posAnim = new AnimPart();
    posAnim.fullTime = 0.5f;
    posAnim.time = 0.5f;
    posAnim.startPosition.Set(atPosition.x, atPosition.y - 1f, 0f, 0f);
    posAnim.deltaPosition.Set(0f, 1f, 0f, 0f);
    this.posTimes.Add(posAnim);
    this.posAnim = true;
    
    this.scaleTimes.Clear();
    AnimPart scaleAnim = new AnimPart();
    scaleAnim.fullTime = 0.5f;
    scaleAnim.time = 0.5f;
    // A delta of 0 holds the scale at 2.5 for 0.5 s, which resets any scale left by an earlier
    // swipe or tap.
    scaleAnim.startPosition.w = 2.5f;
    scaleAnim.deltaPosition.w = 0f;
    this.scaleTimes.Add(scaleAnim);
    this.scaleAnim = true;
  }
  /// <summary>
  /// Fades from alpha 1 to 0 in 0.3 s and drops one unit from the current position in 0.5 s; scale
  /// is left untouched.
  /// </summary>
  public void disappear()
  {
    this.colorTimes.Clear();
    AnimPart colorAnim = new AnimPart();
    colorAnim.fullTime = 0.3f;
    colorAnim.time = 0.3f;
    colorAnim.startPosition.w = 1f;
    colorAnim.deltaPosition.w = -1f;
    this.colorTimes.Add(colorAnim);
    this.colorAnim = true;
    
    this.posTimes.Clear();
    AnimPart posAnim = new AnimPart();
    posAnim.fullTime = 0.5f;
    posAnim.time = 0.5f;
    posAnim.startPosition.Set(this.transform.position.x, this.transform.position.y, 0f, 0f);
    posAnim.deltaPosition.Set(0f, -1f, 0f, 0f);
    this.posTimes.Add(posAnim);
    this.posAnim = true;
  }
  public void dismiss()
  {
    this.colorTimes.Clear();
    AnimPart colorAnim = new AnimPart();
    colorAnim.fullTime = 0.4f;
    colorAnim.time = 0.4f;
    // Starts from the current alpha, so a fade already under way continues from where it is and
    // reaches 0 in 0.4 s; position and scale are not touched.
    colorAnim.startPosition.w = this.renderer.material.color.a;
    colorAnim.deltaPosition.w = -colorAnim.startPosition.w;
    this.colorTimes.Add(colorAnim);
    this.colorAnim = true;
  }
  /// <summary>
  /// Queues three steps of 0.2, 0.3 and 0.2 s: hold, move by swipeDirection while pressed, then
  /// hold at the end point. In step with these, scale goes from 2.5 to 2, holds, and returns to
  /// 2.5.
  /// </summary>
  public void swipe(Vector2 swipeDirection)
  {
    this.posTimes.Clear();
    AnimPart posAnim1 = new AnimPart();
    posAnim1.fullTime = 0.2f;
    posAnim1.time = 0.2f;
    posAnim1.startPosition.Set(this.transform.position.x, this.transform.position.y, 0f, 0f);
    posAnim1.deltaPosition.Set(0f, 0f, 0f, 0f);
    this.posTimes.Add(posAnim1);
    AnimPart posAnim2 = new AnimPart();
    posAnim2.fullTime = 0.3f;
    posAnim2.time = 0.3f;
    posAnim2.startPosition.Set(this.transform.position.x, this.transform.position.y, 0f, 0f);
    posAnim2.deltaPosition.Set(swipeDirection.x, swipeDirection.y, 0f, 0f);
    posAnim2.idle = false; // to change sprite
    this.posTimes.Add(posAnim2);
    AnimPart posAnim3 = new AnimPart();
    posAnim3.fullTime = 0.2f;
    posAnim3.time = 0.2f;
    // Starts where posAnim2 ends, at the position at call time plus swipeDirection.
    posAnim3.startPosition.Set(this.transform.position.x + swipeDirection.x,
                               this.transform.position.y + swipeDirection.y, 0f, 0f);
    posAnim3.deltaPosition.Set(0f, 0f, 0f, 0f);
    this.posTimes.Add(posAnim3);
    this.posAnim = true;
    
    this.scaleTimes.Clear();
    AnimPart scaleAnim1 = new AnimPart();
    scaleAnim1.fullTime = 0.2f;
    scaleAnim1.time = 0.2f;
    scaleAnim1.startPosition.w = 2.5f;
    scaleAnim1.deltaPosition.w = -0.5f;
    this.scaleTimes.Add(scaleAnim1);// easy scaling down
    AnimPart scaleAnim2 = new AnimPart();
    scaleAnim2.fullTime = 0.3f;
    scaleAnim2.time = 0.3f;
    scaleAnim2.startPosition.w = 2f;
    scaleAnim2.deltaPosition.w = 0f;
    this.scaleTimes.Add(scaleAnim2);
    AnimPart scaleAnim3 = new AnimPart();
    scaleAnim3.fullTime = 0.2f;
    scaleAnim3.time = 0.2f;
    scaleAnim3.startPosition.w = 2f;
    scaleAnim3.deltaPosition.w = 0.5f;
    this.scaleTimes.Add(scaleAnim3);// easy scaling up
    this.scaleAnim = true;
  }
  /// <summary>
  /// Follows the same three-step pattern as swipe, with 0.1, 0.15 and 0.1 s steps and no movement,
  /// so the hand stays put, presses and shrinks, then releases.
  /// </summary>
  public void tap()
  {
    this.posTimes.Clear();
    AnimPart posAnim1 = new AnimPart();
    posAnim1.fullTime = 0.1f;
    posAnim1.time = 0.1f;
    posAnim1.startPosition.Set(this.transform.position.x, this.transform.position.y, 0f, 0f);
    posAnim1.deltaPosition.Set(0f, 0f, 0f, 0f);
    this.posTimes.Add(posAnim1);
    AnimPart posAnim2 = new AnimPart();
    posAnim2.fullTime = 0.15f;
    posAnim2.time = 0.15f;
    posAnim2.startPosition.Set(this.transform.position.x, this.transform.position.y, 0f, 0f);
    posAnim2.deltaPosition.Set(0f, 0f, 0f, 0f);
    posAnim2.idle = false; // to change sprite
    this.posTimes.Add(posAnim2);
    AnimPart posAnim3 = new AnimPart();
    posAnim3.fullTime = 0.1f;
    posAnim3.time = 0.1f;
    posAnim3.startPosition.Set(this.transform.position.x, this.transform.position.y, 0f, 0f);
    posAnim3.deltaPosition.Set(0f, 0f, 0f, 0f);
    this.posTimes.Add(posAnim3);
    this.posAnim = true;
    
    this.scaleTimes.Clear();
    AnimPart scaleAnim1 = new AnimPart();
    scaleAnim1.fullTime = 0.1f;
    scaleAnim1.time = 0.1f;
    scaleAnim1.startPosition.w = 2.5f;
    scaleAnim1.deltaPosition.w = -0.5f;
    this.scaleTimes.Add(scaleAnim1);// easy scaling down
    AnimPart scaleAnim2 = new AnimPart();
    scaleAnim2.fullTime = 0.15f;
    scaleAnim2.time = 0.15f;
    scaleAnim2.startPosition.w = 2f;
    scaleAnim2.deltaPosition.w = 0f;
    this.scaleTimes.Add(scaleAnim2);
    AnimPart scaleAnim3 = new AnimPart();
    scaleAnim3.fullTime = 0.1f;
    scaleAnim3.time = 0.1f;
    scaleAnim3.startPosition.w = 2f;
    scaleAnim3.deltaPosition.w = 0.5f;
    this.scaleTimes.Add(scaleAnim3);// easy scaling up
    this.scaleAnim = true;
  }
}
