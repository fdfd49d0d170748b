/*
 * Fades a two-line text message, and an optional background, in or out at a chosen position.
 * showMessage and dismissMessage each replace the queue of AnimPart segments with one 0.5 s alpha
 * segment and start the animation, and FixedUpdate advances it and applies the value while not
 * paused. init must run before any other call because it creates the queue and finds the text
 * lines.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageController : MonoBehaviour {
	TextMesh line1;
	TextMesh line2;

	public Transform background;
	public float bgMaxOpacity = 0.3f;

	bool colorAnim = false;

	List<AnimPart> colorTimes;

	public bool paused = false;

	
	Vector4 animResult = Vector4.zero;

	Color prevColor = Color.clear;
	Color prevColorBg = Color.clear;
	
	public void init () {
		animResult = Vector4.zero;

		colorTimes = new List<AnimPart>(5);

		line1 = transform.FindChild("Line1").GetComponent<TextMesh>();
		line2 = transform.FindChild("Line2").GetComponent<TextMesh>();
	}


	/// <summary>
	/// Counts down the front segment by one fixed step. When it runs out, the value setCurrentEnd
	/// leaves in current is used, the segment is removed, and the overshoot is taken off the next
	/// segment's time. An empty queue clears the animate flag.
	/// </summary>
	void animateByTime(ref bool animate, List<AnimPart> times) {
		animResult = Vector4.zero;
		
		float currentTime = 0;
		if (animate) {
			currentTime = times[0].time;
			currentTime -= Time.fixedDeltaTime;
			
			if (currentTime <= 0) {
				times[0].setCurrentEnd();

				animResult.Set(times[0].current.x, times[0].current.y, times[0].current.z, times[0].current.w);

				times.RemoveAt(0);

				if (times.Count == 0)
					animate = false;
				else {
					times[0].time += currentTime;
				}
			}
			else {
				times[0].time = currentTime;
				times[0].calcCurrent();

				animResult.Set(times[0].current.x, times[0].current.y, times[0].current.z, times[0].current.w);
			}
		}

	}


	 void FixedUpdate () {
		
		if (paused)
			return;


		if (colorAnim) {

			animateByTime(ref colorAnim, colorTimes);			
			setColor(animResult);

		}
	}

	/// <summary>
	/// Only the w component is used: it sets the alpha of both lines, and the background alpha is
	/// scaled by bgMaxOpacity, so w 1.0 gives 0.3 by default.
	/// </summary>
	void setColor(Vector4 value) {
		Color color = line1.renderer.material.color;

		color.a = value.w;
		line1.renderer.material.color = color;
		
		color = line2.renderer.material.color;
		color.a = value.w;
		line2.renderer.material.color = color;

		if (background != null) {
			color = background.renderer.material.color;
			color.a = value.w * bgMaxOpacity;
			background.renderer.material.color = color;
		}
	}

	void setMessage(string inLine1, string inLine2) {
		line1.text = inLine1;
		line2.text = inLine2;
	}

	public void showMessage(Vector2 messPosition, string inLine1, string inLine2) {
		setMessage(inLine1, inLine2);

		Vector3 pos = transform.position;
		pos.Set(messPosition.x, messPosition.y, pos.z);
		transform.position = pos;

		// The background is placed at the message position with a fixed depth of -0.8.
		pos.z = -0.8f;
		if (background != null) {
			background.position = pos;
		}

		colorTimes.Clear();
		AnimPart part = new AnimPart();
		part.fullTime = 0.5f;
		part.time = 0.5f;
		part.startPosition.w = 0.0f;
		part.deltaPosition.w = 1.0f;
		colorTimes.Add(part);

		colorAnim = true;
	}

	public void dismissMessage() {
		colorTimes.Clear();
		AnimPart part = new AnimPart();
		part.fullTime = 0.5f;
		part.time = 0.5f;
		part.startPosition.w = 1.0f;
		part.deltaPosition.w = -1.0f;
		colorTimes.Add(part);
		
		colorAnim = true;
	}

	/// <summary>
	/// Stores line1's colour, and play restores it to both lines.
	/// </summary>
	public void pause() {
		paused = true;
		prevColor = line1.renderer.material.color;
		line1.renderer.material.color = Color.clear;
		line2.renderer.material.color = Color.clear;
		if (background != null) {
			prevColorBg = background.renderer.material.color;
			background.renderer.material.color = Color.clear;
		}
	}

	public void play() {
		paused = false;
		line1.renderer.material.color = prevColor;
		line2.renderer.material.color = prevColor;
		if (background != null) {
			background.renderer.material.color = prevColorBg;
		}
	}
}
