/*
 * Generates cover envelope objects along the outer edges of the baked NavMesh wherever walls on
 * the cover-generator physics layer stand beside them. Generate runs a fixed pipeline over static
 * lists: NavMesh triangles are reduced to outline edges, chained into closed loops, filtered by
 * path reachability from a start object, merged into longer straight segments, snapped onto nearby
 * wall faces by raycasts, and finally sliced into ducking and standing intervals by height probes.
 * Each stage reads the list the previous stage left in a static field, so the stages only work in
 * that order. SetParams supplies the envelope sizes and start object before Generate runs, and all
 * created objects are parented under one root that each run deletes and rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Holds no instances; all working data lives in static fields that each Generate call overwrites.
/// </summary>
public static class CCoverEnvelopesGen {
    
    // ------------------------------------------------------------------------
    private struct TNavMeshEdge {
        /// <summary>
        /// One directed outline segment; after loop building Vertex1 leads to Vertex2 in loop
        /// order, and Normal is the horizontal perpendicular -Cross(direction, up), so a direction
        /// of +X gives a Normal of -Z.
        /// </summary>
        public Vector3 Vertex1;
        public Vector3 Vertex2;
        public Vector3 Normal;
        /// <summary>
        /// Set only by AlignEdgesToObjects when both ends snapped to a wall; GenerateEnvelopes
        /// skips edges without it.
        /// </summary>
        public bool Aligned;
        /// <summary>
        /// True when the corner raycasts find the wall ending at this vertex;
        /// ProcessEnvelopeIntervals then puts a corner piece there.
        /// </summary>
        public bool StartVertexCorner;
        public bool EndVertexCorner;
    }

    // ------------------------------------------------------------------------
    private const float c_SampleLengthEpsilon   = 0.005f;
    /// <summary>
    /// Offset used by the corner tests to start rays just inside the segment ends and, doubled, to
    /// probe 0.2 beyond them.
    /// </summary>
    private const float c_AligningEpsilon       = 0.1f;
    /// <summary>
    /// Serves both as the sampling step along an edge in CorrectVertex and as the tolerance for an
    /// interval counting as touching a segment end in ProcessEnvelopeIntervals.
    /// </summary>
    private const float c_CornerEpsilon         = 0.05f;
    /// <summary>
    /// Spacing of the height probes in GetEnvelopeIntervals, so interval bounds fall on 0.1 steps
    /// from the start position.
    /// </summary>
    private const float c_SampleStep            = 0.1f;
    /// <summary>
    /// Half-width of the band in TestEdgesForSimplicity: outline vertices within 0.15 of a straight
    /// line may merge into one segment.
    /// </summary>
    private const float c_RefEdgeShift          = 0.15f;

    // ------------------------------------------------------------------------
    private static float s_CornerFindDistance = 0.2f;
    /// <summary>
    /// Reach of the rays toward the wall while measuring and squaring up in CorrectVertex.
    /// </summary>
    private static float s_AlignSampleDistance = 1.0f;
    /// <summary>
    /// Start step of the binary search in CorrectVertex and reach of the midpoint, side and floor
    /// probes.
    /// </summary>
    private static float s_SampleDistance = 0.5f;
    /// <summary>
    /// Every raycast and sphere check here is limited to this layer, so only geometry on it counts
    /// as wall or floor.
    /// </summary>
    private static uint s_SampleLayerMask = CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR);

    // ------------------------------------------------------------------------
    private static Transform        s_EnvelopesFolder = null;
    /// <summary>
    /// Raw pool of triangle edges; FindNavMeshEdgeLoops consumes it, leaving it empty.
    /// </summary>
    private static List<TNavMeshEdge>   s_NavMeshEdges = null;
    /// <summary>
    /// Closed loops of head-to-tail edges, trimmed afterwards by RemoveUnaccesibleEdges.
    /// </summary>
    private static List<List<TNavMeshEdge>> s_NavMeshEdgeLoops = null;
    /// <summary>
    /// Per-loop merged segments; AlignEdgesToObjects rewrites entries in place and
    /// GenerateEnvelopes reads the aligned ones.
    /// </summary>
    private static List<List<TNavMeshEdge>> s_NavMeshSegmentsSiplified = null;
    /// <summary>
    /// Width is both the minimum usable length of a stretch and the size of corner pieces and the
    /// envelope depth.
    /// </summary>
    private static float            s_EnvelopeWidth = 0.0f;
    private static float            s_EnvelopeNormalHeight = 0.0f;
    private static float            s_EnvelopeDuckHeight = 0.0f;
    private static GameObject       s_StartPosObject = null;
    /// <summary>
    /// Numbers the names of created envelopes; reset at the start of GenerateEnvelopes.
    /// </summary>
    private static int              s_EnvelopeCounter = 0;

    // ------------------------------------------------------------------------
    public static void SetParams(float envWidth, float normalHeight, float duckHeight, GameObject startPosObject) {
        // Only stores the values; nothing is computed until Generate reads them from these
        // statics.
        s_EnvelopeWidth = envWidth;
        s_EnvelopeNormalHeight = normalHeight;
        s_EnvelopeDuckHeight = duckHeight;
        s_StartPosObject = startPosObject;
    }

    // ------------------------------------------------------------------------
    public static void Generate () {
        // Each step fills the static list the next one reads, so this order is required; with a
        // null start object the removal step keeps every loop.
        Init();                         // Initialize resources
        FindNavMeshEdges();             // Get the data from the NavMesh
        FindNavMeshEdgeLoops();         // Group the data
        RemoveUnaccesibleEdges(s_StartPosObject); // Remove islands (distinct edges)
        SimplifyNavMeshEdges();         // Simplify edges infromation
        AlignEdgesToObjects();          // Align the edges to objects with special properties
        GenerateEnvelopes();            // Summon covering objects
    }

    // ------------------------------------------------------------------------
    private static void Init() {
        // Refreshes every CPhysicalLayers object in the scene before any raycast of the pipeline
        // runs.
        CPhysicalLayers[] PhysicalLayersObjects = Object.FindObjectsOfType(typeof(CPhysicalLayers)) as CPhysicalLayers[];
        foreach (CPhysicalLayers PhysicalLayersObject in PhysicalLayersObjects) {
            PhysicalLayersObject.UpdateLayers();
        }
        // Remove old data
        GameObject oldObject = GameObject.Find("_CoverEnvelopes");
        // Deleting the old root also removes envelopes and debug capsules from a prior run, since
        // both are parented under it.
        if(oldObject) {
            Object.DestroyImmediate(oldObject);
        }
        // Create new folder
        GameObject rootObject = new GameObject("_CoverEnvelopes");
        // Later steps parent all created objects to this transform.
        s_EnvelopesFolder = rootObject.transform;
    }

    // ------------------------------------------------------------------------
    private static void FindNavMeshEdges () {
        // Emits three edges per triangle from the NavMesh triangulation, then drops matching
        // pairs.
        s_NavMeshEdges = new List<TNavMeshEdge>();
        NavMeshTriangulation triangulation = NavMesh.CalculateTriangulation();
        // Indices come in triples; for triangle (a, b, c) the edges a-b, b-c and c-a are added.
        for ( int i = 0; i < triangulation.indices.Length; i += 3 ) {
            TNavMeshEdge edge;
            edge = new TNavMeshEdge();
            edge.Vertex1 = triangulation.vertices[triangulation.indices[i]];
            edge.Vertex2 = triangulation.vertices[triangulation.indices[i + 1]];
            s_NavMeshEdges.Add(edge);
            edge = new TNavMeshEdge();
            edge.Vertex1 = triangulation.vertices[triangulation.indices[i + 1]];
            edge.Vertex2 = triangulation.vertices[triangulation.indices[i + 2]];
            s_NavMeshEdges.Add(edge);
            edge = new TNavMeshEdge();
            edge.Vertex1 = triangulation.vertices[triangulation.indices[i + 2]];
            edge.Vertex2 = triangulation.vertices[triangulation.indices[i]];
            s_NavMeshEdges.Add(edge);
        }

        // Remove doubled edges
        for (int i = s_NavMeshEdges.Count - 1; i >= 0; i--) {
            // An edge shared by two triangles appears twice and both copies are removed, so for
            // two adjacent triangles the common side disappears and the outer sides stay.
            for (int j = 0; j < s_NavMeshEdges.Count; j++) {
                if (i == j) {
                    continue;
                }
                if (AreEdgesSame(s_NavMeshEdges[i], s_NavMeshEdges[j])) {
                    if (i > j) {
                        s_NavMeshEdges.RemoveAt(i);
                        s_NavMeshEdges.RemoveAt(j);
                        // Removing j below i shifts the next unvisited entry down by one more,
                        // which this extra decrement accounts for before the loop's own i--.
                        --i;
                    }
                    else {
                        s_NavMeshEdges.RemoveAt(j);
                        s_NavMeshEdges.RemoveAt(i);
                    }
                    break;
                }
            }
        }
    }

    // ------------------------------------------------------------------------
    private static bool AreEdgesSame(TNavMeshEdge edge1, TNavMeshEdge edge2) {
        // Matches edges regardless of direction, each endpoint within 0.001, so a-b equals b-a.
        bool e11e21 = (edge1.Vertex1 - edge2.Vertex1).magnitude < 0.001f;
        bool e12e22 = (edge1.Vertex2 - edge2.Vertex2).magnitude < 0.001f;
        bool e11e22 = (edge1.Vertex1 - edge2.Vertex2).magnitude < 0.001f;
        bool e12e21 = (edge1.Vertex2 - edge2.Vertex1).magnitude < 0.001f;

        return (e11e21 && e12e22) || (e11e22 && e12e21);
    }

    // ------------------------------------------------------------------------
    private static void DrawNavmeshEdges() {
        // Draws each remaining edge as a capsule via DrawEdge for inspecting the outline in the
        // scene.
        foreach (TNavMeshEdge edge in s_NavMeshEdges) {
            DrawEdge(edge.Vertex1, edge.Vertex2);
        }
    }

    // ------------------------------------------------------------------------
    private static void FindNavMeshEdgeLoops() {
        // Repeatedly takes the first pool edge and chains pool edges whose ends meet the current
        // tail, flipping an edge when its Vertex2 is the match, so edges in a loop run head to
        // tail in one direction.
        s_NavMeshEdgeLoops = new List<List<TNavMeshEdge>>();
        while (s_NavMeshEdges.Count > 0) {
            List<TNavMeshEdge> loop = new List<TNavMeshEdge>();
            // btw, normal
            TNavMeshEdge loopFirstEdge = s_NavMeshEdges[0];
            Vector3 loopFirstVertex = loopFirstEdge.Vertex1;
            Vector3 lastVertex = loopFirstEdge.Vertex2;
            // Normal is computed from the chained direction, so it stays on the same side of
            // travel for the whole loop.
            loopFirstEdge.Normal = -Vector3.Cross((loopFirstEdge.Vertex2 - loopFirstEdge.Vertex1).normalized, Vector3.up);
            s_NavMeshEdges.RemoveAt(0);
            loop.Add(loopFirstEdge);
            // Iterate while loop is not closed
            while ((lastVertex - loopFirstVertex).magnitude > 0.001f) {
                // If a full pass over the pool adds nothing, the chain is stuck and the inner loop
                // stops.
                int remainingEdges = s_NavMeshEdges.Count;
                for (int i = 0; i < s_NavMeshEdges.Count; ++i) {
                    TNavMeshEdge edge = s_NavMeshEdges[i];
                    if ((edge.Vertex1 - lastVertex).magnitude < 0.001f) {
                        // btw, normal
                        edge.Normal = -Vector3.Cross((edge.Vertex2 - edge.Vertex1).normalized, Vector3.up);
                        loop.Add(edge);
                        lastVertex = edge.Vertex2;
                        s_NavMeshEdges.RemoveAt(i);
                        break;
                    }
                    else if ((edge.Vertex2 - lastVertex).magnitude < 0.001f) {
                        // Swapping the ends makes this edge continue from lastVertex.
                        Vector3 temp = edge.Vertex1;
                        edge.Vertex1 = edge.Vertex2;
                        edge.Vertex2 = temp;
                        // btw, normal
                        edge.Normal = -Vector3.Cross((edge.Vertex2 - edge.Vertex1).normalized, Vector3.up);
                        loop.Add(edge);
                        lastVertex = edge.Vertex2;
                        s_NavMeshEdges.RemoveAt(i);
                        break;
                    }
                }
                if (s_NavMeshEdges.Count == remainingEdges) {
                    break;
                }
            }
            // Only chains that returned to their first vertex become loops; edges of an unclosed
            // chain were already taken from the pool and are dropped with it.
            if ((lastVertex - loopFirstVertex).magnitude <= 0.001f) {
                s_NavMeshEdgeLoops.Add(loop);
            }
        }
    }

    // ------------------------------------------------------------------------
    private static void DrawNavMeshEdgeLoops() {
        // Draws every loop edge as a capsule for inspection.
        for (int i = 0; i < s_NavMeshEdgeLoops.Count; ++i) {
            List<TNavMeshEdge> loop = s_NavMeshEdgeLoops[i];
            for (int j = 0; j < loop.Count; ++j) {
                DrawEdge(loop[j].Vertex1, loop[j].Vertex2);
            }
        }
    }

    // ------------------------------------------------------------------------
    private static void SimplifyNavMeshEdges() {
        // Walks each loop greedily: from startEdgeIndex the run grows while the intermediate
        // vertices stay inside the band tested by TestEdgesForSimplicity, wrapping around the loop
        // by modulo.
        s_NavMeshSegmentsSiplified = new List<List<TNavMeshEdge>>();
        foreach (List<TNavMeshEdge> edgesList in s_NavMeshEdgeLoops) {
            List<TNavMeshEdge> simplifiedSegments = new List<TNavMeshEdge>();
            int startEdgeIndex = 0;
            while (true) {
                int endEdgeIndex = startEdgeIndex;
                // The test fails at the first end index whose line leaves an earlier vertex
                // outside the band, so the segment covers startEdgeIndex through endEdgeIndex - 1;
                // when endEdgeIndex is 0 that is -1, which CreateSimplifiedEdge maps to the loop's
                // last edge.
                while(TestEdgesForSimplicity(edgesList, startEdgeIndex, endEdgeIndex)) {
                    endEdgeIndex = (endEdgeIndex + 1) % edgesList.Count;
                }
                // Create edge
                simplifiedSegments.Add(CreateSimplifiedEdge(edgesList, startEdgeIndex, endEdgeIndex - 1));
                // A smaller end index means the run wrapped past the loop end, which finishes the
                // loop; if it wrapped to a nonzero index, the last segment already spans edge 0,
                // where the first segment also began, so the first one is removed.
                if (endEdgeIndex < startEdgeIndex) {
                    if (endEdgeIndex != 0) {
                        simplifiedSegments.RemoveAt(0);
                    }
                    break;
                }
                // The next run starts at the edge that broke the band.
                startEdgeIndex = endEdgeIndex;
            }
            s_NavMeshSegmentsSiplified.Add(simplifiedSegments);
        }
    }

    // ------------------------------------------------------------------------
    private static bool TestEdgesForSimplicity(List<TNavMeshEdge> edgesList, int startIndex, int endIndex) {
        // Works in the XZ plane: takes the line from the start edge's Vertex1 to the end edge's
        // Vertex2 and two parallels shifted 0.15 to either side, then checks each intermediate end
        // vertex against them.
        if (startIndex == endIndex) {
            return true;
        }
        // Make shifted lines
        Vector2 v1 = new Vector2(edgesList[startIndex].Vertex1.x, edgesList[startIndex].Vertex1.z);
        Vector2 v2 = new Vector2(edgesList[endIndex].Vertex2.x, edgesList[endIndex].Vertex2.z);
        Vector2 normal = new Vector2(-(v2 - v1).y, (v2 - v1).x).normalized;
        Vector2 p1 = v1 + normal * c_RefEdgeShift;
        // c1 and c2 make n·x + c = 0 pass through p1 and p2 respectively.
        float c1 = -normal.x * p1.x - normal.y * p1.y;
        Vector2 p2 = v1 - normal * c_RefEdgeShift;
        float c2 = -normal.x * p2.x - normal.y * p2.y;
        // Stops before endIndex, so the end edge's own Vertex2, which lies on the line, is not
        // tested; with v1 (0,0) and v2 (2,0) the normal is (0,1), a vertex at (1,0.1) passes and
        // one at (1,0.2) fails.
        for (int i = startIndex; i != endIndex; i = (i + 1) % edgesList.Count) {
            Vector2 points2D = new Vector2(edgesList[i].Vertex2.x, edgesList[i].Vertex2.z);
            if (!TestPointBetweenLines(points2D, normal, c1, c2)) {
                return false;
            }
        }
        return true;
    }

    // ------------------------------------------------------------------------
    private static TNavMeshEdge CreateSimplifiedEdge(List<TNavMeshEdge> edgesList, int startIndex, int endIndex) {
        // A single-edge run returns the original edge with its Normal; a longer run becomes a new
        // edge from the first Vertex1 to the last Vertex2, with Normal recomputed and the flags
        // false.
        TNavMeshEdge edge = edgesList[startIndex];
        if (endIndex < 0) {
            endIndex = edgesList.Count - 1;
        }
        if (startIndex == endIndex) {
            return edge;
        }
        edge = new TNavMeshEdge();
        edge.Vertex1 = edgesList[startIndex].Vertex1;
        edge.Vertex2 = edgesList[endIndex].Vertex2;
        edge.Normal = -Vector3.Cross((edge.Vertex2 - edge.Vertex1).normalized, Vector3.up);
        return edge;
    }

    // ------------------------------------------------------------------------
    private static bool TestPointBetweenLines(Vector2 p, Vector2 n, float c1, float c2) {
        // With c1 from the +n line and c2 from the -n line, the point passes when n·p lies
        // strictly between the two offsets; a point exactly on either line fails.
        float testSign1 = n.x * p.x + n.y * p.y + c1;
        float testSign2 = n.x * p.x + n.y * p.y + c2;
        if (testSign1 < 0 && testSign2 > 0) {
            return true;
        }
        return false;
    }

    // ------------------------------------------------------------------------
    private static void DrawEdgesDebug(bool alignedOnly) {
        // Draws simplified segments, or only the aligned ones, via DrawEdge.
        foreach (List<TNavMeshEdge> list in s_NavMeshSegmentsSiplified) {
            foreach (TNavMeshEdge edge in list) {
                if (alignedOnly && !edge.Aligned) {
                    continue;
                }
                DrawEdge(edge.Vertex1, edge.Vertex2);
            }
        }
    }

    // ------------------------------------------------------------------------
    private static void AlignEdgesToObjects() {
        // Snaps each long enough simplified segment onto the wall beside it, marks it Aligned,
        // flags corners at its ends and drops its ends to the floor.
        RaycastHit hitInfo;
        for (int i = 0; i < s_NavMeshSegmentsSiplified.Count; ++i) {
            List<TNavMeshEdge> edgesList = s_NavMeshSegmentsSiplified[i];
            for (int j = 0; j < edgesList.Count; ++j) {
                TNavMeshEdge simplifiedEdge = edgesList[j];
                // A segment shorter than one envelope width cannot hold an envelope, so it stays
                // unaligned.
                if ((simplifiedEdge.Vertex2 - simplifiedEdge.Vertex1).magnitude < s_EnvelopeWidth) {
                    continue;
                }
                bool aligned;
                // SampleEdge searches toward -Normal, the wall side of the segment.
                TNavMeshEdge sampledEdge = SampleEdge(simplifiedEdge, out aligned);
                if (aligned) {
                    // Corners test
                    sampledEdge.Aligned = true;
                    Vector3 dir = (sampledEdge.Vertex2 - sampledEdge.Vertex1).normalized;
                    // Start corner: if a 0.2 ray from just inside the start back past it hits
                    // nothing, a 0.2 ray toward the wall from 0.2 beyond the start checks whether
                    // the wall continues; no hit there makes the start a corner.
                    if (!CTools.Raycast(sampledEdge.Vertex1 + c_AligningEpsilon * dir, -dir, out hitInfo, s_CornerFindDistance, s_SampleLayerMask)) {
                        sampledEdge.StartVertexCorner = !CTools.Raycast(sampledEdge.Vertex1 - 2.0f * c_AligningEpsilon * dir, -sampledEdge.Normal, out hitInfo, s_CornerFindDistance, s_SampleLayerMask);
                    }
                    // The same test mirrored for the end vertex.
                    if (!CTools.Raycast(sampledEdge.Vertex2 - c_AligningEpsilon * dir, dir, out hitInfo, s_CornerFindDistance, s_SampleLayerMask)) {
                        sampledEdge.EndVertexCorner = !CTools.Raycast(sampledEdge.Vertex2 + 2.0f * c_AligningEpsilon * dir, -sampledEdge.Normal, out hitInfo, s_CornerFindDistance, s_SampleLayerMask);
                    }
                    // Floor test
                    if (CTools.Raycast(simplifiedEdge.Vertex1, Vector3.down, out hitInfo, s_SampleDistance, s_SampleLayerMask)) {
                        // Floor rays start from the unsnapped vertices but only set the heights of
                        // the snapped ones, 0.01 above the hit.
                        sampledEdge.Vertex1.y = hitInfo.point.y + 0.01f;
                    }
                    if (CTools.Raycast(simplifiedEdge.Vertex2, Vector3.down, out hitInfo, s_SampleDistance, s_SampleLayerMask)) {
                        sampledEdge.Vertex2.y = hitInfo.point.y + 0.01f;
                    }
                    // TNavMeshEdge is a struct, so the changed copy must be written back into the
                    // list.
                    edgesList.RemoveAt(j);
                    edgesList.Insert(j, sampledEdge);
                }
            }
        }
    }

    // ------------------------------------------------------------------------
    private static TNavMeshEdge SampleEdge (TNavMeshEdge edge, out bool aligned) {
        // Corrects each end by searching along the edge toward the other end; the edge counts as
        // aligned only when both ends were corrected and the snapped length still fits one
        // envelope width.
        TNavMeshEdge outEdge = edge;
        Vector3 edgeDir = edge.Vertex2 - edge.Vertex1;
        bool correctedV1;
        // edgeDir is the full edge vector, not normalized, so CorrectVertex probes from the edge
        // midpoint and samples the whole length.
        outEdge.Vertex1 = CorrectVertex(edge.Vertex1, edgeDir, -edge.Normal, out correctedV1);
        bool correctedV2;
        outEdge.Vertex2 = CorrectVertex(edge.Vertex2, -edgeDir, -edge.Normal, out correctedV2);
        aligned = correctedV1 && correctedV2 && (outEdge.Vertex2 - outEdge.Vertex1).magnitude >= s_EnvelopeWidth;
        return outEdge;
    }

    // ------------------------------------------------------------------------
    private static Vector3 CorrectVertex(Vector3 v, Vector3 dir, Vector3 normal, out bool corrected) {
        // Moves v onto the wall face lying along normal, then finds how far out along the edge
        // that face stays square to normal.
        RaycastHit hitInfo;
        float sampleDistance = s_SampleDistance;
        Vector3 reference2 = v;
        float minDistance = float.MaxValue;
        Vector3 testDirection = dir.normalized;
        corrected = false;
        // See if we are not inside the wall, or boy are we? :)
        if (!CTools.Raycast(v + dir / 2.0f, normal, out hitInfo, s_SampleDistance, s_SampleLayerMask)) {
            // Reached when no wall lies within s_SampleDistance of the edge midpoint; v is
            // returned unchanged and uncorrected.
            return v;
        }
        // Test for obstacles
        for (float s = 0f; s <= dir.magnitude; s += c_CornerEpsilon) {
            // Samples the whole edge every 0.05 toward the wall and keeps the nearest hit, so the
            // vertex is pulled in only as far as the closest wall point.
            if (CTools.Raycast(v + s * testDirection, normal, out hitInfo, s_AlignSampleDistance, s_SampleLayerMask)) {
                if (hitInfo.distance < minDistance) {
                    minDistance = hitInfo.distance;
                }
            }
        }
        // Stops 0.01 short of that nearest hit.
        v = v + normal * (minDistance - 0.01f);
        // Test if we inside obstacle
        if (CTools.Raycast(v, -dir, out hitInfo, s_SampleDistance, s_SampleLayerMask)) {
            // A hit behind the vertex, against the edge direction within 0.5, means an obstacle
            // caps this end; the vertex is placed 0.01 in front of it and counted as corrected.
            sampleDistance = (hitInfo.point - v).magnitude;
            corrected = true;
            return hitInfo.point + testDirection * 0.01f;
        }
        // Binary search: a hit whose face is within about 5.7 degrees of facing the ray (dot at
        // least 0.995) is recorded and the next step goes outward against testDirection, otherwise
        // inward.
        Vector3 sample = v;
        // Starting at 0.5, the step halves to 0.25, 0.125 and on to about 0.004, giving seven
        // raycasts before it falls below c_SampleLengthEpsilon.
        while (sampleDistance > c_SampleLengthEpsilon) {
            bool raycast = CTools.Raycast(sample, normal, out hitInfo, s_AlignSampleDistance, s_SampleLayerMask);
            float dir2 = 1.0f;
            if (raycast) {
                float angle = Vector3.Dot(-normal, hitInfo.normal);
                if (angle >= 0.995f) {
                    corrected = true;
                    reference2 = sample;
                    dir2 = -1.0f;
                } else {
                    dir2 = 1.0f;
                }
            } else {
                dir2 = 1.0f;
            }
            sampleDistance = sampleDistance / 2.0f;
            sample = sample + testDirection * sampleDistance * dir2;
        }
        // reference2 began as the original v, so with no square hit the input vertex comes back,
        // moved 0.01 away from the wall side.
        return reference2 - 0.01f * normal;
    }

    // ------------------------------------------------------------------------
    private static void GenerateEnvelopes() {
        // For each aligned segment, finds stretches with geometry at duck height, then inside each
        // finds stretches also reaching normal height; those get standing envelopes, and gaps
        // between them get ducking envelopes when wider than a quarter of the envelope width.
        List<float> intervalsNormalHeight = new List<float>();
        List<float> intervalsDuckHeight = new List<float>();
        s_EnvelopeCounter = 0;
        foreach (List<TNavMeshEdge> edgesList in s_NavMeshSegmentsSiplified) {
            foreach (TNavMeshEdge edge in edgesList) {
                if (!edge.Aligned) {
                    continue;
                }
                intervalsNormalHeight.Clear();
                intervalsDuckHeight.Clear();
                Vector3 edgeBtw = (edge.Vertex2 - edge.Vertex1).normalized;
                // Intervals are flat start/end pairs in metres from Vertex1, hence the steps of 2.
                GetEnvelopeIntervals(edge, 0.0f, (edge.Vertex2 - edge.Vertex1).magnitude, s_EnvelopeDuckHeight, intervalsDuckHeight);
                // The sign of this value decides which end counts as left when
                // ProcessEnvelopeIntervals picks corner types.
                float cornerOrientation = Vector3.Cross(edgeBtw, edge.Normal).y;
                for (int i = 0; i < intervalsDuckHeight.Count; i += 2) {
                    intervalsNormalHeight.Clear();
                    // Standing stretches are searched only inside this duck stretch; with width
                    // 0.5, duck [0, 3] and normal [1, 2] yield duck [0, 1], stand [1, 2] and duck
                    // [2, 3], since each gap of 1 exceeds 0.125.
                    GetEnvelopeIntervals(edge, intervalsDuckHeight[i], intervalsDuckHeight[i + 1], s_EnvelopeNormalHeight, intervalsNormalHeight);
                    // Nothing reaches normal height, so the whole duck stretch becomes one ducking
                    // run.
                    if (intervalsNormalHeight.Count == 0) {
                        // NO INTERSECTIONS
                        ProcessEnvelopeIntervals(intervalsDuckHeight[i], intervalsDuckHeight[i + 1], edge, edgeBtw, cornerOrientation, true);
                    }
                    else {
                        // TEST FOR SMALL HOLES, LEFT EDGE
                        if (intervalsNormalHeight[0] - intervalsDuckHeight[i] > s_EnvelopeWidth / 4.0f) {
                            ProcessEnvelopeIntervals(intervalsDuckHeight[i], intervalsNormalHeight[0], edge, edgeBtw, cornerOrientation, true);
                        }
                        // TEST FOR SMALL HOLES, INNER EDGES
                        for (int j = 0; j < intervalsNormalHeight.Count; j += 2) {
                            // Gaps between standing stretches no wider than a quarter width get no
                            // envelope at all.
                            ProcessEnvelopeIntervals(intervalsNormalHeight[j], intervalsNormalHeight[j + 1], edge, edgeBtw, cornerOrientation, false);
                            if(j + 2 < intervalsNormalHeight.Count && intervalsNormalHeight[j + 2] - intervalsNormalHeight[j + 1] > s_EnvelopeWidth / 4.0f)  {
                                ProcessEnvelopeIntervals(intervalsNormalHeight[j + 1], intervalsNormalHeight[j + 2], edge, edgeBtw, cornerOrientation, true);
                            }
                        }
                        // TEST FOR SMALL HOLES, RIGHT EDGE
                        if (intervalsDuckHeight[i + 1] - intervalsNormalHeight[intervalsNormalHeight.Count - 1] > s_EnvelopeWidth / 4.0f) {
                            ProcessEnvelopeIntervals(intervalsNormalHeight[intervalsNormalHeight.Count - 1], intervalsDuckHeight[i + 1], edge, edgeBtw, cornerOrientation, true);
                        }
                    }
                }
            }
        }
    }

    // ------------------------------------------------------------------------
    private static void ProcessEnvelopeIntervals(float startValue, float endValue, TNavMeshEdge edge, Vector3 dir, float cornerOrientation, bool duck) {
        // Fills one interval with up to three linked envelopes: a corner piece at either end when
        // the interval touches a corner vertex, and a middle piece for the remaining length.
        float envelopeHeight;
        ECoverEnvelopeType cornerLeft;
        ECoverEnvelopeType middle;
        ECoverEnvelopeType cornerRight;
        bool leftCornerGreated = false;
        float edgeLength = (edge.Vertex2 - edge.Vertex1).magnitude;
        float middleEnvelopeLength = endValue - startValue;
        GameObject eLeftCorner = null;
        GameObject eMiddle = null;
        GameObject eRightCorner = null;
        if (duck) {
            envelopeHeight = s_EnvelopeDuckHeight;
            cornerLeft = ECoverEnvelopeType.CET_LEFTCORNER_DUCK;
            middle = ECoverEnvelopeType.CET_MIDDLE_DUCK;
            cornerRight = ECoverEnvelopeType.CET_RIGHTCORNER_DUCK;
        }
        else {
            envelopeHeight = s_EnvelopeNormalHeight;
            cornerLeft = ECoverEnvelopeType.CET_LEFTCORNER_STAND;
            middle = ECoverEnvelopeType.CET_MIDDLE_STAND;
            cornerRight = ECoverEnvelopeType.CET_RIGHTCORNER_STAND;
        }
        // Corner pieces are one envelope width long and centered half a width in from the vertex.
        if (startValue < c_CornerEpsilon && edge.StartVertexCorner) {
            ECoverEnvelopeType type;
            if (cornerOrientation < 0.0f) {
                type = cornerLeft;
            }
            else {
                type = cornerRight;
            }
            eLeftCorner = CreateEnvelope(edge.Vertex1 + dir * s_EnvelopeWidth / 2.0f, s_EnvelopeWidth, envelopeHeight, edge.Normal, dir, type);
            middleEnvelopeLength -= s_EnvelopeWidth;
            leftCornerGreated = true;
        }
        // An interval ending within 0.05 of the edge length counts as touching the end vertex.
        if (endValue > edgeLength - c_CornerEpsilon && edge.EndVertexCorner) {
            ECoverEnvelopeType type;
            if (cornerOrientation < 0.0f) {
                type = cornerRight;
            }
            else {
                type = cornerLeft;
            }
            eRightCorner = CreateEnvelope(edge.Vertex2 - dir * s_EnvelopeWidth / 2.0f, s_EnvelopeWidth, envelopeHeight, edge.Normal, dir, type);
            middleEnvelopeLength -= s_EnvelopeWidth;
        }
        // With width 0.5 on a 3 m edge with both corners and interval [0, 3], corners sit at 0.25
        // and 2.75 and the middle is 2 long centered at 1.5, covering 0.5 to 2.5; if the corners
        // use up the interval, no middle piece is made.
        if (middleEnvelopeLength > 0.0f) {
            Vector3 middleEPos = edge.Vertex1 + dir * startValue + dir * middleEnvelopeLength / 2.0f;
            if (leftCornerGreated) {
                middleEPos += dir * s_EnvelopeWidth;
            }
            eMiddle = CreateEnvelope(middleEPos, middleEnvelopeLength, envelopeHeight, edge.Normal, dir, middle);
        }
        // Setup ptrs
        if (eLeftCorner) {
            // The links form a left-middle-right chain; a piece not created leaves a null link.
            eLeftCorner.GetComponent<CCoverEnvelope>().m_NextEnvelope = eMiddle;
        }
        if (eRightCorner) {
            eRightCorner.GetComponent<CCoverEnvelope>().m_PrevEnvelope = eMiddle;
        }
        if (eMiddle) {
            eMiddle.GetComponent<CCoverEnvelope>().m_PrevEnvelope = eLeftCorner;
            eMiddle.GetComponent<CCoverEnvelope>().m_NextEnvelope = eRightCorner;
        }
    }

    // ------------------------------------------------------------------------
    private static void GetEnvelopeIntervals(TNavMeshEdge edge, float startPos, float endPos, float height, List<float> intervals) {
        // Walks from startPos to endPos in 0.1 steps, testing a 0.2 radius sphere at the given
        // height above the edge, and records stretches where the sphere overlaps geometry on the
        // sample layer; status starts true, so a stretch is taken to begin at startPos.
        bool status = true;    // true - free, false - occupied
        Vector3 edgeDir = edge.Vertex2 - edge.Vertex1;
        edgeDir.Normalize();
        // For a horizontal edge and normal this cross product is vertical; forcing y positive
        // makes height raise the probe.
        Vector3 edgeBtw = Vector3.Cross(edgeDir, edge.Normal);
        if (edgeBtw.y < 0.0f) {
            edgeBtw = -edgeBtw;
        }
        edgeBtw.Normalize();
        float lastPos = startPos;
        for(float pos = startPos + c_SampleStep; pos < endPos; pos += c_SampleStep) {
            Vector3 testPoint = edge.Vertex1 + edgeDir * pos + edgeBtw * height;
            bool newStatus = CTools.CheckSphere(testPoint, 0.2f, s_SampleLayerMask);
            // A stretch ends at the first probe that misses and is kept only if at least one width
            // long; with width 0.5, overlaps from the start and a first miss at 1.3 add [startPos,
            // 1.3].
            if (status && !newStatus) {
                if (pos - lastPos >= s_EnvelopeWidth) {
                    // add interval
                    intervals.Add(lastPos);
                    intervals.Add(pos);
                }
                status = false;
            }
            else if(!status && newStatus) {
                // A new stretch starts at the first probe that overlaps again.
                lastPos = pos;
                status = true;
            }
        }
        // A stretch still open at the end is closed at endPos.
        if (status && endPos - lastPos >= s_EnvelopeWidth) {
            // add interval
            intervals.Add(lastPos);
            intervals.Add(endPos);
        }
    }

    // ------------------------------------------------------------------------
    private static GameObject CreateEnvelope (Vector3 pos, float width, float height, Vector3 normal, Vector3 dir, ECoverEnvelopeType coverType) {
        // Instantiates the CoverEnvelope prefab from Resources, which must have the horizontal
        // plane as child 0 and the vertical plane as child 1.
        GameObject copy = Object.Instantiate(Resources.Load("Prefabs/Covering/CoverEnvelope")) as GameObject;
        Transform horizonCover = copy.transform.GetChild(0);
        Transform verticalCover = copy.transform.GetChild(1);
        // The horizontal plane spans width by s_EnvelopeWidth in front of the origin; the vertical
        // one spans width by height with its base at the origin.
        horizonCover.localScale = new Vector3(width, 1.0f, s_EnvelopeWidth);
        horizonCover.localPosition = new Vector3(0.0f, 0.0f, s_EnvelopeWidth / 2.0f);
        verticalCover.localScale = new Vector3(width, height, 1.0f);
        verticalCover.localPosition = new Vector3(0.0f, height / 2.0f, 0.0f);
        Vector3 cross = Vector3.Cross(dir, normal);
        if (cross.y < 0.0f) {
            cross = -cross;
        }
        // LookRotation turns local Z to normal, then up is rotated onto cross, which was forced to
        // point upward so the envelope is not turned over.
        copy.transform.localRotation = Quaternion.FromToRotation(Vector3.up, cross) * Quaternion.LookRotation(normal);
        copy.transform.position = pos;
        copy.transform.parent = s_EnvelopesFolder;
        // All three names share the counter value, which increases once per envelope.
        copy.name       = string.Format("CoverEnvelope_{0}", s_EnvelopeCounter);
        horizonCover.name = string.Format("HorizontalCoverPlane_{0}", s_EnvelopeCounter);
        verticalCover.name = string.Format("VerticalCoverPlane_{0}", s_EnvelopeCounter);
        CCoverEnvelope script = copy.GetComponent<CCoverEnvelope>();
        script.m_CoverType = coverType;
        ++s_EnvelopeCounter;
        return copy;
    }

    // ------------------------------------------------------------------------
    private static void RemoveUnaccesibleEdges(GameObject go) {
        // Keeps only loops whose first vertex has a complete NavMesh path from the start object's
        // position; a null object keeps all loops.
        if (go == null) {
            return;
        }
        NavMeshPath path = new NavMeshPath();
        Vector3 pos = go.transform.position;
        // Iterating downward lets RemoveAt run without skipping entries.
        for (int i = s_NavMeshEdgeLoops.Count - 1; i >= 0; i--) {
            TNavMeshEdge e = s_NavMeshEdgeLoops[i][0];
            NavMesh.CalculatePath(pos, e.Vertex1, 268435455, path);
            if (path.status != NavMeshPathStatus.PathComplete) {
                s_NavMeshEdgeLoops.RemoveAt(i);
            }
        }
    }

    // ------------------------------------------------------------------------
    private static void DrawEdge (Vector3 startVertex, Vector3 endVertex) {
        float length = (endVertex - startVertex).magnitude;
        // Unity's capsule primitive is 2 units tall, so a Y scale of half the length makes it span
        // the edge; it is centered at the midpoint and turned from up onto the edge direction.
        GameObject plane = GameObject.CreatePrimitive(PrimitiveType.Capsule);
        plane.transform.position = startVertex + (endVertex - startVertex) / 2.0f;
        plane.transform.localScale = new Vector3(0.1f, length / 2.0f, 0.1f);
        plane.transform.localRotation = Quaternion.FromToRotation(Vector3.up, endVertex - startVertex);
        plane.transform.parent = s_EnvelopesFolder;
    }
}
