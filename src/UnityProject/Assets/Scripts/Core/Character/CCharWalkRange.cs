using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>   Walking range of a CCharacter. Uses navmesh projection on a discrete grid of candidate nodes.
///             Using sampling, an approximation of the farthest points on the character can travel in the scene. </summary>
public partial class CCharWalkRange : MonoBehaviour
{
    /// <summary>
    /// Each grid cell holds at most this many samples at different heights, so two overlapping
    /// walkable levels fit in one planar cell. A third level there is dropped, because GetFreeZPos
    /// returns -1.
    /// </summary>
    private const int           c_MaxLevelsCount    = 2;
    /// <summary>
    /// Two samples count as the same level only when their heights differ by less than this. The
    /// flood fill and the border trace both use this rule.
    /// </summary>
    private const float         c_LevelHighThreshold= 0.6f;

    /// <summary>
    /// This is the grid spacing in world units. It is also the NavMesh.SamplePosition search radius
    /// and the vertical offset FindNavMeshHit tries on a miss.
    /// </summary>
    private const float         c_SampleStep        = 0.2f;

    private const int           c_SplineFragmentsCount  = 1;

    private const string        c_SplineMaterialName    = "Materials/WalkBorderOuter";
    private const string        c_WalkAreaGOName        = "WalkArea";
    // This value should match the one used on the material.
    private const float         c_MaterialAlpha         = (220.0f/255.0f);
    private const float         c_ShowHideTime          = 0.6f;

    /// <summary>
    /// The grid, queue and spline are static and shared by every character. Only one sampling can
    /// run at a time, and the grid keeps its size until ResetStaticVars clears this flag.
    /// </summary>
    private static bool         s_Inited        = false;
    /// <summary>
    /// Non-null from the start of ShowLocal until its fade-in ends. SampleNavMesh looks up its
    /// component through this field.
    /// </summary>
    private static CCharacter   s_SamplingCharacter = null;

    
    private CCharacter          m_CharacterOwner;
    private LineRenderer        m_Renderer;
    private bool                m_PrecomputeInterrupted;
    private static int          s_SampleGridWidth;
	/// <summary>
	/// Indexed [x][y][z]: x follows world right, y follows world forward, and z is the level slot
	/// within the cell.
	/// </summary>
	private static TSample[][][]     s_SampleGrid;
    private static CSplinePointList s_BorderSpline  = new CSplinePointList();
    private static Queue<TSearchNode>   s_SearchQueue   = new Queue<TSearchNode>();
    private static List<TSearchNode>    s_NodeAdjacents = new List<TSearchNode>( 4 );


    /// <summary>
    /// UNKNOWN is untouched this pass, FRESH is created but not yet queued, and OPEN is queued.
    /// CLOSED is an interior sample, and also a border point SaveSpline has already used. EDGE is a
    /// border sample.
    /// </summary>
    private enum ESampleState
    {
        UNKNOWN,
        FRESH,
        OPEN,
        CLOSED,
        EDGE
    }

    private struct TSample
    {
        public ESampleState State;
        public Vector3      Position; // y == navmesh position, no display height offset included.


        public TSample( ESampleState state )
        {
            State = state;
            Position = Vector3.zero;
        }


        public TSample( ESampleState state, Vector3 position )
        {
            State = state;
            Position = position;
        }
    }


    private struct TSamplePosition
    {
        public int x;
        public int y;
        public int z;


        public TSamplePosition( int x, int y )
        {
            this.x = x;
            this.y = y;
            this.z = 0;
        }


        public TSamplePosition( int x, int y, int z )
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// Some useful increments
        public static TSamplePosition IncrementZero        = new TSamplePosition(  0,  0, 0 );
        public static TSamplePosition IncrementLeft        = new TSamplePosition( -1,  0, 0 );
        public static TSamplePosition IncrementLeftUp      = new TSamplePosition( -1,  1, 0 );
        public static TSamplePosition IncrementUp          = new TSamplePosition(  0,  1, 0 );
        public static TSamplePosition IncrementRightUp     = new TSamplePosition(  1,  1, 0 );
        public static TSamplePosition IncrementRight       = new TSamplePosition(  1,  0, 0 );
        public static TSamplePosition IncrementRightDown   = new TSamplePosition(  1, -1, 0 );
        public static TSamplePosition IncrementDown        = new TSamplePosition(  0, -1, 0 );
        public static TSamplePosition IncrementLeftDown    = new TSamplePosition( -1, -1, 0 );

