/*
 * Cuts a square blast out of the playfield's path parts and hole polygons when this object
 * collides with a layer-12 collider. The collision snaps the blast center to a 0.1 grid. calculate
 * then gathers the overlapping colliders and hurts the player if the player overlaps the inner
 * square. It then lays new border path parts along the blast perimeter, and reshapes, splits or
 * removes each cut collider while summing the removed area. All geometry goes through the shared
 * ClipperController, whose prepare, add, set and execute calls run in a set order for each
 * operation. Replacement pieces come from object pools, and the removed area is subtracted from
 * the filled total on ObjectsManager.
 */
using UnityEngine;
using ClipperLib;
using System.Collections.Generic;

public class BomberController : MonoBehaviour {

    /// <summary>
    /// FieldController on this object, used here only to measure triangulated pieces through
    /// calcSquare and Square.
    /// </summary>
    FieldController calculator;
    public ObjectsManager man = null;

    public ObjectsPool pathPartPool;
    public Transform pathPartsParent;

    public ObjectsPool holePool;
    public Transform holePartsParent;

    /// <summary>
    /// Cached from ClipperController.theOne in Start; every clipping step in this class goes
    /// through this one instance.
    /// </summary>
    ClipperController clipperController;


    /// <summary>
    /// Scratch rectangle reused for collider bounds and for each perimeter strip, so its contents
    /// hold only until the next assignment.
    /// </summary>
    Rect tempRect;

    public enum BombShape {Square, Circle};
    public BombShape bombShape;

    public float size;

    /// <summary>
    /// Static, so shared by all bombers; each use begins with Clear.
    /// </summary>
    static Triangulator triangulator = new Triangulator();

    private Vector2 bombCenter;
    /// <summary>
    /// Half-extents of the blast square, so the blast is 2*size wide; size 1 gives a 2x2 square
    /// around the center.
    /// </summary>
    private Vector2 upperRightCorner;
    /// <summary>
    /// Half-extents inset by PathNode.colliderWidth, used for the player check, collider gathering
    /// and area measurement; the band between this square and the full one matches the width of the
    /// perimeter strips built in calculateNewBorder.
    /// </summary>
    private Vector2 upperRightCornerSmall;

    /// <summary>
    /// Area removed by the current blast; reset in calculate and accumulated by calculateBombed.
    /// </summary>
    private float bombedSquare = 0;

    /// <summary>
    /// Colliders with this tag are left out of every cut and do not count as something to bomb.
    /// </summary>
    static string initTag = "I";

    /// <summary>
    /// Static overlap buffer shared by all bombers; OverlapAreaNonAlloc fills at most its 50 slots,
    /// so any further colliders in the blast are ignored.
    /// </summary>
    static Collider2D[] result_colliders = null;
    /// <summary>
    /// One slot is enough because tryHitPlayer only needs to know whether any player collider
    /// overlaps.
    /// </summary>
    Collider2D[] playerHitResult;

	void Start () {
        // The scene objects are looked up by name, so objects with these names must exist when
        // this starts.
        man = GameObject.Find("ScriptContainer").GetComponent<ObjectsManager>();
        calculator = GetComponent<FieldController>();

        pathPartPool = GameObject.Find("PathPartsPool").GetComponent<ObjectsPool>();
        pathPartsParent = GameObject.Find("OrphanPathParts").transform;

        holePool = GameObject.Find("HolePartsPool").GetComponent<ObjectsPool>();
        holePartsParent = GameObject.Find("OrphanHoles").transform;

        clipperController = ClipperController.theOne;

        bombCenter = Vector2.zero;

        upperRightCorner = new Vector2(size, size);
        upperRightCornerSmall = upperRightCorner;
        // The inner corner shrinks by the collider width on both axes; with size 1 and a width of
        // 0.1 it would be (0.9, 0.9).
        upperRightCornerSmall.x -= PathNode.colliderWidth;
        upperRightCornerSmall.y -= PathNode.colliderWidth;

        tempRect = new Rect();

        playerHitResult = new Collider2D[1];

        // Only the first bomber to start allocates the buffer; later ones reuse it.
        if(result_colliders == null) {
            result_colliders = new Collider2D[50];
        }
    }

