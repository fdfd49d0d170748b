/*
 * Wraps the Clipper polygon library for several separate jobs on integer coordinates, scaled 1000
 * to one from world units. A main clipper combines subjects and clip areas into clip_result by
 * difference or union. Two merge clippers keep running unions of rectangles or pieces, which
 * callers later add to the main clipper as clip areas. A bomber clipper subtracts or intersects
 * object outlines with bomb areas into bomber_result. cutHoles turns an outline with child holes
 * into one point list by bridging each hole up to the nearest horizontal edge above it. All
 * clippers and results persist between calls, so callers reset them with the prepare and Clear
 * methods before building each new operation.
 */
using System;

using UnityEngine;
using System.Collections.Generic;
using ClipperLib;
using Path = System.Collections.Generic.List<ClipperLib.IntPoint>;
using Paths = System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>>;


public class ClipperController {
   
    public static int ID=0;
    /// <summary>
    /// Main clipper: paths added through the exclude, bomb-area and AddPath methods stay in it
    /// until Clear or setInitialFromResult empties it, and execute writes its output into
    /// clip_result.
    /// </summary>
    private Clipper clipper;
    /// <summary>
    /// Holds the running union kept in merge_result. addExcludeCirclePath and addExcludePath also
    /// clear it and use it as scratch, which leaves merge_result intact because addCutPathPart
    /// re-adds merge_result after its own Clear.
    /// </summary>
    private Clipper mergeClipper;

    /// <summary>
    /// Reused tree: each execute overwrites it, and setInitialFromResult feeds it back in as the
    /// next subject.
    /// </summary>
    public PolyTree clip_result;
    /// <summary>
    /// Running union of node rectangles built by addCutPathPart; 200 is only the starting capacity.
    /// </summary>
    private Paths merge_result;


    /// <summary>
    /// BOMB!!
    /// </summary>


    private Clipper bomberMergeClipper;
    /// <summary>
    /// Running union built by addMergePiece and read by setBombAreaForMainFromMerge.
    /// </summary>
    private Paths bomber_merge_result;
    private Clipper bomberClipper;
    private PolyTree bomber_result;
    /// <summary>
    /// Subject outlines gathered by addObjectToList; they reach bomberClipper only when
    /// setSubjectList runs.
    /// </summary>
    private Paths subjectList;

    /// <summary>
    /// Single shared instance created with the type, so every caller using it shares all the
    /// clipper state below.
    /// </summary>
    public static ClipperController theOne = new ClipperController();

    /// <summary>
    /// Mining Dict
    /// </summary>
    private Dictionary<int, List<PointDescription>> upperPnts;
    /// <summary>
    /// Horizontal edges keyed by their Y. Each entry holds an ascending X span and the index of the
    /// edge's start point in the list cutHoles is building. upperPnts groups holes by the Y of
    /// their top point.
    /// </summary>
    private Dictionary<int, List<EdgeDescription>> edgeDict;
    /// <summary>
    /// Ascending copy of edgeDict's keys, needed by findClosestUpper to scan rows upward.
    /// </summary>
    private List<int> edgeDictKeys;


    public ClipperController()
    {
        clipper = new Clipper(2);
        mergeClipper = new Clipper(2);
        bomberClipper = new Clipper(2);
        bomberMergeClipper = new Clipper(2);
        clip_result = new PolyTree();
        merge_result = new Paths(200);
        bomber_merge_result = new Paths(1);

        bomber_result = new PolyTree();

        subjectList = new Paths(5);

        // Leaves the merge and bomber state exactly as the prepare methods leave it before later
        // cycles.
        prepareForCut();
        prepareForBomber();

        upperPnts = new Dictionary<int, List<PointDescription>>();
        edgeDict = new Dictionary<int, List<EdgeDescription>>();
        edgeDictKeys = new List<int>();

    }

    /// <summary>
    /// oldMethods
    /// </summary>

    public void prepareForCut()
    {
        // Must run before a sequence of addCutPathPart calls; otherwise the new rectangles are
        // unioned with the previous sequence's result.
        mergeClipper.Clear(); 
        merge_result.Clear();
    }

    public void prepareForBomber()
    {
        bomberClipper.Clear();
        bomber_result.Clear();
        subjectList.Clear();
    }

    public void prepareForReduceMerge()
    {
        bomberMergeClipper.Clear();
        bomber_merge_result.Clear();
    }

