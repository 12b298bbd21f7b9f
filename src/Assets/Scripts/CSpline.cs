/*
 * Evaluates a point on a cubic Hermite curve through path corners, with corner k placed at time
 * k*1000 and tangents taken from neighbouring corners. Extra points before the first corner and
 * after the last are mirrored from the end segments. The last key found is cached in static fields
 * so that rising times resume the search from it. InitNewSpline clears that cache before a new
 * path.
 */
using UnityEngine;

public static class CSpline {
	private static int s_LastSplineTime;
	private static int s_LastSplineKey;
	
	public static void InitNewSpline() {
		s_LastSplineKey = 0;
		s_LastSplineTime = 0;
	}
	
	public static Vector3 GetSplinePoint( Vector3[] pathCorners, int totalTime, int time) {
		int __a;
		int __b;
		
		if( pathCorners.Length > 1) {
			__b = pathCorners.Length - 1;
			if( time <= 0 ) {
				return pathCorners[ 0 ];
			}
			if( time >= totalTime ) {
				return pathCorners[ __b ];
			}
			Vector3 __s_p = pathCorners[ 0 ] - ( pathCorners[ 1 ] - pathCorners[ 0 ] );
			Vector3 __e_p = pathCorners[ __b ] + ( pathCorners[ __b ] - pathCorners[ __b - 1 ] );
			// Resume from the cached key only when time has moved forward; otherwise search from
			// the first key.
			if( ( time > s_LastSplineTime ) && ( s_LastSplineTime < totalTime ) ) {
				__a = s_LastSplineKey;
			}else {
				__a = 0;
			}
			for( ; __a <= __b; __a++ ) {
				if( ( __a * 1000 ) == time ) {
					return pathCorners[ __a ];
				}
				if( ( __a * 1000 ) > time ) {
					// Steps back to the key at or before time, so the segment runs from __a to
					// __a+1. Example: three corners and time 1500 stop at key 2, step back to 1,
					// and use corners 0, 1, 2 plus the mirrored end point, with __ps 0.5.
					if( __a > 0 ) __a--;
					s_LastSplineKey = __a;
					s_LastSplineTime = time;
					Vector3 __y;
					if( __a == 0 ) {
						__y = __s_p;
					}else {
						__y = pathCorners[ __a - 1 ];
					}
					Vector3 __x = pathCorners[ __a ];
					Vector3 __z = pathCorners[ __a + 1 ];
					Vector3 __w;
					if( __a == __b - 1 ) {
						__w = __e_p;
					}else {
						__w = pathCorners[ __a + 2 ];
					}
					int __i1 = __a * 1000;
					int __i2 = ( __a + 1 ) * 1000;
					
					if( __a == 0 ) {
						int __add = __i2 - __i1;
						__i1 += __add;
						__i2 += __add;
						time += __add;
					}
					
					// Fraction from 0 to 1 of the way through the segment.
					float __ps = ( float )( time - __i1 ) / ( float )( __i2 - __i1 );
					
					float __s = __ps * __ps * __ps;
					float __s2 = __ps * __ps;
					
					// Hermite basis on __ps: the start and end points are weighted by 2s³-3s²+1
					// and 3s²-2s³, and the tangents at each end by s³-2s²+s and s³-s².
					float __px = __x.x * ( 2 * __s - 3 * __s2 + 1 ) + __z.x * ( 3 * __s2 - 2 * __s ) + CountKg( __y.x, __x.x, __z.x ) * ( __s - 2 * __s2 + __ps ) + CountKg( __x.x, __z.x, __w.x ) * ( __s - __s2 );
					float __py = __x.y * ( 2 * __s - 3 * __s2 + 1 ) + __z.y * ( 3 * __s2 - 2 * __s ) + CountKg( __y.y, __x.y, __z.y ) * ( __s - 2 * __s2 + __ps ) + CountKg( __x.y, __z.y, __w.y ) * ( __s - __s2 );
					float __pz = __x.z * ( 2 * __s - 3 * __s2 + 1 ) + __z.z * ( 3 * __s2 - 2 * __s ) + CountKg( __y.z, __x.z, __z.z ) * ( __s - 2 * __s2 + __ps ) + CountKg( __x.z, __z.z, __w.z ) * ( __s - __s2 );
					return new Vector3( __px, __py, __pz );
				}
			}
			// Reached when time lies past the last key but below totalTime. The cache is cleared
			// and Vector3.zero is returned.
			s_LastSplineKey = 0;
			s_LastSplineTime = 0;
		}else if( pathCorners.Length == 1) {
			return pathCorners[ 0 ];
		}
		// An empty array also returns zero.
		return Vector3.zero;
	}
	
	/// <summary>
	/// The tangent is the mean of the two neighbouring differences, which equals (p3-p1)/2.
	/// </summary>
	private static float CountKg( float p1, float p2, float p3) {
		return ( ( p2 - p1 ) / 2 + ( p3 - p2 ) / 2 );
	}
}
