public enum eNPCFunction
{
	merchant,
	crafter
}