    void OnCollisionEnter2D(Collision2D coll) {

        if (coll.gameObject.layer != 12) return;

        bombCenter.x = transform.position.x;
        bombCenter.y = transform.position.y;
        // Rounds to one decimal: 3.47 becomes Round(34.7)/10 = 3.5.
        bombCenter.x = Mathf.Round(bombCenter.x*10)/10;
        bombCenter.y = Mathf.Round(bombCenter.y*10)/10;

        calculate();
    }

    void tryHitPlayer() {
        // Layer 9 is searched inside the inner square; any hit explodes the player and costs one
        // life.
        int count = Physics2D.OverlapAreaNonAlloc(bombCenter + upperRightCornerSmall, bombCenter - upperRightCornerSmall, playerHitResult, 1<<9);
        if(count > 0) {
            man.player.explode();
            man.player.decreaseLives(1);
        }
    }

    void calculate() {

        // Layer 12 colliders are handled as boxes and all others from layers 12 and 16 as polygons
        // in the steps below.
        int count = Physics2D.OverlapAreaNonAlloc(bombCenter + upperRightCornerSmall, bombCenter - upperRightCornerSmall, result_colliders, 1<<12 | 1<<16);
        int cuttableCount = 0;
        for (int i = 0; i < count; ++i) {
            Collider2D collider = result_colliders[i];
            if (!collider.tag.Equals(initTag)) cuttableCount++;
        }

        // A blast that touches nothing cuttable has no effect at all, not even on the player.
        if(cuttableCount == 0) return;

        tryHitPlayer();

        bombedSquare = 0;

        // The border must be built while the colliders still have their old shapes, because
        // calculateBombed then reshapes or destroys them. Parts spawned here are not in the
        // buffer, so they are not cut.
        calculateNewBorder(result_colliders, count);

        clipperController.prepareForReduceMerge();

        // calculateBombed adds each measured piece to the merge list opened by
        // prepareForReduceMerge.
        for(int i = 0; i < count; ++i) {
            Collider2D collider = result_colliders[i];
            if(!collider.tag.Equals(initTag)) {
                calculateBombed(collider);
            }
        }
        man.filledSquare -= bombedSquare;
        // The percentage keeps one decimal: filled 37.26 of 100 gives Round(372.6)/10 = 37.3.
        man.setFilledPercentage(Mathf.Round(1000*man.filledSquare/man.fullSquare)/10);

        clipperController.setInitialFromResult();
        clipperController.setBombAreaForMainFromMerge();
        clipperController.execute(false);
    }

