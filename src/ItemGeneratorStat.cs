/*
 * Holds a one-letter stat ID and a float weight; the ID defaults to '-'.
 */
using UnityEngine;

public class ItemGeneratorStat
{
    public char cStatID = '-';
    public float fWeight;

    public ItemGeneratorStat(char _cStatID, float _fWeight)
    {
        cStatID = _cStatID;
        fWeight = _fWeight;
    }
}
