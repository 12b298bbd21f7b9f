/*
 * Computes a NavMesh path from a character to a destination and can draw it as a smoothed line.
 * Drawing uses one shared, lazily created LineRenderer and a divider marker. Corners are pulled in
 * from the ends, raised or lowered, and thinned where close together. CSpline then turns them into
 * ten line points per segment. The material shows whether the move is invalid, within the near
 * walk distance, or between near and far, where the divider marks the near limit. All state is
 * static, and ResetStaticVars clears it so the next draw creates the objects again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CCharPath : MonoBehaviour
{
	const int   c_SplineFragmentsCount  = 10;
    const float c_SplinePointsNearThreshold = 0.5f;
    
	static LineRenderer s_LineRenderer = null;
    static GameObject   s_LineRendererGO = null;
    static Material     s_ValidPathMat = null;
    static Material     s_ValidPathFarMat = null;
    static Material     s_InvalidPathMat = null;
    static GameObject   s_DividerGO = null;
	
	static float s_StartGapDist = 0.4f;
	static float s_EndGapDist = 0.45f;

    /// <summary>
    /// Holds the spline point count of the last draw; the line's vertex count is reset only when it
    /// changes.
    /// </summary>
    static int		s_LastPathCornersCount = 0;
    static List<Vector3> s_PathSplinePoints = new List<Vector3>();

    public static void ResetStaticVars()
    {
        s_LastPathCornersCount = 0;
        s_LineRenderer = null;
        s_LineRendererGO = null;
        s_ValidPathMat = null;
        s_ValidPathFarMat = null;
        s_InvalidPathMat = null;
        s_DividerGO = null;
        s_PathSplinePoints.Clear();
    }

	/// <summary>
	/// Returns the corner before the destination when the path has at least three corners, else
	/// Vector3.zero. The result is also zero, with corners and path_len left at 0, when
	/// GetPathDistance returns -1.
	/// </summary>
	public static Vector3 CalcPath(bool draw_path, CCharacter character, Vector3 destination, bool invalid, out int corners, out float path_len, bool endGapActive = true)
	{
		corners = 0;
		path_len = 0.0f;
		bool showFarToTargetMat = false;

		NavMeshPath path = new NavMeshPath();
		
		// Re-enabled on every call; later branches hide it again where needed.
		if(s_LineRendererGO != null)
			s_LineRenderer.enabled = true;

		float pathDist2 = CTools.GetPathDistance(character.gameObject.transform.position, destination);
		if(pathDist2 == -1) 
		{
		    return Vector3.zero;
		}

		if(NavMesh.CalculatePath(character.gameObject.transform.position, destination, -1, path))
		{
			corners = path.corners.Length;
			path_len = CTools.GetPathLength(path, -1);
			
			if(draw_path)
			{
				if(s_DividerGO == null)
				{
					s_DividerGO = Instantiate(Resources.Load("Prefabs/VisualEffects/PathDivider") as GameObject) as GameObject;
				}
				
				if(s_LineRendererGO == null)
				{
					s_LineRendererGO = new GameObject("_CharPathRenderer");
					s_LineRenderer = s_LineRendererGO.AddComponent<LineRenderer>();
					s_LineRenderer.SetWidth(0.055f, 0.055f);
					
					s_ValidPathMat = Resources.Load("Materials/PathLine", typeof(Material)) as Material;
					s_ValidPathFarMat = Resources.Load("Materials/PathLineFar", typeof(Material)) as Material;
					s_InvalidPathMat = Resources.Load("Materials/PathLineInvalid", typeof(Material)) as Material;
				}
				
				// AP cost is checked against the active character, not the character passed in.
				if(!invalid)
				{
                    CCharacter activeChar = CCharacterManager.GetActiveChar();
                    int AP_cost = activeChar.GetMovementComponent().GetWalkAPCost(path_len);
					if(AP_cost > CCharacterManager.GetActiveCharAP())
						invalid = true;
				}
				s_DividerGO.SetActive(false);
				if(invalid)
				{
					s_LineRendererGO.renderer.material = s_InvalidPathMat;
				}
				else if(!CTurnManager.IsTurnModeActive() || pathDist2 < CCharacterManager.GetActiveChar().GetCharDataComponent().GetNearMaxWalkDist())
				{
					s_LineRendererGO.renderer.material = s_ValidPathMat;
				}
				else if(pathDist2 < CCharacterManager.GetActiveChar().GetCharDataComponent().GetFarMaxWalkDist())
				{
					s_LineRendererGO.renderer.material = s_ValidPathFarMat;
					showFarToTargetMat = true;
				}
				else
				{
					s_LineRendererGO.renderer.material = s_InvalidPathMat;
				}
				
				// With one corner or none there is no segment to draw, and the loop below would
				// read past the end.
				if(path.corners.Length <= 1)
				{
					s_LineRendererGO.renderer.enabled = false;
					corners = path.corners.Length;
					return Vector3.zero;
				}
				else
				{
					s_LineRendererGO.renderer.enabled = true;
				}
				
				Vector3[] pathCorners = path.corners;
				for(int i = 0; i < path.corners.Length; i++)
				{
					Vector3 newPos = Vector3.zero;
					if(i == 0)
					{
						// The start moves 0.4 toward the next corner and the end 0.45 back toward
						// the previous one. Example: start (0,0,0) and next (4,0,0) give
						// (0.4,0,0).
						newPos = path.corners[i] + (path.corners[i+1] - path.corners[i]).normalized * s_StartGapDist;
					}
					else if (i == path.corners.Length - 1)
					{
						newPos = path.corners[i] + (path.corners[i-1] - path.corners[i]).normalized * (endGapActive ? s_EndGapDist : 0.0f);
					}
					else
					{
						newPos = path.corners[i];
					}

					// Inner corners rise 0.075 and both ends drop 0.05.
					if (path.corners.Length > 2 && i > 0 && i < path.corners.Length-1)
					{
						newPos.y += 0.075f;
					}
					else
					{
						newPos.y -= 0.05f;
					}

					pathCorners[i] = newPos;
				}
				
				// A single straight segment goes on the GhostOverlay layer, while paths with bends
				// use Default.
				if(path.corners.Length == 2)
				{
					s_LineRendererGO.layer = LayerMask.NameToLayer("GhostOverlay");
				}
				else
				{
					s_LineRendererGO.layer = LayerMask.NameToLayer("Default");
				}

				CSpline.InitNewSpline();
				s_PathSplinePoints.Clear();

				s_PathSplinePoints.Add(pathCorners[0]);
				// An inner corner is kept only if it lies at least 0.5 from the next corner. The
				// first and last points are always kept.
				for(int i = 1; i < corners - 1; i++)
				{
					if(Vector3.Distance(pathCorners[i], pathCorners[i+1]) < c_SplinePointsNearThreshold)
                        continue;

					s_PathSplinePoints.Add(pathCorners[i]);
				}
				s_PathSplinePoints.Add(pathCorners[corners - 1]);
				
				// Ten vertices per spline segment plus the exact end point. Example: 3 spline
				// points give 2*10+1 = 21 vertices.
				int pointsToDraw = ((s_PathSplinePoints.Count - 1) * c_SplineFragmentsCount) + 1;
				if(s_LastPathCornersCount != s_PathSplinePoints.Count)
				{
					s_LastPathCornersCount = s_PathSplinePoints.Count;
					s_LineRenderer.SetVertexCount(pointsToDraw);
				}
	
				List<Vector3> splinePointsList = new List<Vector3>();

				// Segment i starts at index i*1000 and advances 100 per fragment, so ten fragments
				// cover one 1000-step segment; this value is the total for all segments.
				int splineStartIdx = ((s_PathSplinePoints.Count - 1) * 1000);
				for(int i = 0; i < s_PathSplinePoints.Count - 1; i++)
				{
					int IdxIncrement = 100;
					int splineStartLoopIdx = (i*1000);
					for(int j = 0; j < c_SplineFragmentsCount; j++)
					{
						Vector3 newPoint = CSpline.GetSplinePoint(s_PathSplinePoints.ToArray(), splineStartIdx, splineStartLoopIdx);
						s_LineRenderer.SetPosition(i * c_SplineFragmentsCount + j, newPoint);
						
						splineStartLoopIdx += IdxIncrement;
						splinePointsList.Add(newPoint);
					}
				}
				s_LineRenderer.SetPosition(pointsToDraw-1, pathCorners[corners - 1]);
				splinePointsList.Add(pathCorners[corners - 1]);

				// The divider appears only with the far material.
				if (showFarToTargetMat)
				{
					PlaceDivider(splinePointsList);
				}
				
				if(!s_LineRendererGO.activeInHierarchy)
					s_LineRendererGO.SetActive(true);
			}
			else if(s_LineRendererGO)
			{
				s_LineRendererGO.renderer.enabled = false;
				if(s_DividerGO)
					s_DividerGO.SetActive(false);
			}
		}

		corners = path.corners.Length;
		// With fewer than three corners there is no point before the destination to return.
		if(path.corners.Length < 3)
			return Vector3.zero;

		return path.corners[path.corners.Length-2];
	}
	public static void HidePath()
	{
		if(s_LineRenderer && s_LineRenderer.enabled)
        {
            s_LineRenderer.enabled = false;
        }
		if(s_DividerGO)
			s_DividerGO.SetActive(false);
	}
	
	
	public static bool PathVisible()
	{
		if(s_LineRenderer == null) return false;
		return s_LineRenderer.enabled;
	}

    

	/// <summary>
	/// Sums the drawn segment lengths and, at the first one that passes the near walk distance,
	/// steps back from its end by the overshoot. Example: walkDist 5 and segments of 3 and 4 give
	/// 7, so the divider sits 2 back from the second segment's end. If the path is shorter, the
	/// divider stays on the last point.
	/// </summary>
	static void PlaceDivider(List<Vector3> corners)
	{
	    float walkDist = CCharacterManager.GetActiveChar().GetCharDataComponent().GetNearMaxWalkDist();
	    float currDist = 0;

		s_DividerGO.SetActive(true);
		s_DividerGO.transform.position = corners[corners.Count-1];

		for(int i = 0; i < corners.Count - 1; i++)
		{
			currDist += Vector3.Distance(corners[i], corners[i+1]);
			if(currDist > walkDist)
			{
				Vector3 dividerPos = (corners[i+1] - (corners[i+1] - corners[i]).normalized * (currDist - walkDist));

				s_DividerGO.transform.position = dividerPos;
				break;
			}
		}

	}

}
