using UnityEngine;


/// <summary>   An object to compute a trajectory according to a given throw start position and speed.
///             The trajectory does not take into account local ground height. </summary>
public class CGrenadeTrajectory : MonoBehaviour 
{

    /// <summary>
    /// The drawn line has 60 points. Obstacle testing uses 29 coarser segments.
    /// </summary>
    private const int   c_VertexCount       = 60;
    private const float c_BaseVelocityMagnitude = 12.0f;


    private static CGrenadeTrajectory   s_Instance                  = null;

    private LineRenderer        m_LineRenderer;
    private Vector3             m_StartPosition;
    private Vector3             m_StartVelocity;
    private float               m_FlyTime;

    private bool                m_PathClean;


    /// <summary>   Gets the singleton instance. </summary>
    ///
    /// <returns>   The instance. </returns>
    public static CGrenadeTrajectory GetInstance()
    {
        // The Unity null check is true for a destroyed instance too, so a new one is created.
        if ( !s_Instance ) 
        {
            GameObject go       = new GameObject( "GrenadeTrajectory" );
            s_Instance          = go.AddComponent< CGrenadeTrajectory >();
            s_Instance.Init();
        }

        return s_Instance;
    }


    /// <summary>   Updates the trajectory. Attemps to adapt the given trajectory
    ///             to match the given startPos-endPos trajectory. </summary>
    ///
    /// <returns>   True, if trajectory is clear of obstacles. </returns>
    public bool UpdateTrajectory( Vector3 startPos, Vector3 endPos ) 
    {
        Compute( startPos, endPos );
        SetVertices();

        return m_PathClean;
    }


    /// <summary>   Computes the grenade parabolic trajectory discretized in points of the curve. </summary>
    public void Compute( Vector3 startPos, Vector3 endPos ) 
    {
        // Tries the fly time distance/12 first, then steps of 5% up to twice that, then down to
        // 5%. The first clear path wins. Example: 6 m gives 0.5 s, with steps of 0.025 s up to 1.0
        // s and down to 0.025 s.
        float distance          = Vector3.Distance( endPos, startPos );
        float refTime           = distance / c_BaseVelocityMagnitude;   // we should try to fit with 12 m/s as throw speed

        // scan the flying time in steps of 5% of the reference flytime
        float stepTime          = ( refTime / 20.0f );

        float flyTime           = refTime; // starting value
        m_StartPosition         = startPos;
        m_StartVelocity         = ComputeVelocity( startPos, endPos, flyTime );
        m_FlyTime               = flyTime;

        m_PathClean             = SampleTrajectory();

        if ( m_PathClean )
        {
            return;
        }

        // go up to +100%
        Vector3 previousVelocity    = m_StartVelocity;
        for ( int i=1; i<=20; ++i ) 
        {
            flyTime                 = refTime + ( (float) i ) * stepTime;
            m_StartVelocity         = ComputeVelocity( startPos, endPos, flyTime );
            m_FlyTime               = flyTime;

            m_PathClean             = SampleTrajectory();
            if ( m_PathClean ) {
                return;
            }

        }

        // go down to 5%
        for ( int i=1; i<=19; ++i ) 
        {
            flyTime                 = refTime - ( (float) i ) * stepTime;
            m_StartVelocity         = ComputeVelocity( startPos, endPos, flyTime );
            m_FlyTime               = flyTime;

            m_PathClean             = SampleTrajectory();
            if ( m_PathClean ) 
            {
                return;
            }
        }

        // We're giving up.
        m_StartVelocity             = previousVelocity;
        // On giving up, the reference trajectory is kept and m_PathClean stays false.
        m_FlyTime                   = refTime;
    }


    // Wrapper methods

    public void Show( bool state )
    {
        gameObject.SetActive( state );
    }


    public void Hide()
    {
        Show( false );
    }


    public bool IsPathClean()
    {
        return m_PathClean;
    }


    public Vector3 GetStartVelocity()
    {
        return m_StartVelocity;
    }


    public float GetFlyTime()
    {
        return m_FlyTime;
    }


    // Private methods

    /// <summary>   Initialises this object. </summary>
    private void Init()
    {
        // Starts inactive, so it stays hidden until Show(true).
        gameObject.SetActive( false );
        m_LineRenderer  = gameObject.AddComponent< LineRenderer >();
        m_LineRenderer.SetWidth( 0.1f, 0.05f );

        m_LineRenderer.SetVertexCount( c_VertexCount );
        m_LineRenderer.renderer.material = Resources.Load("Materials/WalkBorderInner", typeof( Material ) ) as Material;
    }


    /// <summary>   Sets the grenade trajectory vertices. </summary>
    private void SetVertices() 
    {
        // The 60 points span 0 to flyTime in 59 equal steps using p0 + v·t + ½·g·t². Ground height
        // is ignored.
        const int lastIdx   = c_VertexCount - 1;
        float flyStep       = m_FlyTime / ((float) lastIdx);
        for ( int i=0; i<c_VertexCount; ++i ) 
        {
            Vector3 pos     = m_StartPosition + m_StartVelocity * flyStep * ((float)i) + 0.5f * Physics.gravity * flyStep * flyStep * ((float)i) * ((float)i);
            m_LineRenderer.SetPosition( i, pos );
        }
    }


    private bool SampleTrajectory()
    {
        // 60/2 - 1 = 29 segments, but the loop casts only the first 28. The last stretch before
        // the end point is never tested.
        int sampleCount     = c_VertexCount / 2 - 1;   // -1 so we don't get overlapping with the end while we pass the trajectory
        float flyStep       = m_FlyTime / ( (float) sampleCount );
        for ( int i=0; i<( sampleCount -1 ); ++i ) 
        {
            // probe a sphere cast along the trajectory segment
            Vector3 initialPos  = m_StartPosition + m_StartVelocity * flyStep * ((float)i) + 0.5f * Physics.gravity * flyStep * flyStep * ((float)i) * ((float)i);
            Vector3 finalPos    = m_StartPosition + m_StartVelocity * flyStep * ((float)(i + 1)) + 0.5f * Physics.gravity * flyStep * flyStep * ((float)(i + 1)) * ((float)(i + 1));
            Vector3 testDirection = ( finalPos - initialPos ); 

            if ( CTools.SphereCast( initialPos, 0.1f, testDirection.normalized, testDirection.magnitude, 
                CPhysicalLayers.LayerToUInt( CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR ) 
                + CPhysicalLayers.LayerToUInt( CPhysicalLayers.EPhysicalLayers.PL_GRENADE_OBSTACLE ) ) )
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>   Computes the velocity for a given parabolic trajectory. </summary>
    ///
    /// <returns>   The velocity. </returns>
    private Vector3 ComputeVelocity( Vector3 startPos, Vector3 endPos, float flyTime )
    {
        // Horizontal speed is xz distance / t. Vertical speed comes from dy = vy·t + ½·g·t².
        // Example: 6 m flat in 0.5 s with g.y = -9.81 gives 12 m/s horizontal and 2.45 m/s up.
        Vector3 distance    = endPos - startPos;
        float distanceXZ    = Mathf.Sqrt( distance.x * distance.x + distance.z * distance.z );

        float Sxz           = distanceXZ/ flyTime;
        float Syt           = ( distance.y / flyTime ) - ( 0.5f * Physics.gravity.y * flyTime );

        // With no horizontal offset the normalized vector is zero, so the throw is purely
        // vertical.
        return new Vector3( distance.x, 0, distance.z ).normalized * Sxz + Vector3.up * Syt;
    }
}