        /// <summary>
        /// Increments8 runs round the cell in a fixed circular order starting at Left, with Up at
        /// index 2. SaveSpline's index arithmetic depends on this order.
        /// </summary>
        public static TSamplePosition[] Increments4 = { IncrementLeft, IncrementUp, IncrementRight, IncrementDown };
        public static TSamplePosition[] Increments8 = { IncrementLeft, IncrementLeftUp, IncrementUp, IncrementRightUp, IncrementRight, IncrementRightDown, IncrementDown, IncrementLeftDown };
    }


    private struct TSearchNode
    {
        public TSamplePosition  SamplePosition; // Grid position
        public TSample          Sample;         // Contains worldspace position

        public TSearchNode( TSamplePosition samplePosition, TSample sample )
        {
            SamplePosition = samplePosition;
            Sample = sample;
        }
    }


    private class CSplinePointList : List< Vector3 >
    {
        public bool looped;
    }


    /// <summary>   Resets the static vars to allow for a new character selection (focus). </summary>
    public static void ResetStaticVars()
    { 
        s_Inited            = false; // Force re-computation of navmesh sampling for new char selection.
        s_SamplingCharacter = null;
    }


    /// <summary>   Shows this instance, starting the choregraphy of add-remove and recompute sampling as necessary. </summary>
    ///
    /// <param name="forChar">  The character owner for which to show. </param>
    public static void Show( CCharacter forChar )
    {
        CCharWalkRange walkRange = GetComponent( forChar );
        int AP = walkRange.m_CharacterOwner.GetCharDataComponent().GetCurrAP();

        // exception to avoid showing the spline when it doesn't need to
        if ( AP <= 0 )
        {
            return;
        }
        // Started by name so that StopCoroutine with the same string in Hide and KillPrecomputing
        // can stop it; the string overload only stops coroutines started by name.
        walkRange.StartCoroutine( "ShowLocal" );
    }


    /// <summary>   Hides this instance, starting the choregraphy of add-remove and cancel sampling as necessary. </summary>
    ///
    /// <param name="forChar">  The character owner for which to hide. </param>
    public static void Hide( CCharacter forChar )
    {
        CCharWalkRange walkRange = GetComponent( forChar );
        // A non-null sampling character means a show sequence has not finished. This component's
        // precompute is interrupted instead of just fading out.
        if ( s_SamplingCharacter != null )
        {
            walkRange.KillPrecomputing();
        }
        else
        {
            walkRange.StopCoroutine( "ShowRenderer" );
            walkRange.StartCoroutine( "HideRenderer" );
        }
    }


    /// <summary>
    /// Creates the WalkArea child with a hidden LineRenderer on first use, and finds it by name on
    /// later calls.
    /// </summary>
    private static CCharWalkRange GetComponent( CCharacter fromChar )
    {
        CCharWalkRange result;
        Transform child = fromChar.transform.FindChild( c_WalkAreaGOName );
        if ( !child )
        {
            GameObject go   = new GameObject( c_WalkAreaGOName );
            go.transform.position = fromChar.transform.position;
            // The tag has to exist in the project's tag list, or Unity raises an error on
            // assignment.
            go.tag          = c_WalkAreaGOName;
            go.transform.parent = fromChar.transform;
            LineRenderer lr = go.AddComponent< LineRenderer >();
            lr.SetWidth( 0.055f, 0.055f );
            lr.renderer.material = Resources.Load( c_SplineMaterialName, typeof( Material ) ) as Material;
            lr.enabled      = false;

            result          = go.AddComponent< CCharWalkRange >();
            result.m_CharacterOwner = fromChar;
            result.m_Renderer = lr;
        }
        else
        {
            result = child.GetComponent< CCharWalkRange >();
        }

        return result;
    }


