/*
 * Holds a list of emblem texture entries on a scene object.
 */
using System.Collections.Generic;
using UnityEngine;

public class WargearRoot : MonoBehaviour
{
    public List<WargearEditorTextureListEntry> m_emblems;
}
