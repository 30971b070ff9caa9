/*
 * Holds one stored value as a string, together with its PTDataType and a flag recording whether it
 * was modified.
 */
using UnityEngine;

using System;

public class PTValue
{
    public PTValue(String strValue, PTDataType eType, Boolean bModified)
    {
        m_strValue = strValue;
        m_eType = eType;
        m_bModified = bModified;
    }

    public PTDataType m_eType;
    public String m_strValue;
    public Boolean m_bModified;
};
