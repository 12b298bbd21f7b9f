using UnityEngine;

public partial class CCharWalkRange
{
    /// <summary>   Gets the node already sampled at a grid position, on the level of a reference position. </summary>
    ///
    /// <param name="xPos">     The x position on the grid. </param>
    /// <param name="yPos">     The y position on the grid. </param>
    /// <param name="refPos">   The position whose level (height) the node must share. </param>
    /// <param name="node">     The node found. </param>
    /// <returns>   True when a sampled node lies there within c_LevelHighThreshold of refPos' height. </returns>
    private static bool GetNodeAt( int xPos, int yPos, Vector3 refPos, out TSearchNode node )
    {
        for ( int z=0; z<s_SampleGrid[ xPos ][ yPos ].Length; ++z )
        {
            TSample s   = s_SampleGrid[ xPos ][ yPos ][ z ];
            if ( s.State != ESampleState.UNKNOWN && Mathf.Abs( s.Position.y - refPos.y ) < c_LevelHighThreshold )
            {
                node = new TSearchNode( new TSamplePosition( xPos, yPos, z ), s );
                return true;
            }
        }

        node = new TSearchNode();
        return false;
    }
}
