/// <summary>
/// Implemented by those that contain a List of <see cref="PTIAPItem"/>s for display
/// </summary>
public interface IIAPCollection
{
	/// <summary>
	/// Valid indices for GetPTIAPItem run from 0 to GetNumItems() minus 1.
	/// </summary>
	int GetNumItems();
	PTIAPItem GetPTIAPItem(int index);
	/// <summary>
	/// isInitFlow tells the refresh whether it is part of first-time setup.
	/// </summary>
	void RefreshCurrentIAPList(bool isInitFlow);
}
