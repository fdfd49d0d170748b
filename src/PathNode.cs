/*
 * Maintains one node of a doubly linked path and the two box colliders covering the segment from
 * it to its next node: a solid one and a trigger. AddNext and DeleteNext insert and remove nodes
 * by relinking neighbours, and AddNext also renumbers and builds colliders. ReOrientPathColliders
 * fits both colliders to the segment and runs from Update outside play mode, so colliders follow
 * nodes that are moved. The cached direction to the next node feeds stepping, collider fitting,
 * wall placement and the path's area sum.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PathNode: MonoBehaviour
{
	/// <summary>
	/// Position in the chain; AddNext and renameSubsequent keep it one above the previous node's
	/// and name the node's object after it.
	/// </summary>
	public int index; 
	public PathOfNodes path;
	/// <summary>
	/// Solid collider for the segment to nextNode; it and the trigger live on separate cube objects
	/// that are siblings of this node, not children.
	/// </summary>
	public BoxCollider2D pathCollider;
	public BoxCollider2D pathColliderTrigger;
	
	public PathNode previousNode;
	public PathNode nextNode;

	/// <summary>
	/// Cached vector from this node to nextNode; zero means not yet computed, so the forward getter
	/// fills it on demand.
	/// </summary>
	private Vector3 _forward = Vector3.zero;
	/// <summary>
	/// Distance along world x at which AddNext places a new node.
	/// </summary>
	private float addOffset = 1f;
	/// <summary>
	/// Shifts the next and previous gizmo lines apart diagonally so both stay visible over the same
	/// segment.
	/// </summary>
	private static Vector3 gizmoLineOffset = new Vector3(0.01f, 0.01f, 0);
	/// <summary>
	/// Thickness of every segment collider and the step length of stepForward and stepBackward;
	/// shared by all nodes.
	/// </summary>
	public static float colliderWidth = 0.1f;

	/// <summary>
	/// Links the next node and refreshes the cached direction; a null argument leaves _forward at
	/// its old value.
	/// </summary>
	public void setNextNode(PathNode inNextNode)
	{
		nextNode = inNextNode;
		if (nextNode != null) {			
			_forward = nextNode.transform.position - transform.position;
		}
	}

	/// <summary>
	/// Direction and length of the segment to nextNode; a node with no next and nothing cached
	/// returns zero, so the final node adds nothing in getSquare.
	/// </summary>
	public Vector3 forward{
		get{
			if(_forward == Vector3.zero && nextNode != null) {
				_forward = nextNode.transform.position - transform.position;
			}
			return _forward;
		}
	}

	
	/// <summary>
	/// Moves the node one collider width toward its next node, e.g. from (0,0) toward (2,0) with
	/// width 0.1 to (0.1,0); the cached forward is not updated.
	/// </summary>
	public void stepForward()
	{
		transform.position += colliderWidth * forward.normalized;
	}
	
	/// <summary>
	/// Moves the node back one collider width along the incoming segment's direction; requires
	/// previousNode.
	/// </summary>
	public void stepBackward()
	{
		transform.position -= colliderWidth * previousNode.forward.normalized;		
	}
	
	/// <summary>
	/// Builds a world-space rect from the solid collider's two opposite corners; returns an
	/// all-zero rect when there is no solid collider.
	/// </summary>
	public Rect getWorldRect()
	{
		Rect result = new Rect ();
		if(pathCollider == null) {
			return result;
		}
		Vector3 xy = pathCollider.transform.TransformPoint(pathCollider.center + new Vector2(pathCollider.size.x * 0.5f, pathCollider.size.y * 0.5f) );
		Vector3 xy2 = pathCollider.transform.TransformPoint(pathCollider.center - new Vector2(pathCollider.size.x * 0.5f, pathCollider.size.y * 0.5f) );
		
		result.xMax = xy.x;
		result.xMin = xy2.x;
		result.yMax = xy.y;
		result.yMin = xy2.y;
		return result;
	}
	
	/// <summary>
	/// Same corner computation as getWorldRect for any collider, written into the caller's rect;
	/// the collider must not be null.
	/// </summary>
	public static void getColliderRect(BoxCollider2D collider, ref Rect result)
	{
		Vector3 xy = collider.transform.TransformPoint(collider.center + new Vector2(collider.size.x * 0.5f, collider.size.y * 0.5f) );
		Vector3 xy2 = collider.transform.TransformPoint(collider.center - new Vector2(collider.size.x * 0.5f, collider.size.y * 0.5f) );
		
		result.xMax = xy.x;
		result.xMin = xy2.x;
		result.yMax = xy.y;
		result.yMin = xy2.y;
	}
	
	/// <summary>
	/// Fits both colliders to the segment from this node to nextNode: centred on it, rotated by its
	/// angle, with the segment's length along local x and colliderWidth across. A node without a
	/// next is left alone.
	/// </summary>
	public void ReOrientPathColliders()
	{
		
		if(nextNode){
			_forward = nextNode.transform.position - transform.position;
			
			// Segment angle in degrees from world x, used as the colliders' z rotation.
			float angle = Mathf.Rad2Deg * Mathf.Atan2( (nextNode.transform.position.y - gameObject.transform.position.y), 
			                                         (nextNode.transform.position.x - gameObject.transform.position.x) );

            Vector3 tempScale;
            Vector3 tempPosition;
            // path is read only when the next node is the last one, so that node's path must be
            // set. With width 0.1 and a segment from (0,0) to (2,0), the last segment spans x
            // -0.05 to 2.05 and any other spans -0.05 to 1.95, so on a straight run each segment
            // ends where the following one starts and the far end is capped.
            if (nextNode.nextNode == null && !path.isUnderConstruct)
            {
                // the last node in path
                tempScale = new Vector3(forward.magnitude + colliderWidth, colliderWidth, 1);
                tempPosition = transform.position + forward * 0.5f;
            }
            else
            {
                tempScale = new Vector3(forward.magnitude, colliderWidth, 1);
                tempPosition = transform.position + forward * 0.5f - forward.normalized * colliderWidth * 0.5f;
            }

            if (pathCollider)
            {
                pathCollider.transform.position = tempPosition;
                // Only the z angle is kept, so the collider stays flat in the xy plane.
                Quaternion tempQuaternion = pathCollider.transform.rotation;
                Vector3 tempQuaternionAngles = tempQuaternion.eulerAngles;
                tempQuaternionAngles.x = 0;
                tempQuaternionAngles.y = 0;
                tempQuaternionAngles.z = angle;
                tempQuaternion.eulerAngles = tempQuaternionAngles;
                pathCollider.transform.rotation = tempQuaternion;
                
                pathCollider.transform.localScale = tempScale;
            }
            
            if (pathColliderTrigger)
            {
                pathColliderTrigger.transform.position = tempPosition;
                Quaternion tempQuaternion = pathColliderTrigger.transform.rotation;
                Vector3 tempQuaternionAngles = tempQuaternion.eulerAngles;
                tempQuaternionAngles.x = 0;
                tempQuaternionAngles.y = 0;
                tempQuaternionAngles.z = angle;
                tempQuaternion.eulerAngles = tempQuaternionAngles;
                pathColliderTrigger.transform.rotation = tempQuaternion;

                pathColliderTrigger.transform.localScale = tempScale;
            }
		}
	}
	
	/// <summary>
	/// Replaces this node's collider pair with fresh ones fitted to its segment; a node without a
	/// next ends with its old colliders destroyed and none created. The trigger is built first
	/// because addSolidCollider stores the current trigger in its TwinRef.
	/// </summary>
	public void AddColliders(bool setSolidActive, int layer)
	{
		if(pathCollider)
		{
			DestroyImmediate(pathCollider.gameObject);
		}
		
		if(pathColliderTrigger)
		{
			DestroyImmediate(pathColliderTrigger.gameObject);
		}
		
		if(nextNode)
		{
            addTriggerCollider(layer);
            addSolidCollider(setSolidActive);
			ReOrientPathColliders();
		}
	}

    /// <summary>
    /// Creates the solid segment collider on a new cube beside this node; setEnabled decides
    /// whether its object starts active.
    /// </summary>
    private void addSolidCollider(bool setEnabled)
    {
        if (nextNode)
        {
            GameObject tempCollider = GameObject.CreatePrimitive(PrimitiveType.Cube);
            if (gameObject.transform.parent)
            {
                tempCollider.transform.parent = gameObject.transform.parent;
            }
            DestroyImmediate(tempCollider.GetComponent<MeshCollider>());
            pathCollider = tempCollider.AddComponent<BoxCollider2D>();
            tempCollider.SetActive(setEnabled);
            
            // TwinRef links the solid collider back to this node and to its trigger.
            TwinRef tempRef = (TwinRef)pathCollider.gameObject.AddComponent("TwinRef");
            tempRef.node = this;
            tempRef.twinCollider = pathColliderTrigger;

            // Reuses the previous segment's material, so the previous node must already have a
            // solid collider.
            if (previousNode)
            {
                MeshRenderer tempRenderer = tempCollider.GetComponent<MeshRenderer>();
                tempRenderer.material = previousNode.pathCollider.GetComponent<MeshRenderer>().material;
            }

            // The solid collider goes on layer 12, while the trigger's layer is passed in by the
            // caller.
            tempCollider.layer = 12;
            tempCollider.name = "PC (" + this.gameObject.name + ")";

        }
    }

    /// <summary>
    /// Creates the trigger collider on a new cube, with a PathColliderDescriptor pointing back to
    /// this node.
    /// </summary>
    private void addTriggerCollider(int layer)
    {
        if (nextNode)
        {
            GameObject tempColliderTrigger = GameObject.CreatePrimitive(PrimitiveType.Cube);

            if (gameObject.transform.parent)
            {
                tempColliderTrigger.transform.parent = gameObject.transform.parent;
            }
            
            // Copies the previous segment trigger's material, so the previous node must already
            // have a trigger.
            if (previousNode)
            {
                MeshRenderer tempRenderer = tempColliderTrigger.GetComponent<MeshRenderer>();
                tempRenderer.material = previousNode.pathColliderTrigger.GetComponent<MeshRenderer>().material;
            }
            
            DestroyImmediate(tempColliderTrigger.GetComponent<MeshCollider>());
            pathColliderTrigger = tempColliderTrigger.AddComponent<BoxCollider2D>();
            pathColliderTrigger.isTrigger = true;
            PathColliderDescriptor descriptor = (PathColliderDescriptor)tempColliderTrigger.AddComponent("PathColliderDescriptor");
            descriptor.parent = this;
            
            tempColliderTrigger.layer = layer;
            tempColliderTrigger.name = "PC (" + this.gameObject.name + ") tr";
        }
    }

	/// <summary>
	/// Clones this node, places the clone addOffset to the right, links it directly after this node
	/// and returns the clone's object. The clone starts with copies of this node's fields, so its
	/// collider references are cleared to keep it from sharing this node's colliders.
	/// </summary>
	public  GameObject AddNext(bool pathColliderEnabled, int triggerLayer){
		GameObject tempGameObject = (GameObject)Instantiate(this.gameObject);
		if(transform.parent)
		{
			tempGameObject.transform.parent = transform.parent;
		}
		tempGameObject.transform.position = transform.position + Vector3.right * addOffset;
		tempGameObject.transform.localScale = transform.localScale;
		
		PathNode newNode = tempGameObject.GetComponent<PathNode>();  
		newNode.pathCollider = null;
		newNode.pathColliderTrigger = null;
		if(newNode){
			// Inserting mid-path: the clone takes over the old next node and renumbering runs from
			// the clone onward. For node 3 followed by node 4, the clone inherits index 3 and
			// becomes 4, the old node 4 becomes 5, and so on to the end.
			if(nextNode)
			{
				nextNode.previousNode = newNode;							
				newNode.setNextNode(nextNode);
				newNode.previousNode = this;
				newNode.renameSubsequent(gameObject, index);
				// Only the clone's segment gets colliders here; this node's colliders are not
				// rebuilt and need ReOrientPathColliders to fit the shorter segment.
				newNode.AddColliders(pathColliderEnabled, triggerLayer);
			}
			else
			{
				// Appending at the end: the clone keeps the copied null next, takes the next index
				// and gets no colliders until it has a next node.
				newNode.index = index + 1;
				tempGameObject.name="CN" + newNode.index;
			}
			
			setNextNode(newNode);
			newNode.previousNode = this;
		}
		return tempGameObject;
	}
	
	/// <summary>
	/// Renumbers up to and including the end node; stops at the first node, the starting object,
	/// or an index already below prevIndex; the 10000 cap bounds recursion on a circular path.
	/// </summary>
	private void renameSubsequent(GameObject startingObject, int prevIndex)
	{		
		if( previousNode == null ||
		    this.gameObject.Equals(startingObject) ||
		    index < prevIndex)
		    return;
		
		if(index > 10000)
			return;
		
		index = prevIndex + 1;
		gameObject.name = "CN" + index;
		if(nextNode != null)
			nextNode.renameSubsequent(startingObject, index);
	}
	
	/// <summary>
	/// Removes the next node with its colliders and links this node to the one after it; indices
	/// are not renumbered and this node's colliders are not refitted here.
	/// </summary>
	public void DeleteNext(){
		if(nextNode){
			GameObject tempObject = nextNode.gameObject;
			if(nextNode.pathCollider != null)
			{
				DestroyImmediate(nextNode.pathCollider.gameObject);
			}
			
			if(nextNode.pathColliderTrigger != null)
			{
				DestroyImmediate(nextNode.pathColliderTrigger.gameObject);
			}
			// Relinking before DestroyImmediate keeps nextNode from pointing at the destroyed
			// object.
			setNextNode(nextNode.nextNode);
			if(nextNode){
				nextNode.previousNode = this;
			}
			DestroyImmediate(tempObject);
		} 
	}

	/// <summary>
	/// Makes sure this node's colliders exist and puts them in their finished state: trigger on
	/// layer 13, solid active on layer 12. None are created for a node with no next.
	/// </summary>
	public void setFinishedCutPathNode()
	{
		if(pathColliderTrigger == null) {			
			addTriggerCollider(13);
		} else {
			pathColliderTrigger.gameObject.layer = 13;
		}

		if(pathCollider == null) {
			addSolidCollider(true);
		} else {
			pathCollider.gameObject.SetActive(true);
			pathCollider.gameObject.layer = 12;
		}

	}

    /// <summary>
    /// Places a wall from wallPrefab beside the segment to the next node; previousNode and nextNode
    /// must be set. Side and size come from sign tests on the segment's x and y, so the segment is
    /// treated as axis-aligned.
    /// </summary>
    public void createWall(Transform wallPrefab, GameObject wallsParent) {
        Vector3 forwardPrevious = previousNode.forward;
        Vector3 forwardNext = nextNode.forward;
        GameObject wall = ((Transform)Instantiate(wallPrefab)).gameObject;
        wall.transform.parent = wallsParent.transform;

        float segments = 2.0f;
        Vector3 forwardCurrent = nextNode.transform.position - transform.position;
        // Offset to the segment's left, 1.5 widths with segments at 2: for a segment along +x with
        // width 0.1 it is (0, 0.15).
        Vector3 normalToCurrent = new Vector3(-(1.0f + .5f*(segments - 1)) * colliderWidth * (forwardCurrent.y == 0 ? 0 : Mathf.Sign(forwardCurrent.y)), 
                                              (1 + .5f*(segments - 1)) * colliderWidth * (forwardCurrent.x == 0 ? 0 : Mathf.Sign(forwardCurrent.x)), 
                                               0);

        // leftOuterCorner holds when the previous node lies on the wall's side of this node,
        // rightOuterCorner when the segment after next heads toward that side.
        bool leftOuterCorner = Vector3.Dot(-forwardPrevious, normalToCurrent) > 0;
        bool rightOuterCorner = Vector3.Dot(normalToCurrent, forwardNext) > 0;

        float parallelThickness = 0;        
        Vector3 correction = Vector3.zero;

        // Length added beyond the segment: both flags shorten the wall by one width, neither
        // lengthens it by 5 widths, one alone lengthens it by 2 widths and shifts it 1.5 widths
        // along the segment, forward for leftOuterCorner and backward otherwise.
        if(leftOuterCorner && rightOuterCorner) {
            parallelThickness = (-colliderWidth);
        } else if(!leftOuterCorner && !rightOuterCorner) {
            parallelThickness = colliderWidth * (segments + segments + 1);
        } else {
            parallelThickness = colliderWidth * segments;
            if(leftOuterCorner) {
                correction = forwardCurrent.normalized * (colliderWidth * (1 + .5f*(segments - 1)));
            } else {
                correction = -1f * forwardCurrent.normalized * (colliderWidth * (1 + .5f*(segments - 1)));
            }
        }

        Vector3 tempVector = wall.transform.localScale;
        // The axis the segment runs along gets its length plus parallelThickness, the other gets
        // two widths. A horizontal segment of length 2, width 0.1, no flags: scale (2.5, 0.2),
        // centred 0.15 above the midpoint, spanning y 0.05 to 0.25, just outside the segment
        // collider.
        tempVector.Set( forwardCurrent.x == 0? colliderWidth * segments: parallelThickness + Mathf.Abs(forwardCurrent.x),
                        forwardCurrent.y == 0? colliderWidth * segments: parallelThickness + Mathf.Abs(forwardCurrent.y),
                        0);
        wall.transform.localScale = tempVector;

        Vector3 midpoint = .5f * (nextNode.transform.position + transform.position);
        wall.transform.position = midpoint + normalToCurrent + correction;

    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Outside play mode this keeps the colliders fitted while nodes are dragged in the editor.
        if (!Application.isPlaying) {
			ReOrientPathColliders();
		}
	}

	/// <summary>
	/// Yellow sphere marks the node, green line leads to the next node and red line to the previous
	/// one.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, 0.5f);
		if(nextNode ){
			Gizmos.color = Color.green;
			Gizmos.DrawLine(transform.position + gizmoLineOffset, nextNode.transform.position + gizmoLineOffset);
		}
		if(previousNode ){
			Gizmos.color = Color.red;
			Gizmos.DrawLine(transform.position - gizmoLineOffset, previousNode.transform.position - gizmoLineOffset);
		}
		
	}

}
