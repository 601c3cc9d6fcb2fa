using System.Collections.Generic;
using UnityEngine;

/* class TreasureClass : ScriptableObject
	id			: unique, but not necessary
	nameId		: unique, identification
	group		: for search label: group of items containing types(b|p|g), unique, used for probability external file
	lvl			: groups can have more than one treasureclass, this id is used for search label: ID_[level]
	chance*		: add*[i]: add null to first item, item for probability, calculated from fun.ProbTable(), all added must be 100%
*/

public class TreasureClass : ScriptableObject {
	public int									id;
	public string								nameID;
	public int									group;
	public int									lvl;
	public int									picks;
	public float								chanceUnique;
	public float								chanceSet;
	public float								chanceRare;
	public float								chanceMagic;
	public float								chanceNodrop;
	public TreasureClass						gold;		// gold
	[Header("Gold Chance absolut%")]
	public float								goldChance;
	public TreasureClass[]						treasure;
	public float[]								chanceTreasure;
	public int									Qlvl;
	public eItemType							autoTcType;
	public eWeaponType							weaponType;
	public bool									twoHand;
	[HideInInspector]
	public bool									fromStore;
	
	/// <summary>
	/// Builds one result list for TC. Each pick walks from TC down through child TreasureClasses
	/// until it reaches a node with no children or rolls no drop. The four quality chances keep the
	/// highest value seen along the way.
	/// </summary>
	public List<TreasureClass>	Get(TreasureClass TC){
		List<TreasureClass>		tc1 = new List<TreasureClass>();
		for (int m = 0; m < TC.picks; m++){											//different items i.e. picks 2 = "ring3"
			TreasureClass		tc = TC; 											//select first picks item and assign probability
			float[]				probability = new float[4]{0f, 0f, 0f, 0f};
			while (tc.treasure.Length > 0) {
				if (tc.chanceUnique > probability[0]) probability[0] = tc.chanceUnique;
				if (tc.chanceSet > probability[1]) probability[1] = tc.chanceSet;
				if (tc.chanceRare > probability[2]) probability[2] = tc.chanceRare;
				if (tc.chanceMagic > probability[3]) probability[3] = tc.chanceMagic;
				// Gold is rolled only at nodes that have children, and can be added once per such
				// node on the path. goldChance is a percent, so 25 gives a 0.25 chance each time.
				if ((tc.goldChance > 0) && (Random.value < (tc.goldChance/100f))) tc1.Add(tc.gold);		// added goldchance

				int				chanceAdd = 0;
				foreach(float chance in tc.chanceTreasure) chanceAdd += (int)chance;
				// No-drop weight competes with the summed child weights. For example, weights {60,
				// 40} and chanceNodrop 25 stop here with chance 25/125 = 0.2. Stopping at a node
				// with children adds nothing for this pick.
				if ((chanceAdd <= 0) || ((tc.chanceNodrop > 0) && (Random.value <= (tc.chanceNodrop / ((float)chanceAdd + tc.chanceNodrop))))){
					break;
				}
				else {
					// rand is an integer in [0, chanceAdd). With {60, 40}, 0..59 picks treasure[0]
					// and 60..99 picks treasure[1]. chanceTreasure needs at least as many entries
					// as treasure.
					int			rand = Random.Range(0, chanceAdd);
					float		add = 0;
					for (int i = 0; i < tc.treasure.Length; i++){
						if ((rand < tc.chanceTreasure[i] + add)&&(rand >= add)){
							tc = tc.treasure[i];
							break;
						}
						add += tc.chanceTreasure[i];
					}
				}
			}
			// generated ring without going to other treasureClass (TC.picks = 5 and rings are in treasure[0].treasure array)
			if (tc.treasure.Length == 0) {
				if (tc.chanceUnique > probability[0]) probability[0] = tc.chanceUnique;
				if (tc.chanceSet > probability[1]) probability[1] = tc.chanceSet;
				if (tc.chanceRare > probability[2]) probability[2] = tc.chanceRare;
				if (tc.chanceMagic > probability[3]) probability[3] = tc.chanceMagic;
				// A fresh instance carries the raised chances, so the shared asset tc keeps its
				// own values.
				TreasureClass tc2 = ScriptableObject.CreateInstance<TreasureClass>();
				tc2.id = tc.id;
				tc2.name = tc.name;
				tc2.nameID = tc.nameID;
				tc2.group = tc.group;
				tc2.lvl = tc.lvl;
				tc2.picks = tc.picks;
				tc2.chanceUnique = probability[0];
				tc2.chanceSet = probability[1]; 
				tc2.chanceRare = probability[2];
				tc2.chanceMagic = probability[3];
				tc2.chanceNodrop = tc.chanceNodrop;
				tc2.Qlvl = tc.Qlvl;
				tc2.autoTcType = tc.autoTcType;		//must be here too to avoid missing values
				tc2.weaponType = tc.weaponType;
				tc2.twoHand = tc.twoHand;
				// fromStore comes from the starting TC, not from the leaf.
				tc2.fromStore = TC.fromStore;
				tc1.Add(tc2);
			}
		}
		return tc1;
	}

	public override string ToString () {
		return string.Format ("<TreasureClass>ID:{0:0}, [{1}], Group:{2:0}, Picks:{3:0}, contains {4:0} TreasureClasses", id, name, group, picks, treasure.Length);
	}

	/// <summary>
	/// Sorts ascending by Qlvl.
	/// </summary>
	public static int	CompareQLvl(TreasureClass a, TreasureClass b){	//needed for List.Sort()
		return a.Qlvl.CompareTo(b.Qlvl);
	}
}
