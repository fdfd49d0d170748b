/*
 * Tracks the two ends of a chain of PathNode children, reaches nodes by walking from begin, and
 * runs whole-path operations: trimming to three nodes, tagging the last trigger, finishing a cut
 * path and summing collider area.
 */
using UnityEngine;

public class PathOfNodes : MonoBehaviour {
	public PathNode begin;
	public PathNode end;
    public bool hasEnds = false;
	public int length = 0;
    private PathNode beforeCutNode;
    private PathNode beginCutNode;
    public bool isUnderConstruct = false;

	// Use this for initialization
	void Start () {
	    hasEnds = FindEnds();
	}
	
	/// <summary>
	/// Fills begin with the first child lacking a previous node and end with the first lacking a
	/// next, keeping any already assigned; returns true when begin has no previous node or an end
	/// exists. length is set only here.
	/// </summary>
	private bool FindEnds()
	{
        PathNode[] nodes = gameObject.GetComponentsInChildren<PathNode>();
        length = nodes.Length;

        if (!begin)
        {
            foreach (PathNode node in nodes)
            {
                if (!node.previousNode)
                {
                    begin = node;
                    break;
                }
            }
        }

        if (!end)
        {
            foreach (PathNode node in nodes)
            {
                if (!node.nextNode)
                {
                    end = node;
                    break;
                }
            }
        }
        bool result = (begin && !begin.previousNode) || end;

        if (!begin)
        {
            begin = GameObject.Find("CN0-").GetComponent<PathNode>();
        }
        return result;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Walks index steps from begin, so this[2] is begin.nextNode.nextNode; running past the end or
	/// having no begin gives null.
	/// </summary>
	public PathNode this[int index]{
		get
		{
			PathNode current;
			if(begin)
			{
				current = begin;
			} else {
				current = null;
			}
			if(current) {
				while(current != null && index-- > 0) {
					current = current.nextNode;
				}
			}
			return current;
		}
	}
	
	
	
	
	/// <summary>
	/// Keeps only the first three nodes. With length 5, node 3 deletes node 4, then node 2 deletes
	/// node 3; working from the back keeps earlier indices valid.
	/// </summary>
	public void Drop()
	{
		if(length > 2){
			for(int i = length - 2; i >= 2; --i){
				this[i].DeleteNext();
			}
			end = this[2];
			length = 3;
		}
		
	}

	public void SetLastColliderTriggerTag(string newTag) {
		// The end node has no segment of its own, so the last segment's trigger belongs to its
		// previous node; the one before loses its tag.
		PathNode lastPathNode = end.previousNode;
		lastPathNode.pathColliderTrigger.tag = newTag;

		lastPathNode = lastPathNode.previousNode;
		if (lastPathNode != null) {
			lastPathNode.pathColliderTrigger.tag = "Untagged";
		}
	}
	
	/// <summary>
	/// Pulls begin one width forward and the final node one width back along their segments,
	/// refitting the touching colliders, and finishes every node's colliders in between.
	/// </summary>
	public void setFinishedCutPath() {
		if(begin != null)
		{
			PathNode curNode = begin;
			curNode.stepForward();
			curNode.ReOrientPathColliders();

			do {
				curNode.setFinishedCutPathNode();

				if(curNode.nextNode == null) {
					curNode.stepBackward();
					curNode.previousNode.ReOrientPathColliders();
				}
				curNode = curNode.nextNode;
			} while(curNode != null);
		}
	}

	/// <summary>
	/// Sum of segment length times collider width, stopping at the end or on returning to begin;
	/// segments 2 and 3 with width 0.1 give 0.5, less 0.01 when hasEnds. begin must be set.
	/// </summary>
	public float getSquare() {
        float sq = 0;
        PathNode curNode = begin;
        do {
            sq += curNode.forward.magnitude * PathNode.colliderWidth;
            curNode = curNode.nextNode;
        } while (curNode != null && curNode != begin);

        if (hasEnds) {
            sq -= PathNode.colliderWidth * PathNode.colliderWidth;
        }

        return sq;
	}
}
