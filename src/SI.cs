/// <summary>
/// Holds a set of public numeric settings, eight floats and one int, left at defaults.
/// </summary>
public class SI
{
    public float MH;

    public float RAMINH;

    public float RAMAXH;

    public float MaxIntegrityToUseAdvertRepair;

    public float TFP;

    public float LM;

    public float RCPPP;

    public int RCMin;

    public float RTPPP;

    public SI()
    {
    }
}
