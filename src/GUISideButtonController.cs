/*
 * Pins the object to a chosen screen corner in world space, offset inward by margins scaled with
 * its localScale. With justify set, Update re-pins it whenever the screen size changes.
 */
using UnityEngine;

public class GUISideButtonController : MonoBehaviour
{
    public Camera mainCamera;

    public enum HorizontalStickTo
    {
        Left,
        Right
    };
    public HorizontalStickTo horizontalStickTo;

    public float horizontalMargin;

    public enum VerticalStickTo
    {
        Top,
        Bottom
    };
    public VerticalStickTo verticalStickTo;

    public float verticalMargin;

    private float deltaX;
    private float deltaY;

    public bool justify;

    /// <summary>
    /// Records the size last used for pinning, so Update can detect a resize.
    /// </summary>
    private Vector2 currentScreenSize = Vector2.zero;

    // Use this for initialization
	void Start ()
    {
        getDeltas();
        justifyPosition();
	}
	
	// Update is called once per frame
	void Update ()
	{
        if (justify)
	    {
	        if (currentScreenSize.x != Screen.width || currentScreenSize.y != Screen.height)
	        {
                justifyPosition();
	        }
	    }
	}

    private void getDeltas()
    {
        // The signs point the margin inward: subtract from the right edge, add at the left; add at
        // the bottom, subtract at the top.
        if (horizontalStickTo == HorizontalStickTo.Right)
            deltaX = -1 * horizontalMargin;
        else
            deltaX = 1 * horizontalMargin;
        if (verticalStickTo == VerticalStickTo.Bottom)
            deltaY =  1 * verticalMargin;
        else
            deltaY = -1 * verticalMargin;
    }

    private void justifyPosition()
    {
        currentScreenSize.Set(Screen.width, Screen.height);
        // Screen coordinates start at the bottom-left, so Top uses the screen height and Right
        // uses the width.
        Vector3 position = new Vector3(horizontalStickTo == HorizontalStickTo.Left ? 0 : currentScreenSize.x,
            verticalStickTo == VerticalStickTo.Top ? currentScreenSize.y : 0, 0);
        Vector3 worldPosition = mainCamera.ScreenToWorldPoint(position);

        Vector3 newPosition = transform.position;
        // Example: Right, horizontalMargin 1, localScale.x 2 gives the right edge's world x minus
        // 2.
        newPosition.x = worldPosition.x + deltaX*transform.localScale.x;
        newPosition.y = worldPosition.y + deltaY * transform.localScale.y;
        transform.position = newPosition;
    }
}