    /// <summary>
    /// The first call sizes the grid from the largest far walk distance among active operators, so
    /// one grid serves every character. Later calls only reset states. Example: radius 5.1 gives 25
    /// steps, so width 50, made 51, with centre 25.
    /// </summary>
    private static TSamplePosition InitSampling()
    {
        if ( s_Inited )
        {
            // Only states are reset. A position is rewritten before its state leaves UNKNOWN.
            for ( int x=0; x<s_SampleGridWidth; ++x )
            {
                for ( int y=0; y<s_SampleGridWidth; ++y )
                {
                    for ( int z=0; z<c_MaxLevelsCount; ++z )
                    {
                        s_SampleGrid[ x ][ y ][ z ].State = ESampleState.UNKNOWN;
                    }
                }
            }

            return new TSamplePosition( s_SampleGridWidth / 2, s_SampleGridWidth / 2, 0 );
        }

        float radius    = GetMaxRadius();

        // The width is kept odd so there is an exact centre cell with the same number of cells on
        // each side.
        s_SampleGridWidth   = ( (int)( radius / c_SampleStep ) ) * 2;
        if ( ( s_SampleGridWidth & 1 ) == 0 ) ++s_SampleGridWidth; // Ensure always odd. 

        // allocate grids
        s_SampleGrid    = new TSample[ s_SampleGridWidth ][][];

        for ( int x=0; x<s_SampleGridWidth; ++x ) 
        {
            s_SampleGrid[ x ]           = new TSample[ s_SampleGridWidth ][];
            for ( int y=0; y<s_SampleGridWidth; ++y ) 
            {
                s_SampleGrid[ x ][ y ]  = new TSample[ c_MaxLevelsCount ];
            }
        }

        s_Inited = true;

        return new TSamplePosition( s_SampleGridWidth / 2, s_SampleGridWidth / 2, 0 ); // start sampling from center
    }


    /// <summary>
    /// Tries the point itself, then one step above, then one step below. The returned hit has hit
    /// == false when all three miss.
    /// </summary>
    private static NavMeshHit FindNavMeshHit( Vector3 samplePos )
    {
        NavMeshHit hit;

        // probe sample point
        if ( !NavMesh.SamplePosition( samplePos, out hit, c_SampleStep, NavMesh.AllAreas ) )
        {
            // try some delta for uneven meshes
            if ( !NavMesh.SamplePosition( samplePos + Vector3.up * c_SampleStep, out hit, c_SampleStep, NavMesh.AllAreas ) )
            {
                NavMesh.SamplePosition( samplePos + Vector3.down * c_SampleStep, out hit, c_SampleStep, NavMesh.AllAreas );
            }

        }

        return hit;
    }


