/*
 * Builds the cut line the player draws and turns the regions it closes into filled areas. startCut
 * takes a path from the pool and anchors its begin on the player's path. continueCut stretches the
 * end to the player, and processCutTurn fixes a corner at each turn and passes it to the shared
 * ClipperController. finishCut snaps the end back onto a path and runs the clipper. Each resulting
 * outer region that holds no active enemy becomes a hole mesh and collider, and any acids inside
 * it are killed. The filled percentage is then updated. removeCutPath abandons a cut instead. A
 * single Triangulator is reused for cut points and for every hole mesh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CutController : MonoBehaviour {

	public ObjectsManager man;

	/// <summary>
	/// Set by startCut and cleared by finishCut or removeCutPath; processCutTurn and finishCut do
	/// nothing while it is false.
	/// </summary>
	public bool Cutting;

	public GameObject enemiesFolder;
	public GameObject fillerFolder;
	public GameObject holesFolder;
	public GameObject acidsFolder;
	GameObject[] _enemies;
	/// <summary>
	/// Starts empty so ProcessAcids can loop safely when no acids folder is set.
	/// </summary>
	AcidController[] _acids = new AcidController[0];


	private PlayerController playerController;
	public Transform cutPathsFolder;
	public ObjectsPool cutPathPool;
	public ObjectsPool holePool;

	private PathOfNodes cutPathTemplate;
	private PathOfNodes currentCutPath;


	public Triangulator triangulator;

	public float pathZPosition = 0f;
	public float holeZPosition = 0.1f;
	ClipperController clipContr;

	// Use this for initialization
	void Start () {
		clipContr = ClipperController.theOne;
		clipContr.prepareForCut ();
		playerController = this.gameObject.GetComponent<PlayerController> ();
		triangulator = new Triangulator (400);
		refreshEnemies ();
		refreshAcids ();
		// This replaces any pool assigned in the inspector with the one on the object named
		// "HolePartsPool".
		holePool = GameObject.Find ("HolePartsPool").GetComponent<ObjectsPool> ();
	}

	/// <summary>
	/// This takes a snapshot of the enemies found under the folder; call it again after enemies are
	/// added or replaced, or ContainsEnemies will miss them.
	/// </summary>
	public void refreshEnemies(){
				if (enemiesFolder != null) {
			EnemyController[] enemyScripts = enemiesFolder.GetComponentsInChildren<EnemyController> ();
			_enemies = new GameObject[enemyScripts.Length];
				for (int i = 0; i < enemyScripts.Length; i++) {
					_enemies [i] = enemyScripts[i].gameObject;
				}
			}
	}
	public void refreshAcids(){
			if (acidsFolder != null) {
			AcidController[] acidScripts = acidsFolder.GetComponentsInChildren<AcidController> ();
			_acids = new AcidController[acidScripts.Length];
				for (int i = 0; i < acidScripts.Length; i++) {
					_acids [i] = acidScripts [i];
				}
		}
	}

	public void removeCutPath(){
		Cutting = false;
		Destroy (currentCutPath.gameObject);
	}

	public bool startCut(){
		// Returns false when a cut is already running, so there is never more than one path under
		// construction.
		if (Cutting == true)
			return false;
		playerController.setAttackable (true);
		GameObject newCutPath = cutPathPool.GetItem ();
		newCutPath.transform.parent = cutPathsFolder;
		newCutPath.transform.position = Vector3.zero;
		currentCutPath = newCutPath.GetComponent<PathOfNodes> ();
		currentCutPath.isUnderConstruct = true;
		Vector3 cpos = playerController.getPositionOnPath (false);
		// The last turn point starts one player width ahead of the path point along forward; with
		// forward (1,0) and cpos (2,3), it is (2 + width, 3).
		playerController.previousTurnPosition.Set(cpos.x + playerController.forward.x*PlayerController.playerWidth, cpos.y + playerController.forward.y*PlayerController.playerWidth);
		Vector3 curPos = currentCutPath.begin.transform.position;
		curPos.Set (cpos.x, cpos.y, pathZPosition);
		currentCutPath.begin.transform.position = curPos;
		curPos = currentCutPath.end.transform.position;

		curPos.Set (gameObject.transform.position.x, gameObject.transform.position.y, pathZPosition);
		currentCutPath.end.transform.position = curPos;
		currentCutPath.begin.ReOrientPathColliders ();
		Cutting = true;
		currentCutPath.gameObject.SetActive (Cutting);
		// The newest segment's trigger collider is tagged "EdgeCutLine", and the tag is moved to
		// the new last collider after each turn.
		currentCutPath.SetLastColliderTriggerTag ("EdgeCutLine");

		//Triangulate for fill the portal 
		triangulator.Clear ();
		// Resets the clipper's cut data so parts from an earlier cut are not mixed in.
		triangulator.AddPoint (currentCutPath.begin.transform.position);
		clipContr.prepareForCut ();
		return true;
		}
	public void continueCut(){
		Vector3 curPos = currentCutPath.end.transform.position;
		curPos.Set (gameObject.transform.position.x, gameObject.transform.position.y, pathZPosition);
		currentCutPath.end.transform.position = curPos;
		currentCutPath.end.previousNode.ReOrientPathColliders ();
	}
	public void processCutTurn(bool nearStart){
		if (Cutting == false) {
			return;
		};
		// Turns made while the player is inside their own area are ignored.
		if (playerController.isInAreaOfPlayer==true) { return;}
		continueCut ();
		Vector3 playerPosition = transform.position;
		PathNode pathNode = currentCutPath.end;
		Vector3 pathNodeCurPosition = pathNode.gameObject.transform.position;
		pathNodeCurPosition.Set(playerPosition.x, playerPosition.y, pathZPosition);
		pathNode.gameObject.transform.position = pathNodeCurPosition;

		// A turn on the start point with nearStart set would give a zero-length segment, so no
		// node is added.
		if (nearStart==true && pathNode.transform.position == currentCutPath.begin.transform.position){
			return;
		}
		// The current end becomes a fixed corner, and the newly added node becomes the moving end.
		pathNode.AddNext (false, 15);
		pathNode.AddColliders (false, 15);

		clipContr.addCutPathPart (pathNode.previousNode);
		// The corner's trigger is resized to a colliderWidth square and centred on the corner.
		Vector3 colScale = pathNode.pathColliderTrigger.transform.localScale;
		colScale.Set (PathNode.colliderWidth, PathNode.colliderWidth, 1);
		pathNode.pathColliderTrigger.transform.localScale = colScale;
		Vector3 colPosition = pathNode.pathColliderTrigger.transform.position;
		colPosition.Set(pathNodeCurPosition.x, pathNodeCurPosition.y, pathNodeCurPosition.z);
		pathNode.pathColliderTrigger.transform.position = colPosition;
		currentCutPath.end = pathNode.nextNode;
		pathNode = pathNode.nextNode;
		currentCutPath.SetLastColliderTriggerTag ("EdgeCutLine");
		triangulator.AddPoint (playerPosition);

	}


	public void finishCut(){
		if(Cutting){
		playerController.setAttackable(false);
		// getPositionOnPath(true) gives the point where the cut meets a path again; the end node
		// is snapped there.
		Vector3 cpos = playerController.getPositionOnPath(true);
		Vector3 curPos = currentCutPath.end.transform.position;
		curPos.Set (cpos.x, cpos.y, pathZPosition);
		currentCutPath.end.transform.position = curPos;
		triangulator.AddPoint(currentCutPath.end.transform.position);
		currentCutPath.isUnderConstruct = false;
		currentCutPath.end.previousNode.ReOrientPathColliders ();
		Cutting = false;
		// The cut strip's own area is counted here; each hole made later adds its area in
		// createHole.
		float square = currentCutPath.getSquare ();
		man.filledSquare += square;

		clipContr.addCutPathPart (currentCutPath.end.previousNode);
		clipContr.setInitialFromResult ();
		clipContr.setExcludeMergedPath(ClipperLib.PolyType.ptClip);
		if (clipContr.execute (true)) {
			int enemyPartCount = 0;
			ClipperLib.PolyTree result = clipContr.getResult ();
			List<ClipperLib.PolyNode> excludeList = new List<ClipperLib.PolyNode> ();
			processResultNode (result, excludeList, ref enemyPartCount);
			excludeHoles (result, excludeList);
		}
		currentCutPath.setFinishedCutPath ();

		// The ratio is rounded to one decimal: 37.46 of 100 gives Round(374.6)/10 = 37.5. A
		// positive bonus return shows a popup.
		int bonus = man.setFilledPercentage(Mathf.Round(10* 100 * man.filledSquare/ man.fullSquare)/10);
		if (bonus > 0) {
			man.popup("+"+bonus, this.transform.position.x, this.transform.position.y + 0.5f);
				}

		// Integer Random.Range excludes its upper bound, so sound 3 or 4 is played.
		DataHolder.getInstance().PlaySFXSound(3 + UnityEngine.Random.Range(0,2));
			}
	}

	// RECURSIVE FUNCTION
	// IF THIS NODE CONTAINS AN ENEMY, IT MUST NOT BE FILLED
	private void processResultNode(ClipperLib.PolyNode node, List<ClipperLib.PolyNode> excludeList, ref int enemyPartCount){
		// Outer regions without an enemy are filled and queued for removal from the tree.
		// Recursion still visits every child, hole or not, so islands inside holes are judged too.
		if (node.IsHole == false) { // extracting all holes branches - they also haven't to be fill.
			// if this branch contains enemies - counting it, else creating hole
				if (ContainsEnemies (node) == false) {
					ProcessAcids(node);
					createHole (node);
					excludeList.Add (node);
				} else
				enemyPartCount += 1;
			}
		foreach (ClipperLib.PolyNode child in node.Childs) {
			processResultNode (child, excludeList, ref enemyPartCount);
				}
	}

	//cutting polygons
	private void excludeHoles(ClipperLib.PolyTree result, List<ClipperLib.PolyNode> excludeList){
		processExcludeLevel (result, excludeList);
		// Node numbering is rebuilt after the structural changes made by processExcludeLevel.
		result.Renumber ();
	}
	/// <summary>
	/// Children are handled first. A removed node hands its outer children, and the children of its
	/// holes, to its parent, then detaches. It returns true so the caller steps its index back and
	/// reads the same slot again.
	/// </summary>
	private bool processExcludeLevel(ClipperLib.PolyNode node, List<ClipperLib.PolyNode> excludelist){
		if (node.ChildCount > 0) {
			int i = 0;
			do {
				ClipperLib.PolyNode curNode = node.Childs [i];
				if (processExcludeLevel (curNode, excludelist) == true){ //if curNode was excluded, indexes have changed
					i--;
					}
			i++;
				} while(i < node.Childs.Count);
		}
		if (excludelist.Contains (node) == true) {
			ClipperLib.PolyNode parent = node.Parent;
			foreach (ClipperLib.PolyNode curNode in node.Childs) {
				if (curNode.IsHole == true) {
					foreach (ClipperLib.PolyNode curChild in curNode.Childs) {
						parent.AddExtChild(curChild);
					}
				} else {
					parent.AddExtChild(curNode);
				}
			}
			parent.RemoveExtChild (node);
			node.ClearChilds ();
			excludelist.Remove (node);
			return true;
		} else
						return false;
		}

	private void createHole(ClipperLib.PolyNode node){
		List<ClipperLib.IntPoint> contour = node.Contour; 
		GameObject hole = holePool.GetItem();
		hole.SetActive(true);
		hole.transform.parent = holesFolder.transform;
		hole.transform.position = Vector3.zero;
		FieldController fc = hole.GetComponent<FieldController> ();
		PolygonCollider2D polyColl = hole.GetComponent<PolygonCollider2D> ();
		MeshFilter mf = hole.GetComponent<MeshFilter> ();
		Mesh mesh = mf.mesh;
		List<int> changedIndexes = new List<int>(20);


		if (node.ChildCount > 0) {
			// A region with holes is merged by clipContr.cutHoles into a single outline, and
			// changedIndexes collects the positions it altered.
			contour = clipContr.cutHoles(node, changedIndexes);
		} else {
			contour = node.Contour;
		}
		
		triangulator.Clear ();
			for (int i=0; i<contour.Count; i++) {
			ClipperLib.IntPoint curPt = contour[i];
			Vector3 defPos = new Vector3(ClipperController.getRounded(curPt.X), ClipperController.getRounded(curPt.Y), holeZPosition);
			if(changedIndexes.Contains(i)==true){
				// Points at changed indexes are shifted by 0.001 in x only while triangulating;
				// the loops below take the shift back off, assuming the triangulator keeps the
				// order in which points were added.
				defPos.x += 0.001f;
			}
			triangulator.AddPoint(defPos);
				}
        
		int pointsCount = triangulator.getPointsCount ();
		Vector2[] pointsContour = new Vector2[pointsCount];
		for (int i=0; i<pointsCount; i++) {
			Vector2 curPos = triangulator.getPointAt(i);
			if(changedIndexes.Contains(i)==true){
				curPos.x -= 0.001f;
			}
			pointsContour[i].Set(curPos.x,curPos.y);
		}
		polyColl.points = pointsContour;
		polyColl.isTrigger = true;
		hole.tag = "Filler";
		hole.layer = 16;
		// setting vertices
		Vector3[] vertices = new Vector3[pointsCount];
		for (int i=0; i<pointsCount; i++) {
			Vector2 curPos = triangulator.getPointAt(i);
			if(changedIndexes.Contains(i)==true){
				curPos.x -= 0.001f;
			}
				vertices [i].Set (curPos.x, curPos.y, holeZPosition);
			}
		mesh.vertices = vertices;
		// UVs are the same world coordinates as the outline points.
		mesh.uv = pointsContour;
		int[] triangles = triangulator.Triangulate ();
		// The hole's area is computed from the final triangles and added to filledSquare.
		fc.calcSquare (pointsContour, triangles); 
		man.filledSquare += fc.Square;
		mesh.triangles = triangles;
		mesh.colors = null;
    }

	/// <summary>
	/// Returns true when an active enemy lies inside the node's outline but not inside any of its
	/// direct hole children.
	/// </summary>
	private bool ContainsEnemies(ClipperLib.PolyNode node){
		for (int i = 0; i < _enemies.Length; i++) {
						if (_enemies [i].activeSelf == true) {
				Vector3 curEnemyPosition = _enemies [i].gameObject.transform.position; 
				bool holeContainEnemy = false;
								if (ContainsPoint (node, curEnemyPosition) == true) {
										foreach (ClipperLib.PolyNode child in node.Childs) {
												if (child.IsHole == true) {
														if (ContainsPoint (child, curEnemyPosition) == true) {
																holeContainEnemy = true;
																break;
														}
												}

										}
										if (holeContainEnemy == false)
												return true;
								}
						}
				}

		return false;
	}

	/// <summary>
	/// An acid inside the region but outside its direct holes is killed, judged by its
	/// initialPosition rather than its current transform.
	/// </summary>
	private void ProcessAcids(ClipperLib.PolyNode node){
		for (int i = 0; i < _acids.Length; i++) {
			Vector3 curAcidPosition = _acids[i].initialPosition; 
			bool holeContainsAcid = false;

			if (ContainsPoint (node, curAcidPosition) == true) {
				foreach (ClipperLib.PolyNode child in node.Childs) {
					if (child.IsHole == true) {
						if (ContainsPoint (child, curAcidPosition) == true) {
							holeContainsAcid = true;
							break;
						}
					}
					
				}

				if(holeContainsAcid == false){
				killAcid (_acids[i]);
			}
	
			}
			}
		}

	private void killAcid(AcidController acidContr){
		acidContr.kill ();
	}

	/// <summary>
	/// Counts horizontal edges that are at or below the point and whose x range (left, right]
	/// contains the point's x; an odd count means inside. Vertical and diagonal edges are ignored.
	/// For a 0..10 square, (5,5) crosses one edge and is inside, while (5,15) crosses two and is
	/// outside.
	/// </summary>
	private bool ContainsPoint(ClipperLib.PolyNode node, Vector3 position){ 
		ClipperLib.IntPoint point;
		point.X = ClipperController.getForClipper (position.x);
		point.Y = ClipperController.getForClipper (position.y);
		int insideCount = 0;
		int dy,leftX,rightX;

		List<ClipperLib.IntPoint> contour = node.Contour; 
		for (int i =0; i < contour.Count; i++) {
						int j = i + 1;
					if (j == contour.Count) {
						j = 0;
							}
					dy = (contour [j].Y - contour [i].Y);
					if (dy == 0) {
				if (contour [j].X < contour [i].X) {
							leftX = contour [j].X;
							rightX = contour [i].X;
						} else {
							leftX = contour [i].X;
							rightX = contour [j].X;
						}
					if (contour [i].Y <= point.Y && point.X > leftX && point.X <= rightX) {
							insideCount++;
						}
				}
				}
		if (insideCount % 2 != 0)
						return true;
				else
			return false;
		}
}
