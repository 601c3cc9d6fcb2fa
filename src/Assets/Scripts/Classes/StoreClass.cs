/*
 * Per-store state: a level, a visited flag and a list of item arrays.
 */
using System.Collections.Generic;

public class StoreClass {
	public int level;
	public bool visited;
	public List<ItemClass[]> bag;
}