    /// <summary>
    /// Breadth-first flood fill over 4-neighbours from the start cell, limited by path distance
    /// along the navmesh. It stops early when the interrupted flag is set, leaving the grid partly
    /// filled.
    /// </summary>
    private static IEnumerator SampleNavMesh( Vector3 samplingStartPos, int xStartPos, int yStartPos, float radius )
    {
        // invalidate to start next sampling
        s_SearchQueue.Clear();

        CCharWalkRange comp = GetComponent( s_SamplingCharacter );

        NavMeshHit nvh = FindNavMeshHit( samplingStartPos );
        // With no navmesh under the start, nothing is queued and only the circle samples remain.
        if ( nvh.hit )
        {
            // Path distances are measured from the navmesh height, not from the transform height.
            samplingStartPos.y = nvh.position.y;
            s_SearchQueue.Enqueue( new TSearchNode( new TSamplePosition( xStartPos, yStartPos ), new TSample( ESampleState.OPEN, nvh.position ) ) );
        }

        // Yields every 300 dequeued nodes to spread the work over frames. The interrupted flag is
        // still checked on every node.
        int counter = 0;  // let other things move on every 300 iterations

        while ( s_SearchQueue.Count > 0 ) {
            if ( comp.m_PrecomputeInterrupted )
            {
                yield break;
            }

            TSearchNode n = s_SearchQueue.Dequeue();

            // The count includes neighbours already visited. A node is CLOSED only when all four
            // directions gave a sample; any gap makes it EDGE.
            int adjacentsCount = GetNodeAdjacents( samplingStartPos, radius, n );

            for ( int i=0; i<adjacentsCount; ++i ) 
            {
                TSearchNode adj = s_NodeAdjacents[ i ];

                // Only nodes created in this call are FRESH. Already visited ones are counted but
                // never queued again.
                if ( adj.Sample.State == ESampleState.FRESH ) 
                {
                    adj.Sample.State = ESampleState.OPEN;
                    s_SampleGrid[ adj.SamplePosition.x ][ adj.SamplePosition.y ][ adj.SamplePosition.z ] = adj.Sample;
                    s_SearchQueue.Enqueue( adj );
                }
            }

            // whether we have exhausted all the adjacents we got an edge; whether we have no free adjacents, the node projects inside the mesh or border (or invalid sampling region)
            if ( adjacentsCount == 4 ) 
            {
                n.Sample.State = ESampleState.CLOSED;
            }
            else
            {
                n.Sample.State = ESampleState.EDGE;
            }
            // The node is a struct copy taken from the queue, so its new state must be written
            // back into the grid.
            s_SampleGrid[ n.SamplePosition.x ][ n.SamplePosition.y ][ n.SamplePosition.z ] = n.Sample;

            counter++;
            if ( counter == 300 )
            {
                counter = 0;
                // Every 300 iterations.
                yield return 0;
            }
        }
    }


    /// <summary>
    /// Refills the shared s_NodeAdjacents and returns its count. A new neighbour is created only if
    /// the navmesh is hit, it lies within the level threshold of this node, its path distance from
    /// the start is between 0 and radius, and its cell has a free level slot.
    /// </summary>
    private static int GetNodeAdjacents( Vector3 samplingStartPos, float radius, TSearchNode refNode )
    {
        s_NodeAdjacents.Clear();

        for ( int i=0; i<TSamplePosition.Increments4.Length; ++i ) 
        {
            // We will search 4 adjacent
            int xAdj = refNode.SamplePosition.x + TSamplePosition.Increments4[ i ].x;
            int yAdj = refNode.SamplePosition.y + TSamplePosition.Increments4[ i ].y;

            // is there a candidate node at <increment>
            if ( !IsSamplePositionValid( xAdj, yAdj ) )
            {
                continue;
            }

            TSearchNode searchNode;
            // does the node exist on the grid?
            if ( GetNodeAt( xAdj, yAdj, refNode.Sample.Position, out searchNode ) )
            {
                // yes, return it as an adjacent
                s_NodeAdjacents.Add( searchNode );

                continue;
            }

            // compose a fresh node so we can create a new node.
            searchNode.Sample.State = ESampleState.FRESH;

            // Compose a sample point at <increment>
            Vector3 samplePos   = refNode.Sample.Position + c_SampleStep * TSamplePosition.Increments4[ i ].x * Vector3.right + c_SampleStep * TSamplePosition.Increments4[ i ].y * Vector3.forward;  
            // probe and scale to close to the ground (for uneven or rugged terrains)
            NavMeshHit navHit = FindNavMeshHit( samplePos );
            // The probe keeps the reference sample's height, offset by one step per grid unit (for
            // example x+1 adds 0.2 along right), and then takes the navmesh height.
            if ( navHit.hit )
            {
                samplePos.y = navHit.position.y;

                // test if the height difference is acceptable for a single level so we can reach properly
                if ( Mathf.Abs( samplePos.y - refNode.Sample.Position.y ) < c_LevelHighThreshold ) 
                {
                    // test for maximum distance to move and feasibility of path
                    float pathDistance  = CTools.GetPathDistance( samplingStartPos, samplePos );

                    // A negative path distance is rejected along with anything beyond the radius.
                    if ( pathDistance >= 0.0f && pathDistance <= radius ) 
                    {
                        // test for free z level and overlapping
                        int freeZPos    = GetFreeZPos( xAdj, yAdj );
                        // -1 means every level slot of the cell is already taken, so the sample is
                        // dropped.
                        if ( freeZPos != -1 ) 
                        {
                            CreateSearchNode( new TSearchNode( new TSamplePosition( xAdj, yAdj, freeZPos ), new TSample( ESampleState.FRESH, samplePos ) ) );
                        }
                    }
                }
            }
        }

        return s_NodeAdjacents.Count;
    }


