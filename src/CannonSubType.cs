/// <summary>
/// The cannon kind an NPC knight carries, set on its cannon behaviour. No kind is named in the code.
/// </summary>
public enum CannonSubType
{
}