    public void addMergePiece(Path currentPoly)
    {
        // Unions the previous result (as subject) with one new polygon (as clip).
        // prepareForReduceMerge has to run before the first piece of a new sequence.
        bomberMergeClipper.AddPaths(bomber_merge_result, PolyType.ptSubject, true);
        bomberMergeClipper.AddPath(currentPoly, PolyType.ptClip, true);
        // The previous union is already held by the clipper, so the list can be emptied to receive
        // the new union.
        bomber_merge_result.Clear();
        bomberMergeClipper.Execute(ClipType.ctUnion, bomber_merge_result, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
    }


    /// <summary>
    /// Adds the node's world rectangle to the running union in merge_result. A node without
    /// pathCollider leaves merge_result unchanged.
    /// </summary>
    public void addCutPathPart(PathNode node)
    {
        mergeClipper.Clear();
        List<IntPoint> currentPoly = new List<IntPoint>();
        
        if (node.pathCollider != null)
        {
            Rect colRect = node.getWorldRect();

            // Corners are scaled by getForClipper; for example an xMin of 1.2346 becomes 1235.
            currentPoly.Add(new IntPoint(getForClipper(colRect.xMin), getForClipper(colRect.yMin)));
            currentPoly.Add(new IntPoint(getForClipper(colRect.xMax), getForClipper(colRect.yMin)));
            currentPoly.Add(new IntPoint(getForClipper(colRect.xMax), getForClipper(colRect.yMax)));
            currentPoly.Add(new IntPoint(getForClipper(colRect.xMin), getForClipper(colRect.yMax)));

            mergeClipper.AddPaths(merge_result, PolyType.ptSubject, true);
            mergeClipper.AddPath(currentPoly, PolyType.ptClip, true);
            merge_result.Clear();
            mergeClipper.Execute(ClipType.ctUnion, merge_result, 
                PolyFillType.pftNonZero, PolyFillType.pftNonZero);
        }
        
    }

    /// <summary>
    /// Resets only the main clipper and its result; the merge and bomber state stay as they are.
    /// </summary>
    public void Clear()
    {
        clip_result.Clear();
        clipper.Clear();
    }

    /// <summary>
    /// Loads the previous clip_result back as subjects, so the next execute applies new clip areas
    /// to the shape produced last time.
    /// </summary>
    public void setInitialFromResult()
    {
        clipper.Clear();
        addInitialFromNode(clip_result);
    }

    public void LogTree(PolyTree tree)
    {
        LogNode(tree, 0);
    }

    /// <summary>
    /// Each nesting level is printed four spaces deeper. The PolyTree root has an empty contour, so
    /// its line is blank.
    /// </summary>
    public void LogNode(PolyNode node, int indent)
    {
        LogResult(node.Contour, indent);

        for (int iChild = 0; iChild < node.ChildCount; iChild++)
        {
            LogNode(node.Childs[iChild], indent + 4);
        }

    }

    /// <summary>
    /// Adds every contour at every depth as a subject. Holes in Clipper output run opposite to
    /// their outer contour, so under non-zero fill their area keeps winding zero and stays open.
    /// </summary>
    public void addInitialFromNode(PolyNode node)
    {
        clipper.AddPath(node.Contour, PolyType.ptSubject, true);

        if (node.ChildCount > 0)
        {
            foreach (PolyNode child in node.Childs)
            {
                addInitialFromNode(child);
            }
        }
    }

    /// <summary>
    /// Unions the rectangles of every step-th node from startFrom and adds the union to the main
    /// clipper as clip areas. Example: startFrom 1, step 3, length 8 visits nodes 1, 4 and 7. step
    /// must be positive for i to advance.
    /// </summary>
    public void addExcludeCirclePath(PathOfNodes pathToAdd, int startFrom, int step)
    {
        mergeClipper.Clear();
        PathNode pathStep = pathToAdd.begin;
        List<IntPoint> operationArea;

        // Walks the linked list to the first node to visit.
        for (int j = 0; j < startFrom; j++)
        {
            pathStep = pathStep.nextNode;
        }

        for(int i = startFrom; i < pathToAdd.length; i+=step)
        {
            operationArea = new List<IntPoint>();
            
            

            if (pathStep.pathCollider != null)
            {
                Rect toEx = pathStep.getWorldRect();

                operationArea.Add(new IntPoint(getForClipper(toEx.xMin), getForClipper(toEx.yMin)));
                operationArea.Add(new IntPoint(getForClipper(toEx.xMax), getForClipper(toEx.yMin)));
                operationArea.Add(new IntPoint(getForClipper(toEx.xMax), getForClipper(toEx.yMax)));
                operationArea.Add(new IntPoint(getForClipper(toEx.xMin), getForClipper(toEx.yMax)));

                mergeClipper.AddPath(operationArea, PolyType.ptSubject, true);

            }
            // Moves step links on after every visited index, including the last one.
            for (int j = 0; j < step; j++ )
            {
                pathStep = pathStep.nextNode;
            }
        }

        Paths mergedAreaToExclude = new Paths();

        mergeClipper.Execute(ClipType.ctUnion, mergedAreaToExclude, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

        // Added as clip, so a following execute(true) cuts these areas out of the subjects.
        clipper.AddPaths(mergedAreaToExclude, PolyType.ptClip, true);
    }

    /// <summary>
    /// Adds each node rectangle to the main clipper as its own clip path. Overlaps need no merging
    /// here, because non-zero fill counts overlapping clip areas once.
    /// </summary>
    public void addExcludePath(PathOfNodes pathToAdd)
    {
        mergeClipper.Clear();
        PathNode pathStep = pathToAdd.begin;
        for (int i = 0; i < pathToAdd.length; i++)
        {
            List<IntPoint> operationArea = new List<IntPoint>();

            if (pathStep.pathCollider != null)
            {
                Rect toEx = pathStep.getWorldRect();

                operationArea.Add(new IntPoint(getForClipper(toEx.xMin), getForClipper(toEx.yMin)));
                operationArea.Add(new IntPoint(getForClipper(toEx.xMax), getForClipper(toEx.yMin)));
                operationArea.Add(new IntPoint(getForClipper(toEx.xMax), getForClipper(toEx.yMax)));
                operationArea.Add(new IntPoint(getForClipper(toEx.xMin), getForClipper(toEx.yMax)));

                clipper.AddPath(operationArea, PolyType.ptClip, true);

            }
            pathStep = pathStep.nextNode;
        }
    }

    /// <summary>
    /// The caller picks the role: as ptClip, execute(true) subtracts the merged area; as ptSubject,
    /// it becomes part of the shape.
    /// </summary>
    public void setExcludeMergedPath(PolyType type)
    {
        clipper.AddPaths(merge_result, type, true);
    }

    public void AddPath(Path path, PolyType type)
    {
        clipper.AddPath(path, type, true);
    }

    /// <summary>
    /// true runs a difference and false a union. Both write into clip_result and return Clipper's
    /// success flag.
    /// </summary>
    public bool execute(bool difference)
    {
        bool result = false;
        if (difference)
            result = clipper.Execute(ClipType.ctDifference, clip_result, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
        else
            result = clipper.Execute(ClipType.ctUnion, clip_result, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
        return result;
    }

     public PolyTree getResult()
    {

        return clip_result;
    }
 
    /// <summary>
    /// Scales world units by 1000 and rounds to the nearest integer: 2.5 becomes 2500, so the
    /// resolution is 0.001 units.
    /// </summary>
    public static int getForClipper(float value)
    {
        return Mathf.RoundToInt(value * 1000);
    }
    
    /// <summary>
    /// Converts a clipper integer back to world units, snapped to the nearest 0.005. Example: 1237
    /// → 247.4 → 247 → 123.5 → 1.235.
    /// </summary>
    public static float getRounded(int clipperValue)
    {
        float result = clipperValue/5f;
        result = Mathf.Round(result) /2;
        result /= 100;
        return result;
    }


    /// <summary>
    /// division by holes method
    /// </summary>

    public List<IntPoint> cutHoles(PolyNode node, List<int> pointsToMove)   
    {

        // Builds one point list from the outline and its holes. The outline's horizontal edges and
        // each hole's top point are recorded first; the outline points are then copied into
        // result, and every hole is spliced in at the edge found above its top point. pointsToMove
        // collects the result indices of the bridge points.
        List<IntPoint> result = new List<IntPoint>();
        createDictionaryAndUpperPnts(node, node.Childs);
        setResult(node, result);

        List<int> sortedValues = new List<int>();

        foreach(int i in upperPnts.Keys)
        {
            sortedValues.Add(i);
        }

        sortedValues.Sort();

        // Works from the highest top-point Y downward. A spliced hole adds its horizontal edges to
        // edgeDict, so holes below it can bridge to those edges.
        for (int ii = sortedValues.Count-1; ii >= 0; ii--)
        {
            int currentIndex = sortedValues[ii];

            List<PointDescription> pnts = upperPnts[currentIndex];

            foreach (PointDescription descr in pnts)
            {

                raycastLastUp(descr.node, descr.ind, result, pointsToMove);
                // addEdgeToEdgeDict appends new Y keys at the end of the list, and
                // findClosestUpper relies on ascending order, so the keys are re-sorted after each
                // hole.
                edgeDictKeys.Sort();
            }

        }
        checkAddPointsToMove(result, pointsToMove);
        return result;
    }

    /// <summary>
    /// For each pair of equal points where neither index is listed yet, adds the earlier index to
    /// pointsToMove. Example: points 3 and 9 both at (10,20) add 3. The pair check makes this
    /// quadratic in the point count.
    /// </summary>
    private void checkAddPointsToMove(List<IntPoint> result, List<int> pointsToMove)
    {
        int X;
        int Y;

        for (int i = 0; i < result.Count - 1; i++)
        {
            if (pointsToMove.Contains(i))
                continue;

            X = result[i].X;
            Y = result[i].Y;

            for (int j = i + 1; j < result.Count; j++)
            {
                if (pointsToMove.Contains(j))
                    continue;

                IntPoint pntj = result[j];
                if (pntj.X == X && pntj.Y == Y)
                {
                    pointsToMove.Add(i);
                    break;
                }
            }
        }
    }

    public void LogResult(List<IntPoint> result)
    {
        string log = string.Empty;

        for (int i = 0; i < result.Count; i++)
        {
            log = log + "[" + result[i].X + ":" + result[i].Y + "] ";

        }

        Debug.Log("RESULT : " + log);
    }

    /// <summary>
    /// Same output as the single-argument overload, prefixed by indent spaces.
    /// </summary>
    public void LogResult(List<IntPoint> result, int indent)
    {
        string indentStr = string.Empty;
        for (int i = 0; i < indent; i++)
        {
            indentStr += " ";
        }

        string log = string.Empty;

        for (int i = 0; i < result.Count; i++)
        {
            log = log + "[" + result[i].X + ":" + result[i].Y + "] ";

        }

        Debug.Log(indentStr + log);
    }

    private void LogDict()
    {
        string outResult = string.Empty;
        foreach (int i in edgeDict.Keys)
        {
            outResult += "{" + i + "}: ";
            List<EdgeDescription> result = edgeDict[i];
            foreach (EdgeDescription descr in result)
            {
                outResult += "[" + descr.ind + "] " + descr.fromX + ":" + descr.toX + " ";
            }

            outResult += " ";
        }

        Debug.Log(outResult);
    }

    /// <summary>
    /// Rebuilds the sorted key list from scratch; called after the outline's edges are registered.
    /// </summary>
    private void CreateEdgeDictKeys()
    {
        edgeDictKeys.Clear();
        foreach (int i in edgeDict.Keys)
        {
            edgeDictKeys.Add(i);
        }
        edgeDictKeys.Sort();
    }

    /// <summary>
    /// Only the outline's edges go into edgeDict here. Holes are scanned just for their top point
    /// and enter edgeDict as they are spliced. Holes sharing a top Y keep their child order.
    /// </summary>
    private void createDictionaryAndUpperPnts(PolyNode contour, List<PolyNode> childs)
    {
        edgeDict.Clear();

        addToDictionary(edgeDict, contour, false);

        CreateEdgeDictKeys();

        upperPnts.Clear();
        foreach (PolyNode child in childs)
        {
            int pointFromHoleUp = addToDictionary(edgeDict, child, true);

            List<PointDescription> descrList;
            if (upperPnts.ContainsKey(child.Contour[pointFromHoleUp].Y))
            {
                descrList = upperPnts[child.Contour[pointFromHoleUp].Y];
            }
            else
            {
                descrList = new List<PointDescription>();
                upperPnts.Add(child.Contour[pointFromHoleUp].Y, descrList);
            }

            PointDescription aNewElem = new PointDescription();
            aNewElem.node = child;
            aNewElem.ind = pointFromHoleUp;

            descrList.Add(aNewElem);
        }
    }

    /// <summary>
    /// Treats the contour's edges as alternating horizontal and vertical, starting from whether
    /// edge 0→1 is horizontal. The contour needs at least two points. Returns the start index of
    /// the highest horizontal edge; on ties the first one found is kept. Example:
    /// (0,0),(10,0),(10,10),(0,10) records Y 0 span 0..10 with ind 0, and Y 10 span 0..10 with ind
    /// 2, then returns 2.
    /// </summary>
    private int addToDictionary(Dictionary<int, List<EdgeDescription>> edgeDict, PolyNode node, bool onlyGetUpper)
    {
        List<IntPoint> contour = node.Contour;
        int contourInd = 0;
        int upperPointY = int.MinValue;
        int iFrom = 0, iTo = 1;

        bool horizEdge = false;
        
        if (contour[iFrom].Y == contour[iTo].Y)
        {
            horizEdge = true;
        }


        for (iFrom = 0; iFrom < contour.Count; iFrom++)
        {
            if (horizEdge)
            {
                iTo = iFrom+1;
                
                // The last point's edge wraps back to point 0.
                if (iTo>=contour.Count) {
                    iTo = 0;
                }
                
                if (!onlyGetUpper)
                {
                    EdgeDescription newEdge = new EdgeDescription();
        
                    // Spans are always stored low X first, whatever direction the edge runs.
                    if (contour[iFrom].X <= contour[iTo].X)
                    {
                        newEdge.fromX = contour[iFrom].X;
                        newEdge.toX = contour[iTo].X;
                    }
                    else
                    {
                        newEdge.fromX = contour[iTo].X;
                        newEdge.toX = contour[iFrom].X;
                    }
        
                    newEdge.ind = iFrom;

                    List<EdgeDescription> resultList;
                    if (edgeDict.ContainsKey(contour[iFrom].Y))
                    {
                        resultList = edgeDict[contour[iFrom].Y];
                    }
                    else {
                        resultList = new List<EdgeDescription>();
                        edgeDict.Add(contour[iFrom].Y, resultList);
                    }

                    resultList.Add(newEdge);
                }

                if (upperPointY < contour[iFrom].Y)
                {
                    upperPointY = contour[iFrom].Y;
                    contourInd = iFrom;
                }
                
            }
            // Flips on every point, so the edge from the next point is treated as the other kind.
            horizEdge = !horizEdge;
        }
        return contourInd;
    }

    /// <summary>
    /// Finds the edge directly above the hole's top point and splices the hole into result at that
    /// edge.
    /// </summary>
    private void raycastLastUp(PolyNode hole, int pntIndex, List<IntPoint> result, List<int> pointsToMove)
    {
        EdgeDescription closestEdge = findClosestUpper(hole.Contour[pntIndex]);
        addToResultingPolygon(hole, pntIndex, closestEdge, result, pointsToMove);
    }

    /// <summary>
    /// Picks the splice point by where the top point's X lies on the edge. Strictly inside the
    /// span, the edge is split at that X. Equal to the low end, the splice index is two past the
    /// edge start. Otherwise the edge start itself is used and recorded in pointsToMove.
    /// Renumbering must come before the insert, while edge indices still match the unchanged list.
    /// </summary>
    private void addToResultingPolygon(PolyNode hole, int inIndex, EdgeDescription inDescr, List<IntPoint> result, List<int> pointsToMove)
    {
        IntPoint current = hole.Contour[inIndex];

        int addPointFromEdge = inDescr.ind;
        bool splitted = false;
        if (inDescr.fromX != current.X && inDescr.toX != current.X)
        {
            addPointFromEdge = splitEdge(result, inDescr.ind, current.X, pointsToMove);
            splitted = true;
        }
        else if (current.X == inDescr.fromX)
        {
            addPointFromEdge += 2;
        }
        else
        {
            pointsToMove.Add(addPointFromEdge);
        }


        renumberDictionary(result, addPointFromEdge, splitted, hole.Contour.Count, pointsToMove);
        mergeHoleAtPoint(result, hole, addPointFromEdge, inIndex);
    }

    /// <summary>
    /// Inserts every hole point once, starting with atPointHole and wrapping round. They go right
    /// after atPoint, or at atPoint itself when the edge ending there is vertical. The 1st, 3rd and
    /// later inserted points start the hole's horizontal edges, and those edges are recorded with
    /// their new result index.
    /// </summary>
    private void mergeHoleAtPoint(List<IntPoint> result, PolyNode childHole, int atPoint, int atPointHole)
    {
        List<IntPoint> contourHole = childHole.Contour;

        int currentIndexOuter = atPoint;
        int currentIndexInner = atPointHole;

        int prevIndex = atPoint - 1;
        if (prevIndex < 0)
        {
            prevIndex = result.Count - 1;
        }

        bool bVertical = isVerticalEdge(result, prevIndex, currentIndexOuter);

        if (bVertical)
        {
            currentIndexOuter--;
        }

        bool bFirst = true;
        do
        {
            currentIndexOuter++;
            result.Insert(currentIndexOuter, new IntPoint(contourHole[currentIndexInner].X, contourHole[currentIndexInner].Y));

            if (bFirst)
            {
                int iNext = currentIndexInner + 1;
                if (iNext >= contourHole.Count)
                {
                    iNext = 0;
                }
                addEdgeToEdgeDict(contourHole[currentIndexInner].Y, contourHole[currentIndexInner].X, contourHole[iNext].X, currentIndexOuter);

            }
            
            bFirst = !bFirst;

            currentIndexInner++;
            if (currentIndexInner >= contourHole.Count)
            {
                currentIndexInner = 0;
            }
            

        } while (currentIndexInner != atPointHole);


    }

    /// <summary>
    /// Registers a spliced hole edge. A new Y row is also appended to edgeDictKeys, which cutHoles
    /// then re-sorts.
    /// </summary>
    private void addEdgeToEdgeDict(int Y, int XStart, int XEnd, int contourInd)
    {
        
        List<EdgeDescription> resultList;
        if (edgeDict.ContainsKey(Y))
        {
            resultList = edgeDict[Y];
        }
        else
        {
            resultList = new List<EdgeDescription>();
            edgeDict.Add(Y, resultList);
            edgeDictKeys.Add(Y);
        }

        EdgeDescription newEdge = new EdgeDescription();

        newEdge.ind = contourInd;
                        
        newEdge.fromX = (XEnd >= XStart) ? XStart : XEnd;
        newEdge.toX = (XEnd >= XStart) ? XEnd : XStart;

        resultList.Add(newEdge);


    }

    private bool isVerticalEdge( List<IntPoint> contour, int startIndex, int endIndex)
    {
        if (contour[startIndex].X == contour[endIndex].X)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shifts every recorded edge at or after the splice index by the number of points about to be
    /// inserted: the hole size, plus 2 when an edge was split. A split edge's entry is divided so
    /// that each half keeps the correct start index.
    /// </summary>
    private void renumberDictionary(List<IntPoint> result, int renumberFromIndex, bool splitted, int addedHolePoints, List<int> pointsToMove)
    {

        int holePointsToInc = (splitted) ? addedHolePoints + 2 : addedHolePoints;
        foreach (List<EdgeDescription> values in edgeDict.Values)
        {
            foreach (EdgeDescription edge in values)
            {
                if (edge.ind >= renumberFromIndex)
                {
                    edge.ind += holePointsToInc;
                }
            }
        }

        if (splitted)
        {
            EdgeDescription dictElem = null;

            IntPoint newPoint = result[renumberFromIndex];
            // The split points take the split edge's Y, so the edge's row is found under the new
            // point's Y.
            List<EdgeDescription> valueList = edgeDict[newPoint.Y];

            for (int i = 0; i < valueList.Count; i++)
            {
                dictElem = valueList[i];
                // Example: an edge starting at index 4 runs from X 10 to X 0, is split at X 6, and
                // a four-point hole goes in. The kept entry (ind 4) now spans 6..10. The new entry
                // (ind 4+6=10) spans 0..6, and 10 is where the second split point ends up.
                if (dictElem.ind == renumberFromIndex - 1) /// previous index is the splitted edge
                {
                    int tempFromX;
                    int tempToX;
                    int tempOrigToX;
                    int tempInd;

                    tempFromX = dictElem.fromX;
                    tempToX = newPoint.X;
                    tempOrigToX = dictElem.toX;
                    tempInd = dictElem.ind;

                    // first part of the splitted edge (included in value list)
                    dictElem.fromX = tempToX;
                    dictElem.toX = tempOrigToX;

                    //  second part of the splitted edge (new)
                    dictElem = new EdgeDescription();
                    dictElem.ind = tempInd + holePointsToInc;
                    dictElem.fromX = tempFromX;
                    dictElem.toX = tempToX;

                    valueList.Add(dictElem);



                    break;

                }
            }
        }

        
        for (int i = 0; i < pointsToMove.Count; i++)
        {
            int pointIndex = pointsToMove[i];
            // A split point exactly at renumberFromIndex stays where it is, as the hole goes in
            // after it; a contact point there has the hole inserted before it and moves too.
            if (pointIndex > renumberFromIndex || (pointIndex == renumberFromIndex && !splitted))
            {
                pointsToMove[i] = pointIndex + holePointsToInc;
            }
        }
    }

    /// <summary>
    /// Inserts two equal points at Xcoord on the edge starting at index. Together they become the
    /// way in and the way out between the outline and the hole. Only the first of them is recorded
    /// in pointsToMove.
    /// </summary>
    private int splitEdge(List<IntPoint> result, int index, int Xcoord, List<int> pointsToMove)
    {
        int newIndex = index + 1;

        IntPoint referencedPoint = result[index];

        // Both copies take the edge start's Y. Example: index 4 gives points at 5 and 6, and 5 is
        // recorded and returned.
        result.Insert(newIndex, new IntPoint(Xcoord, referencedPoint.Y));
        result.Insert(newIndex + 1, new IntPoint(Xcoord, referencedPoint.Y));

        pointsToMove.Add(newIndex);
        return newIndex;
    }

    /// <summary>
    /// Starts result as a copy of the outline's points; holes are then inserted into it.
    /// </summary>
    private void setResult(PolyNode initial, List<IntPoint> result)
    {
        List<IntPoint> contour = initial.Contour;
        for (int i = 0; i < contour.Count; i++)
        {
            result.Add(contour[i]);
        }
    }

    /// <summary>
    /// Starts at the first row strictly above the point and checks rows upward. Within a row, edges
    /// are checked in list order, and the first whose span includes X (ends inclusive) is returned.
    /// Example: point (6,30) with keys 0, 50, 80 starts at 50, where a span 0..10 matches.
    /// </summary>
    private EdgeDescription findClosestUpper(IntPoint pnt)
    {

        int index = 0;

        for (int i = 0; i < edgeDictKeys.Count; i++)
        {
            if (edgeDictKeys[i] > pnt.Y)
            {
                index = i;
                break;
            }
        }

        List<EdgeDescription> values;
        for (int i = index; i < edgeDictKeys.Count; i++)
        {
            values = edgeDict[edgeDictKeys[i]];
            foreach (EdgeDescription descr in values)
            {
                if (pnt.X >= descr.fromX && pnt.X <= descr.toX)
                {
                    return descr;
                }
            }
        }

        // not found? - outside polygon?
        return null;
    }
    

    /// <summary>
    /// A hole and the index of its top point within its own contour.
    /// </summary>
    private class PointDescription
    {
        public PolyNode node;
        public int ind;
    }

    /// <summary>
    /// A class, so renumberDictionary can change entries in place while iterating over them;
    /// foreach cannot assign to the fields of a struct element.
    /// </summary>
    private class EdgeDescription
    {
        public int fromX;
        public int toX;
        public int ind;
    }

    /// <summary>
    /// Getting result points to route mining rays
    /// </summary>


    private List<IntPoint> getPointsList(Vector2 upperRight, Vector2 lowerLeft)
    {
        // Corners go upper right, upper left, lower left, lower right: counter-clockwise with Y
        // pointing up.
        List<IntPoint> result = new List<IntPoint>();
        result.Add(new IntPoint(getForClipper(upperRight.x), getForClipper(upperRight.y)));
        result.Add(new IntPoint(getForClipper(lowerLeft.x), getForClipper(upperRight.y)));
        result.Add(new IntPoint(getForClipper(lowerLeft.x), getForClipper(lowerLeft.y)));
        result.Add(new IntPoint(getForClipper(upperRight.x), getForClipper(lowerLeft.y)));

        return result;
    }
    
    private List<IntPoint> getPointsList(Rect rect)
    {
        // Corners go min-min, max-min, max-max, min-max: also counter-clockwise with Y pointing
        // up.
        List<IntPoint> result = new List<IntPoint>();
        result.Add(new IntPoint(getForClipper(rect.xMin), getForClipper(rect.yMin)));
        result.Add(new IntPoint(getForClipper(rect.xMax), getForClipper(rect.yMin)));
        result.Add(new IntPoint(getForClipper(rect.xMax), getForClipper(rect.yMax)));
        result.Add(new IntPoint(getForClipper(rect.xMin), getForClipper(rect.yMax)));

        return result;
    }
    
    private List<IntPoint> getPointsList(PolygonCollider2D polygonCollider)
    {
        List<IntPoint> result = new List<IntPoint>();
        
        // Uses the points as the collider stores them, which Unity keeps in the collider's local
        // space; no transform is applied here.
        for (int i = 0; i < polygonCollider.points.Length; i++)
        {
            Vector2 point = polygonCollider.points[i];
            result.Add(new IntPoint(getForClipper(point.x), getForClipper(point.y)));
        }

        return result;
    }
    

    /// <summary>
    /// bomb it!
    /// </summary>
    
    public void setObjectToBomb(Rect rect)
    {
        // Adds the object straight to bomberClipper as a subject. setSubjectList clears the
        // clipper, so calling it afterwards would drop this object.
        bomberClipper.AddPath(getPointsList(rect), PolyType.ptSubject, true);
    }

    public void setObjectToBomb(PolygonCollider2D polygonCollider)
    {
        bomberClipper.AddPath(getPointsList(polygonCollider), PolyType.ptSubject, true);
    }

    public void addObjectToList(Rect rect)
    {
        // Only collects the outline; setSubjectList passes the collected outlines to the clipper.
        subjectList.Add(getPointsList(rect));

    }

    public void addObjectToList(PolygonCollider2D polygonCollider)
    {
        subjectList.Add(getPointsList(polygonCollider));
    }

    /// <summary>
    /// Clears bomberClipper before loading the list, so bomb areas and perimeter parts must be
    /// added after this call.
    /// </summary>
    public void setSubjectList()
    {
        bomberClipper.Clear();
        bomberClipper.AddPaths(subjectList, PolyType.ptSubject, true);
    }

    public void setBombAreaForMain(Vector2 upperRight, Vector2 lowerLeft)
    {
        // Adds the bomb rectangle to the main clipper, so the next execute(true) removes it from
        // the main shape.
        clipper.AddPath(getPointsList(upperRight, lowerLeft), PolyType.ptClip, true);

    }

    public void setBombAreaForMainFromMerge()
    {
        
        // Each path of the running union from addMergePiece goes into the main clipper as a clip
        // area.
        foreach(Path path in bomber_merge_result)
        {
            clipper.AddPath(path, PolyType.ptClip, true);
        }
    }

    public void setBombArea(Vector2 upperRight, Vector2 lowerLeft)
    {
        // Clip area for the bomber clipper; executeBombAction decides whether it is removed or
        // kept.
        bomberClipper.AddPath(getPointsList(upperRight, lowerLeft), PolyType.ptClip, true);
    }

    public void addFieldForPathDef(Rect rect)
    {

    }

    public void addFieldForPathDef(PolygonCollider2D _collider)
    {

    }

    public void setBombPerimeterPart(Rect rect)
    {
        // Same role as setBombArea, but taken from a Rect.
        bomberClipper.AddPath(getPointsList(rect), PolyType.ptClip, true);
    }

    /// <summary>
    /// Values for executeBombAction: Intersect cuts the clip areas out of the subjects, Reduce
    /// reduces the subjects to their overlap with the clip areas.
    /// </summary>
    public static class BombAction
    {
        public const int Intersect = 0;
        public const int Reduce = 1;
    }

    /// <summary>
    /// Intersect (0) subtracts the clip areas. Any other value keeps only the overlap.
    /// </summary>
    public bool executeBombAction(int type)
    {
        bool result = false;
        if (type == BombAction.Intersect)
            result = bomberClipper.Execute(ClipType.ctDifference, bomber_result, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
        else
            result = bomberClipper.Execute(ClipType.ctIntersection, bomber_result, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

        return result;
    }

    /// <summary>
    /// Always the same tree object: each executeBombAction overwrites it and prepareForBomber
    /// clears it, so callers should read it before either runs again.
    /// </summary>
    public PolyTree getBomberResult()
    {
        return bomber_result;
    }
}
