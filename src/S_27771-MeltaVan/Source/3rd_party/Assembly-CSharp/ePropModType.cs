public enum ePropModType
{
	add,
	multiply,
	assign
}
