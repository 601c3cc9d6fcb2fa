/// <summary>
/// Four property modification modes valued 0 to 3, with add as the default value.
/// </summary>
public enum ePropModType
{
	add,
	multiply,
	assign,
	translate
}
