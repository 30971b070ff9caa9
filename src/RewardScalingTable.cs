/*
 * Scales an integer by a multiplier interpolated linearly between level points, which are kept in
 * the order they appear in the XML.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class RewardScalingTable
{
    protected List<RewardScalingPoint> m_scalingPoints = new List<RewardScalingPoint>();

    public RewardScalingTable(XmlElement elt)
    {
        XmlNodeList   scalingNodeList  = elt.SelectNodes("RewardScalingPoint");
        foreach( XmlNode scalingNode in scalingNodeList)
        {
            m_scalingPoints.Add(new RewardScalingPoint(scalingNode as XmlElement));
        }
    }

    public int ScaleValue(int input, int level)
    {
        int     lowerIdx    = 0;
        int     upperIdx    = 0;
        if( m_scalingPoints.Count > 1)
        {
            // Adjacent pairs are checked in XML order, so points must rise in level; when no pair
            // brackets the level, the loop leaves the last pair selected and Clamp01 pins progress
            // to one of its ends.
            for( int i = 0; i < m_scalingPoints.Count - 1; ++i)
            {
                lowerIdx = i;
                upperIdx = i + 1;
                if( level >= m_scalingPoints[lowerIdx].m_level && level <= m_scalingPoints[upperIdx].m_level )
                {
                    break;
                }
            }
        }
        // Example with points (1, 1.0) and (10, 2.0) at level 4: delta 9, local 3, progress 0.333,
        // multiplier 1.333, so an input of 30 passes 40.0 to RoundToNiceFriendlyInt.
        float   levelDelta  = m_scalingPoints[upperIdx].m_level - m_scalingPoints[lowerIdx].m_level;
        float   localLevel  = level - m_scalingPoints[lowerIdx].m_level;
        // With a single point both indices are 0, so levelDelta is 0; the special case or the
        // clamp then always yields that point's multiplier.
        float   progress    = ( levelDelta == 0f && localLevel == 0f ) ? 1f : Mathf.Clamp01( localLevel / levelDelta );
        float   multiplier  = Mathf.Lerp(m_scalingPoints[lowerIdx].m_multiplier, m_scalingPoints[upperIdx].m_multiplier, progress);
        int     result      = PTMath.RoundToNiceFriendlyInt(input * multiplier);


        return result;
    }
}