    /// <summary>
    /// The sample is stored at once so its level slot is taken before the caller marks it OPEN and
    /// queues it.
    /// </summary>
    private static void CreateSearchNode( TSearchNode node )
    {
        s_SampleGrid[ node.SamplePosition.x ][ node.SamplePosition.y ][ node.SamplePosition.z ] = node.Sample;
        s_NodeAdjacents.Add( node ); // for adj reference
    }


    /// <summary>
    /// Slots fill in order, so the first UNKNOWN slot is the free one.
    /// </summary>
    private static int GetFreeZPos( int xPos, int yPos )
    {
        for ( int i=0; i<s_SampleGrid[ xPos ][ yPos ].Length; ++i ) 
        {
            TSample s   = s_SampleGrid[ xPos ][ yPos ][ i ];
            if ( s.State == ESampleState.UNKNOWN )
            {
                return i;
            }
        }

        return -1;
    }


    /// <summary>
    /// Seeds EDGE samples on level 0 along the circle of the range radius before the flood fill
    /// runs. Points blocked by a straight navmesh raycast, off the navmesh, or beyond the path
    /// distance are skipped.
    /// </summary>
    private static void SampleNavMeshCircle( Vector3 centerPos, int xPos, int yPos, float radius )
    {
        // find the arc step to matching spline step. This guarantees good visual sampling.
        float totalLength   = 2.0f * Mathf.PI * radius * 1.0f;
        float initialSteps  = totalLength / c_SampleStep;
        // Keeps the arc length per step near c_SampleStep. Example: radius 2 gives circumference
        // 12.57, about 62.8 steps, so about 0.1 rad per step.
        float angularStep   = ( 2.0f * Mathf.PI ) / initialSteps;
        for ( float angle = 0.0f; angle < ( 2.0f * Mathf.PI ); angle = angle + angularStep ) 
        {
            Vector3 arcPoint    = ( radius * Vector3.right * Mathf.Cos( angle ) + radius * Vector3.forward * Mathf.Sin( angle ) );

            // Truncation toward zero gives the cell offset from the centre. It stays inside the
            // grid only while radius does not exceed the radius the grid was sized with.
            int iIncr = (int) ( arcPoint.x / c_SampleStep );
            int jIncr = (int) ( arcPoint.z / c_SampleStep );

            // if a sample point exists at this planar position, continue
            if ( s_SampleGrid[ xPos + iIncr ][ yPos + jIncr ][ 0 /*no z levels allowed, first approximation */ ].State != ESampleState.UNKNOWN )
            {
                continue;
            }

            // check for overlapping obstacles that can be  an artificially introduced sampling limit
            NavMeshHit hit;
            // A hit means the straight line from the centre is blocked before this arc point, so
            // the point is left to the flood fill.
            if ( NavMesh.Raycast( centerPos, centerPos + ( arcPoint /*no vertical adjustment*/ ), out hit, NavMesh.AllAreas ) )
            {
                continue;
            }


            // probe for ground
            hit = FindNavMeshHit( centerPos + ( arcPoint /*no vertical adjustment*/ ) );
            if ( !hit.hit ) 
            {
                continue;
            }

            // test for maximum distance to move and feasibility of path
            float pathDistance  = CTools.GetPathDistance( centerPos, centerPos + arcPoint );

            // The 0.05 tolerance accepts paths to points lying right on the circle whose measured
            // length slightly exceeds the radius.
            if ( pathDistance < 0.0f || pathDistance > ( radius + 0.05f ) )
            {
                continue;
            }

            // We got a circular arc sample in the range.
            s_SampleGrid[ xPos + iIncr ][ yPos + jIncr ][ 0 ] = new TSample( ESampleState.EDGE /*Not needed to go to adjacents*/,  hit.position );
        }
    }


