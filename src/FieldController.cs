/*
 * Turns a closed path of nodes into a filled region. The node positions go through the Clipper
 * controller in two exclusion passes, the first result contour is triangulated, and its points
 * feed both the mesh and a PolygonCollider2D, while calcSquare stores the area rounded to
 * hundredths. UpdateFromPoints does the same output steps from a triangulator the caller has
 * already filled. getInstance builds a sibling object with the components these methods need. The
 * triangulator used by updateFromPath is static and shared, so it is cleared before each use.
 */
using System.Collections.Generic;
using UnityEngine;
using ClipperLib;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FieldController : MonoBehaviour
{

    static int last_id = 0;
    static Triangulator triangulator = new Triangulator();

    public bool hole;
    public bool acid;

    /// <summary>
    /// Read-only view of square, which calcSquare sets.
    /// </summary>
    public float Square { get{ return square; } }

    public int id;

    public PathOfNodes initialPath;

    ClipperController clipContr;
    public float square;

    bool initialized;

    public float zPosition = 0.2f;

    public void calcSquare(Vector2[] points, int[] triangles)
    {
        square = 0;
        // Expects index triples into points. A vertical edge (0,0)-(0,2) with apex (3,1) adds
        // 0.5*2*3 = 3. Edge (0,0)-(2,0) with apex (0,3) adds 0.5*|2*3 - 0*0| = 3.
        for (int t = 0; t < triangles.Length; t += 3)
        {
            int t1 = triangles[t], t2 = triangles[t + 1], t3 = triangles[t + 2];
            Vector2 p1, p2, p3;
            // When two indices are adjacent, those two points are taken as an edge and the third as
            // the apex. A vertical edge gives half its length times the apex offset along x; any
            // other edge gives half the cross product of the two sides.
            if (Mathf.Abs(t1 - t2) == 1)
            {
                p1 = points[t1];
                p2 = points[t2];
                p3 = points[t3];

                if ((p1.x - p2.x) == 0)
                {
                    square += (0.5f * (Mathf.Abs(p1.y - p2.y)) * (Mathf.Abs(p3.x - p1.x)));
                } else
                {
                    square += 0.5f * Mathf.Abs((p2.x - p1.x) * (p3.y - p1.y) - (p3.x - p1.x) * (p2.y - p1.y));
                }
            } else if (Mathf.Abs(t1 - t3) == 1)
            {
                p1 = points[t1];
                p2 = points[t3];
                p3 = points[t2];
                if ((p1.x - p2.x) == 0)
                {
                    square += (0.5f * (Mathf.Abs(p1.y - p2.y)) * (Mathf.Abs(p3.x - p1.x)));
                }
                else
                {
                    square += 0.5f * Mathf.Abs((p2.x - p1.x) * (p3.y - p1.y) - (p3.x - p1.x) * (p2.y - p1.y));
                }

            } else if (Mathf.Abs(t2 - t3) == 1)
            {
                p1 = points[t2];
                p2 = points[t3];
                p3 = points[t1];
                if ((p1.x - p2.x) == 0)
                {
                    square += (0.5f * (Mathf.Abs(p1.y - p2.y)) * (Mathf.Abs(p3.x - p1.x)));
                }
                else
                {
                    square += 0.5f * Mathf.Abs((p2.x - p1.x) * (p3.y - p1.y) - (p3.x - p1.x) * (p2.y - p1.y));
                }
            }
            else
            {
                // No two indices are adjacent here, so the area comes from the side lengths.
                square += calcTriangleSquare(points[t1], points[t2], points[t3]);
            }

        }

        // Rounds to hundredths, so 12.3456 becomes 12.35.
        square = Mathf.Round(square * 100) / 100;
    }

    /// <summary>
    /// Heron's formula. For sides 3, 4 and 5, p is 6 and the area is sqrt(6*3*2*1) = 6. Rounding
    /// can push the product slightly below zero for a flat triangle, which is taken as zero.
    /// </summary>
    private float calcTriangleSquare(Vector2 pnt1, Vector2 pnt2, Vector2 pnt3)
    {
        float a = (pnt1 - pnt2).magnitude;
        float b = (pnt2 - pnt3).magnitude;
        float c = (pnt3 - pnt1).magnitude;
        float p = (a + b + c) / 2.0f;
        return Mathf.Sqrt(Mathf.Max(0f, p * (p - a) * (p - b) * (p - c)));
    }

    // Use this for initialization
    void Start()
    {
        
        init();

    }

    /// <summary>
    /// Caches the Clipper controller singleton. updateFromPath needs it, so call init directly when
    /// building before Start has run; later calls do nothing.
    /// </summary>
    public void init()
    {
        if (initialized) return;

        clipContr = ClipperController.theOne;

        initialized = true;

    }

    public void updateFromPath()
    {
        if (initialPath == null) return;

        triangulator.Clear();


        // Clean mesh geometry
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();

        List<IntPoint> inputPts = new List<IntPoint>();

        clipContr.Clear();

        // Walks the path from last node to first, feeding Clipper the node world positions scaled
        // to its integer coordinates.
        for (int i = initialPath.length - 1; i >= 0; i--)              
        {
            
            PathNode curNode = initialPath[i];
            inputPts.Add(new IntPoint(ClipperController.getForClipper(curNode.transform.position.x), ClipperController.getForClipper(curNode.transform.position.y)));

        }

        clipContr.AddPath(inputPts, PolyType.ptSubject);
        
        clipContr.addExcludeCirclePath(initialPath, 0, 2);

        clipContr.execute(true);

        // The first pass's output becomes the new subject, so the second exclusion is applied to
        // the already-clipped shape.
        clipContr.setInitialFromResult();

        clipContr.addExcludeCirclePath(initialPath, 1, 2);

        clipContr.execute(true);
        
        // Only the first child polygon's contour is kept. The result must hold at least one, or
        // this index fails.
        List<IntPoint> resPolyg = clipContr.getResult().Childs[0].Contour;

        for (int i = 0; i < resPolyg.Count; i++)
        {
            IntPoint curPnt = resPolyg[i];
            Vector3 v = new Vector3(ClipperController.getRounded(curPnt.X), ClipperController.getRounded(curPnt.Y), zPosition);
            triangulator.AddPoint(v);
        }

        int vcount = triangulator.getPointsCount();

        PolygonCollider2D polyCol = GetComponent<PolygonCollider2D>();

        Vector2[] colVectors = new Vector2[vcount];

        for (int i = 0; i < vcount; i++)
        {
            Vector2 v = triangulator.getPointAt(i);
            colVectors[i].Set(v.x, v.y);
        }
        
        // The collider gets the same outline as the mesh.
        polyCol.points = colVectors;


        Vector3[] newVerts = new Vector3[vcount];
        for (int i = 0; i < vcount; i++)
        {
            Vector2 v = triangulator.getPointAt(i);
            newVerts[i].Set(v.x, v.y, zPosition);
        }


        mesh.vertices = newVerts;
        // UVs reuse the x, y coordinates directly.
        mesh.uv = colVectors;

        int[] triangles = triangulator.Triangulate();

        calcSquare(colVectors, triangles);

        // Vertices are assigned before triangles, since Unity rejects triangle indices past the
        // current vertex array.
        mesh.triangles = triangles;
        
        mesh.colors = null; 


    }

    public GameObject getInstance()
    {

        GameObject inst = new GameObject();

        FieldController fCont = inst.AddComponent<FieldController>();

        // Ids start at 1 and grow across every FieldController, giving unique names like "Filler
        // 3".
        fCont.id = ++last_id;

        inst.name = "Filler " + fCont.id;

        inst.transform.parent = transform.parent;

        // Placed at the world origin because its vertices are built from world positions of path
        // nodes.
        inst.transform.position = Vector3.zero;

        inst.AddComponent<MeshFilter>();



        Material mat = GetComponent<MeshRenderer>().material;

        MeshRenderer meshRenderer = inst.AddComponent<MeshRenderer>();

        meshRenderer.material = mat;

        PolygonCollider2D polyCol = inst.AddComponent<PolygonCollider2D>();

        polyCol.isTrigger = true;

        // Tag and layer follow this object's flags, not the new one's. A hole, or neither flag,
        // gives Filler on layer 11. Acid alone gives Acid on layer 8, and hole wins if both are
        // set.
        if (!hole && !acid)
        {
            inst.tag = "Filler";
            inst.layer = 11;
        }
        else if (hole)
        {
            inst.tag = "Filler";
            inst.layer = 11;
        } else
        {

            inst.tag = "Acid";
            inst.layer = 8;
        }


        return inst;
    }


    /// <summary>
    /// Unlike updateFromPath, this neither clears the given triangulator nor needs init. The
    /// parameter hides the static one.
    /// </summary>
    public void UpdateFromPoints(Triangulator triangulator)
    {
        int vcount = triangulator.getPointsCount();
        
        // Clean mesh geometry
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();

        PolygonCollider2D polyCol = GetComponent<PolygonCollider2D>();

        Vector2[] colVectors = new Vector2[vcount];

        for (int i = 0; i < vcount; i++)
        {
            Vector2 v = triangulator.getPointAt(i);
            colVectors[i].Set(v.x, v.y);
        }

        polyCol.points = colVectors;


        Vector3[] newVerts = new Vector3[vcount];
        for (int i = 0; i < vcount; i++)
        {
            Vector2 v = triangulator.getPointAt(i);
            newVerts[i].Set(v.x, v.y, zPosition);
        }


        mesh.vertices = newVerts;
        mesh.uv = colVectors;

        int[] triangles = triangulator.Triangulate();

        calcSquare(colVectors, triangles);

        mesh.triangles = triangles;

        mesh.colors = null;


    }


}
