/// <summary>
/// The data types offered by <see cref="PTAssetVariableInstruction"/> and subsequently, the assets
/// themselves.
/// </summary>
public enum PTDataType
{
	/// <summary>E.g, "A String"</summary>
	String,

	/// <summary>E.g, 9001</summary>
	Int,

	/// <summary>E.g, 12.766</summary>
	Float,

	/// <summary>E.g, 78409479</summary>
	Double,

	/// <summary>E.g, true or false</summary>
	Bool,

	/// <summary>E.g, 1982-09-24</summary>
	Date,

	/// <summary>E.g, 1982-09-24T23:15:00.000Z (or even 14:59:30.365+04:00)</summary>
	DateTime,

	/// <summary>A list of strings, treated together (usually as a comma-delimited line buffer)</summary>
	StringList,

	/// <summary>Not an actual type - the number of known types</summary>
	Count
};