    /// <summary>
    /// Collects every cuttable shape into one subject set, boxes as rectangles and the rest as
    /// polygons, then clips it against four strips of the blast edge.
    /// </summary>
    void calculateNewBorder(Collider2D [] colliders, int count) {

        int cuttableCount = 0;

        clipperController.prepareForBomber();

        for(int i = 0; i < count; ++i) {
            Collider2D collider = colliders[i];
            if(!collider.tag.Equals(initTag)) {
                cuttableCount++;
                if(collider.gameObject.layer == 12) {
                    PathNode.getColliderRect((BoxCollider2D)collider, ref tempRect);
                    clipperController.addObjectToList(tempRect);
                }
                else {
                    clipperController.addObjectToList((PolygonCollider2D)collider);
                }
            }
        }

        if(cuttableCount > 0) {

            // Strips are the top, right, bottom and left edges. With center (0,0), size 1 and
            // width 0.1, the top strip spans x -0.9..0.9 and y 0.9..1, and the right strip spans x
            // 0.9..1 and y -1..1.
            for (int j = 0; j < 4; j++) {

                // The subject is set again from the collected shapes before each strip.
                clipperController.setSubjectList();

                switch(j) {
                    case 0:
                        tempRect.xMin = bombCenter.x - upperRightCorner.x + PathNode.colliderWidth;
                        tempRect.xMax = bombCenter.x + upperRightCorner.x - PathNode.colliderWidth;
                        tempRect.yMax = bombCenter.y + upperRightCorner.y;
                        tempRect.yMin = bombCenter.y + upperRightCorner.y - PathNode.colliderWidth;
                        break;
                    case 1:
                        tempRect.xMin = bombCenter.x + upperRightCorner.x - PathNode.colliderWidth;
                        tempRect.xMax = bombCenter.x + upperRightCorner.x;
                        tempRect.yMin = bombCenter.y - upperRightCorner.y;
                        tempRect.yMax = bombCenter.y + upperRightCorner.y;
                        break;
                    case 2:
                        tempRect.xMin = bombCenter.x - upperRightCorner.x + PathNode.colliderWidth;
                        tempRect.xMax = bombCenter.x + upperRightCorner.x - PathNode.colliderWidth;
                        tempRect.yMin = bombCenter.y - upperRightCorner.y;
                        tempRect.yMax = bombCenter.y - upperRightCorner.y + PathNode.colliderWidth;
                        break;
                    case 3:
                        tempRect.xMin = bombCenter.x - upperRightCorner.x + PathNode.colliderWidth;
                        tempRect.xMax = bombCenter.x - upperRightCorner.x;
                        tempRect.yMin = bombCenter.y - upperRightCorner.y;
                        tempRect.yMax = bombCenter.y + upperRightCorner.y;
                        break;
                }

                clipperController.setBombPerimeterPart(tempRect);

                // Each top-level piece that the Reduce action returns for a strip becomes a new
                // pooled path part.
                if (clipperController.executeBombAction(ClipperController.BombAction.Reduce)) {
                    PolyTree bomber_result = clipperController.getBomberResult();
                    for(int i = 0; i < bomber_result.ChildCount; i++) {
                        addPathPart(bomber_result.Childs[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs two passes on one collider. Reduce against the inner square measures the bombed area,
    /// then Intersect against the full square decides what is left of the collider.
    /// </summary>
    void calculateBombed(Collider2D _collider) {

        clipperController.prepareForBomber();

        if(_collider.gameObject.layer == 12) {
            PathNode.getColliderRect((BoxCollider2D)_collider, ref tempRect);
            clipperController.addObjectToList(tempRect);
        }
        else {
            clipperController.addObjectToList((PolygonCollider2D)_collider);
        }

        clipperController.setSubjectList();
        clipperController.setBombArea(bombCenter + upperRightCornerSmall, bombCenter - upperRightCornerSmall);

        PolyTree bomber_result;

        // Each returned piece is added to the merge list, converted from IntPoint with getRounded,
        // triangulated and measured, and its area is added to bombedSquare.
        if (clipperController.executeBombAction(ClipperController.BombAction.Reduce)) {

            bomber_result = clipperController.getBomberResult();

            List<PolyNode> pieces = bomber_result.Childs;

            for(int i = 0; i < pieces.Count; i++) {
                List<IntPoint> contour = pieces[i].Contour;
                clipperController.addMergePiece(contour);

                Vector2[] path = new Vector2[contour.Count];
                triangulator.Clear();
                for(int j = 0; j < contour.Count; j++) {
                    IntPoint intPoint = contour[j];
                    path[j] = new Vector2(
                        ClipperController.getRounded(intPoint.X),
                        ClipperController.getRounded(intPoint.Y)
                        );
                    triangulator.AddPoint(path[j]);
                }

                int[] triangles = triangulator.Triangulate ();
                calculator.calcSquare (path, triangles);
                bombedSquare += calculator.Square;;
            }
        }

        clipperController.setSubjectList();
        // The second pass uses the full square, so the outcome depends on the piece count: none
        // removes the collider, one reshapes it and more split it.
        clipperController.setBombArea(bombCenter + upperRightCorner, bombCenter - upperRightCorner);

        if (clipperController.executeBombAction(ClipperController.BombAction.Intersect)) {

            bomber_result = clipperController.getBomberResult();

            if(bomber_result.ChildCount == 0) {
                Transform parent = null;
                TwinRef twinRef = null;
                if(_collider.gameObject.layer == 12) {
                    twinRef = _collider.gameObject.GetComponent<TwinRef>();
                    // A path part with no node belongs to a pooled parent that is returned below;
                    // otherwise its twin is destroyed here and the collider's object further down.
                    if(twinRef.node == null) {
                        parent = twinRef.transform.parent;
                    }
                    else {
                        Destroy(twinRef.twinCollider.gameObject);
                    }
                }

                if(parent != null) {
                    // reconfigurePathPart with newly set only ever rotates to 90 and never back,
                    // so pooled parts must return with z rotation 0 or a later horizontal piece
                    // would come out vertical.
                    Quaternion rot = _collider.transform.rotation;

                    Vector3 eulerAngles = rot.eulerAngles;
                    eulerAngles.z = 0;
                    rot.eulerAngles = eulerAngles;

                    _collider.transform.rotation = rot;
                    twinRef.transform.rotation = rot;

                    pathPartPool.ReturnItem(parent.gameObject);
                }
                else {
                    Destroy(_collider.gameObject);
                }
            }
            else if(bomber_result.ChildCount > 1) {
                if(_collider.gameObject.layer == 12) {
                    splitPathPart((BoxCollider2D)_collider, bomber_result);
                }
                else {
                    splitHole((PolygonCollider2D)_collider, bomber_result);
                }
            }
            else {
                if(_collider.gameObject.layer == 12) {
                    reconfigurePathPart((BoxCollider2D)_collider, bomber_result.Childs[0], false);
                }
                else {
                    reconfigureHole((PolygonCollider2D)_collider, bomber_result.Childs[0]);
                }
            }
        }
    }

    void splitPathPart(BoxCollider2D _collider, PolyTree bomber_result) {
        // The first piece reuses the existing collider and each further piece gets a fresh pooled
        // object.
        reconfigurePathPart(_collider, bomber_result.Childs[0], false);
        for (int i = 1; i < bomber_result.ChildCount; i++) {
            addPathPart(bomber_result.Childs[i]);
        }
    }

    void splitHole(PolygonCollider2D _collider, PolyTree bomber_result) {
        reconfigureHole(_collider, bomber_result.Childs[0]);
        for (int i = 1; i < bomber_result.ChildCount; i++) {
            addHole(bomber_result.Childs[i]);
        }
    }


    /// <summary>
    /// Fits a thin box to the piece's axis-aligned bounds: the center becomes the position, the
    /// long side the x scale and colliderWidth the y scale.
    /// </summary>
    void reconfigurePathPart(BoxCollider2D _collider, PolyNode piece, bool newly) {




        float x_value, y_value;

        List<IntPoint> contour = piece.Contour;

        IntPoint intPoint = contour[0];
        x_value = ClipperController.getRounded(intPoint.X);
        y_value = ClipperController.getRounded(intPoint.Y);

        Vector2 max = new Vector2(x_value, y_value);
        Vector2 min = new Vector2(x_value, y_value);

        Vector2 extent = Vector2.zero;

        // The bounds for points (1,2), (3,2), (3,2.1) and (1,2.1) are min (1,2) and max (3,2.1),
        // so extent is (2,0.1).
        for (int j = 1; j < contour.Count; j++) {
            intPoint = contour[j];
            x_value = ClipperController.getRounded(intPoint.X);
            y_value = ClipperController.getRounded(intPoint.Y);
            if (x_value > max.x) max.x = x_value;
            if (x_value < min.x) min.x = x_value;

            if (y_value > max.y) max.y = y_value;
            if (y_value < min.y) min.y = y_value;
        }



        extent = max - min;

        bool isVertical = false;
        Quaternion rot = _collider.transform.rotation;

        Vector3 eulerAngles = rot.eulerAngles;

        // New parts take their orientation from the extents, and a taller-than-wide piece is
        // turned 90 degrees.
        if(newly) {

            if (Mathf.Abs(extent.y) > Mathf.Abs(extent.x)) {
                isVertical = true;
                eulerAngles.z = 90;
                rot.eulerAngles = eulerAngles;

                _collider.transform.rotation = rot;
            }
        }
        else {
            // Existing parts keep their rotation: 90/180 = 0.5 is not whole, so the part is
            // vertical, while 0 or 180 gives a whole number, so it is horizontal.
            float angleZ = eulerAngles.z / 180;
            if (Mathf.Abs(Mathf.Round(angleZ) - angleZ) > 0.00001f) isVertical = true;

        }



        _collider.transform.position = (max + min) * 0.5f;

        Vector3 scale = _collider.transform.localScale;
        // A vertical extent of (0.1, 2) with rotation 90 gives scale.x = 2, since local x then
        // runs along world y.
        scale.x = isVertical ? extent.y : extent.x;
        scale.y = PathNode.colliderWidth;
        _collider.transform.localScale = scale;

        // The twin collider copies the position, scale and rotation so both stay aligned.
        TwinRef twinRef = _collider.gameObject.GetComponent<TwinRef>();

        BoxCollider2D twinCollider = twinRef.twinCollider;
        twinCollider.transform.position = _collider.transform.position;
        twinCollider.transform.localScale = _collider.transform.localScale;
        twinCollider.transform.rotation = _collider.transform.rotation;

        
    }

    /// <summary>
    /// Rebuilds a hole's polygon collider and mesh from one piece.
    /// </summary>
    void reconfigureHole(PolygonCollider2D _collider, PolyNode piece) {

        triangulator.Clear();

        Mesh mesh = _collider.GetComponent<MeshFilter>().mesh;
        mesh.Clear();

        List<IntPoint> contour;

        List<int> cutHoleIndices = new List<int>(20);
        if(piece.ChildCount > 0) {
            // When the piece has inner holes, cutHoles returns a single contour and records in
            // cutHoleIndices the positions of the seam points.
            contour = clipperController.cutHoles(piece, cutHoleIndices);
        }
        else {
            contour = piece.Contour;
        }

        for (int i = 0; i < contour.Count; i++) {
            IntPoint intPoint = contour[i];
            Vector3 vector = new Vector3(
                        ClipperController.getRounded(intPoint.X),
                        ClipperController.getRounded(intPoint.Y),
                        0.1f
                        );
            // Seam points reach the triangulator shifted 0.001 in x, and the shift is taken off
            // again when the points are read back for the collider and the mesh.
            if(cutHoleIndices.Contains(i)) {
                vector.x += 0.001f;
            }

            triangulator.AddPoint(vector);
        }


        int pointsCount = triangulator.getPointsCount();
        Vector2[] points = new Vector2[pointsCount];

        for(int i = 0; i < pointsCount; i++) {
            Vector2 point = triangulator.getPointAt(i);
            if(cutHoleIndices.Contains(i)) {
                point.x -= 0.001f;
            }
            points[i].Set(point.x, point.y);
        }
        _collider.points = points;

        Vector3[] vertices = new Vector3[pointsCount];
        for(int i=0; i<pointsCount; i++) {
            Vector2 point = triangulator.getPointAt(i);
            if(cutHoleIndices.Contains(i)) {
                point.x -= 0.001f;
            }
            vertices[i].Set(point.x, point.y, 0.1f);
        }

        mesh.vertices = vertices;
        // The UVs are the points' own positions.
        mesh.uv = points;

        int[] indices = triangulator.Triangulate();
        mesh.triangles = indices;

        mesh.colors = null;
    }

    void addPathPart(PolyNode piece) {
        GameObject part = pathPartPool.GetItem();
        part.SetActive(true);
        part.transform.parent = pathPartsParent;
        part.transform.position = Vector3.zero;
        // newly is true here, so orientation comes from the piece's extents; the box collider sits
        // on the child named "PP 1".
        reconfigurePathPart((BoxCollider2D)part.transform.FindChild("PP 1").collider2D, piece, true);
    }

    void addHole(PolyNode piece) {
        GameObject part = holePool.GetItem();
        part.SetActive(true);
        part.transform.parent = holePartsParent;
        part.transform.position = Vector3.zero;
        reconfigureHole((PolygonCollider2D)part.collider2D, piece);
    }
}
