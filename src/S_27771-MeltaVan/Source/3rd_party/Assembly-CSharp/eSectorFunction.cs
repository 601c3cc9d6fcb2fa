/// <summary>
/// Twelve sector functions; special1 through special4 are 4 to 7, and entity1 through entity4 are 8
/// to 11.
/// </summary>
public enum eSectorFunction
{
	standard,
	start,
	goal,
	exitToHub,
	special1,
	special2,
	special3,
	special4,
	entity1,
	entity2,
	entity3,
	entity4
}