    /// <summary>
    /// FindFirstSplinePoint returns x == -1 when no EDGE sample exists. The spline then stays empty
    /// and SetupRenderer draws no vertices.
    /// </summary>
    private static void CreateBorderSpline()
    {
        s_BorderSpline.Clear();

        TSamplePosition borderStartPos = FindFirstSplinePoint();

        // there's a special case when the radius have sampling points only near the center point (think Emma with grenades)
        if ( borderStartPos.x != -1 ) 
        {
            SaveSpline( borderStartPos, s_BorderSpline );
        }
    }


    /// <summary>Get next border point traversing and adding to point list.</summary>
    /// <remarks>Assumes grid is filled already.</remarks>
    /// <param name="startPos">The position to use as the start.</param>
    /// <param name="pointList">List to save to.</param>
    private static void SaveSpline( TSamplePosition startPos, CSplinePointList pointList  )
    {
        // Walks from EDGE to EDGE through 8-neighbours that differ in height by less than the
        // level threshold, marking each point CLOSED so it is never taken twice. It stops when no
        // such neighbour remains, and sets looped when the last point sits next to the start cell.
        int currXPos    = startPos.x;
        int currYPos    = startPos.y;
        int currZPos    = startPos.z;
        
        // After each step the index is wound back by two, a quarter turn, so the next scan starts
        // turned back from the last move. Example: a move Right (index 4) makes the next scan
        // start at Up (index 2).
        int searchIndex   = 2; // start searching upwards

        bool found      = true;
        while( found ) 
        {
            // mark as used as both departure boundary and a finishing point
            s_SampleGrid[ currXPos ][ currYPos ][ currZPos ].State  = ESampleState.CLOSED;
            Vector3 savePos = s_SampleGrid[ currXPos ][ currYPos ][ currZPos ].Position;
            pointList.Add( savePos );

            found = false;
            for ( int i=0; i<TSamplePosition.Increments8.Length; ++i ) 
            {
                TSamplePosition inc = TSamplePosition.Increments8[ searchIndex ];

                // Directions leaving the grid are skipped, but they still advance the scan index.
                if ( !IsSamplePositionValid( currXPos + inc.x, currYPos + inc.y ) )
                {
                    searchIndex = ( searchIndex + 1 ) % TSamplePosition.Increments8.Length;

                    continue;
                }

                // foreach z position try to find a mov in Z a any move in horizontal plane
                for ( int j=0; j<s_SampleGrid[ currXPos + inc.x ][ currYPos + inc.y ].Length; ++j ) 
                {
                    TSample searchNode = s_SampleGrid[ currXPos + inc.x ][ currYPos + inc.y ][ j ];
                    if ( searchNode.State != ESampleState.EDGE )
                    {
                        continue;
                    }

                    // Only level 0 of each cell is searched when finding the start point, but the
                    // trace may continue onto any level.
                    if ( Mathf.Abs( savePos.y - searchNode.Position.y ) < c_LevelHighThreshold ) 
                    {
                        found   = true;

                        currXPos    = currXPos + inc.x;
                        currYPos    = currYPos + inc.y;
                        currZPos    = j;

                        break;
                    }
                }

                // immediate search path 'restart' to track found in the loop above
                if ( found )
                {
                    break;
                }

                // increment but present us rotated from the last entered point
                searchIndex   = ( searchIndex + 1 ) % TSamplePosition.Increments8.Length;
            }


            // alternate
            searchIndex     = ( TSamplePosition.Increments8.Length + searchIndex - 2 ) % TSamplePosition.Increments8.Length;
        }

        // complete the spline
        pointList.looped    = ArePositionsNeighbours( startPos.x, startPos.y, currXPos, currYPos );
    }


    /// <summary>
    /// Scans level 0 in x-major order, so the start is the EDGE sample with the smallest x. Returns
    /// (-1, -1, -1) when there is none.
    /// </summary>
    private static TSamplePosition FindFirstSplinePoint()
    {
        for ( int i=0; i<s_SampleGridWidth; ++i ) 
        {
            for ( int j=0; j<s_SampleGridWidth; ++j ) 
            {
                TSample s   = s_SampleGrid[ i ][ j ][ 0 ];
                if ( s.State == ESampleState.EDGE ) 
                {
                    return new TSamplePosition( i, j );
                }
            }
        }

        return new TSamplePosition( -1, -1, -1 );
    }


    /// <summary>Sees if a possible sampling position can be sampled within the range.</summary>
    ///
    /// <param name="xPos">The x position</param>
    /// <param name="yPos">The y position</param>
    private static bool IsSamplePositionValid( int xPos, int yPos )
    {
        if ( xPos < 0 || xPos >= s_SampleGridWidth )
        {
            return false;
        }

        if ( yPos < 0 || yPos >= s_SampleGridWidth )
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// Also true for the same cell, and for diagonal neighbours.
    /// </summary>
    private static bool ArePositionsNeighbours( int xPos1, int yPos1, int xPos2, int yPos2 )
    {
        if ( Mathf.Abs( xPos1 - xPos2 ) > 1 )
        {
            return false;
        }

        if ( Mathf.Abs( yPos1 - yPos2 ) > 1 )
        {
            return false;
        }

        return true;
    }


   /// <summary>
   /// Each call creates new cube objects; none are tracked or removed here.
   /// </summary>
   private static void DrawBorderDebug()
    {
        for ( int i=0; i<s_SampleGridWidth; ++i ) 
        {
            for ( int j=0; j<s_SampleGridWidth; ++j ) 
            {
                for ( int k=0; k<s_SampleGrid[ i ][ j ].Length; ++k ) 
                {
                    TSample s   = s_SampleGrid[ i ][ j ][ k ];

                    if ( s.State == ESampleState.EDGE ) 
                    {
                        GameObject cubeGo = GameObject.CreatePrimitive(PrimitiveType.Cube);
                        cubeGo.transform.position = s.Position;
                        cubeGo.transform.localScale = new Vector3( c_SampleStep, c_SampleStep, c_SampleStep );
                    }
                }
            }
        }
    }


    /// <summary>
    /// Returns float.MinValue when every operator is sleeping.
    /// </summary>
    private static float GetMaxRadius()
    {
        float maxRadius = float.MinValue;
        foreach (CCharacter charsList in CCharacterManager.GetOperatorsList() ) 
        {
            if ( charsList.GetCharState() == ECharStates.SLEEPING ) 
            {
                continue; // don't take into account non activated members
            }

            CCharData data = charsList.GetCharDataComponent();

            float refRadius = data.GetFarMaxWalkDist();
            if ( refRadius > maxRadius ) 
            {
                maxRadius = refRadius;
            }
        }
        return maxRadius;
    }


    /// <summary>
    /// 1 AP maps to the near distance and 2 AP to the far one. Any other AP gives 0.
    /// </summary>
    private float GetRangeRadius()
    {
        CCharData charData = m_CharacterOwner.GetCharDataComponent();
        int charAP = charData.GetCurrAP();

        // sanity
        if ( charAP <= 0) 
        {
            return 0.0f;
        }
        
        switch ( charAP ) 
        {
            case 1:
                return charData.GetNearMaxWalkDist();
            case 2:
                return charData.GetFarMaxWalkDist();
            default:
                return 0.0f;
        }
    }


    /// <summary>
    /// With one fragment per point there is one vertex per spline point. Example: 10 points give 10
    /// vertices, sampled at segments 0, 1000, …, 8000 of 9000, and the last vertex is set directly.
    /// </summary>
    private void SetupRenderer( CSplinePointList splinePoints )
    {
        int numPoints = splinePoints.Count;
        if ( numPoints == 0 )
        {
            m_Renderer.SetVertexCount( 0 );
            return;
        }

        // No vertices are written when there are no points.
        int numVertices = c_SplineFragmentsCount * (numPoints - 1) + 1;
        int numSegments = (numPoints - 1) * 1000;

        CSpline.InitNewSpline();
        m_Renderer.SetVertexCount( numVertices );

        int vertex = 0;


        for(int i = 0; i < numPoints - 1; i++)
        {

            int currSegment = i * 1000;
            int segmentsPerFragment = 1000 / 1;

            for(int j = 0; j < 1; j++)
            {
                Vector3 vertexPos = CSpline.GetSplinePoint( splinePoints.ToArray() , numSegments , currSegment );
                m_Renderer.SetPosition( vertex * 1 + j , vertexPos );

                currSegment += segmentsPerFragment;

            }

            vertex++;
        }

        // A looped border closes by repeating the first point.
        if ( splinePoints.looped ) 
        {
            m_Renderer.SetPosition( numVertices - 1, splinePoints[ 0 ] );
        }
        else
        {
            m_Renderer.SetPosition( numVertices - 1, splinePoints[ numPoints - 1 ] );
        }
    }


    private IEnumerator ShowLocal()
    {
        // The wait lets the other sampler's loop see its interrupted flag and stop before the
        // shared queue and grid are reused.
        if ( s_SamplingCharacter != null )
        {
            CCharWalkRange otherWalkRange   = GetComponent( s_SamplingCharacter );
            otherWalkRange.KillPrecomputing();
            yield return 0;
        }

        m_PrecomputeInterrupted = false;
        // Must be set before Precompute, which finds this component through it.
        s_SamplingCharacter = m_CharacterOwner;

        yield return StartCoroutine( "Precompute" );

        if ( !m_PrecomputeInterrupted )
        {
            StopCoroutine( "HideRenderer" );
            yield return StartCoroutine( "ShowRenderer" );
            s_SamplingCharacter = null; // invalidte for new show
        }
    }
    

    /// <summary>
    /// The order matters. InitSampling resets the grid before the circle seeding, and the circle
    /// samples take level 0 of their cells before the flood fill runs.
    /// </summary>
    private IEnumerator Precompute() 
    {
        // Determine the range radius according to AP
        float radius        = GetRangeRadius();
        TSamplePosition start = InitSampling();
        // The circle uses this character's range radius, while the grid was sized from the largest
        // far distance of all operators.
        SampleNavMeshCircle( transform.position, start.x, start.y, radius );
        yield return StartCoroutine( SampleNavMesh( transform.position, start.x, start.y, radius ) );
        if ( m_PrecomputeInterrupted ) {
            yield break;
        }

        CreateBorderSpline();

        SetupRenderer( s_BorderSpline );
    }


    /// <summary>
    /// Sets the flag that SampleNavMesh polls, stops the name-started show coroutines, and fades
    /// the line out.
    /// </summary>
    private void KillPrecomputing()
    {
        m_PrecomputeInterrupted = true;

        StopCoroutine( "ShowLocal" );
        StopCoroutine( "ShowRenderer" );
        StartCoroutine( "HideRenderer" );
    }

    /// <summary>
    /// Fades alpha from 0 to c_MaterialAlpha over c_ShowHideTime. Example: at 0.3 s the phase is
    /// 0.5, so alpha is about 0.43.
    /// </summary>
    private IEnumerator ShowRenderer()
    {
        m_Renderer.enabled = true;

        Color color = m_Renderer.material.GetColor( "_Color" );

        float startTime = Time.time;
        float phase;
        do
        {
            phase = Mathf.Clamp01((Time.time - startTime)/c_ShowHideTime);
            color.a = (c_MaterialAlpha * phase);

            m_Renderer.material.SetColor( "_Color", color );

            yield return 0;
        } while ( phase < 1.0f );

    }


    /// <summary>
    /// Always fades from full alpha, whatever the current alpha is. The renderer is disabled only
    /// when the fade ends.
    /// </summary>
    private IEnumerator HideRenderer()
    {
        Color color = m_Renderer.material.GetColor( "_Color" );

        float startTime = Time.time;
        float phase;
        do
        {
            phase = Mathf.Clamp01((Time.time - startTime)/c_ShowHideTime);
            color.a = (c_MaterialAlpha * (1.0f - phase));

            m_Renderer.material.SetColor( "_Color", color );

            yield return 0;
        } while ( phase < 1.0f );

        m_Renderer.enabled = false;
        yield break;
    }
}
