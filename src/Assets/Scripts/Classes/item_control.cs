/*
 * Builds loot and shop items from data assets under Resources. Initialize loads the treasure
 * classes, base, unique, set and gold items and the affix lists, and must run first because those
 * arrays start empty. ItemDrop turns each entry of an expanded treasure class into an item through
 * GetItemFromTC: it picks a base near the class's quality level, rolls quality, falls from unique
 * to set to rare when no unused match exists, then sets up, scales, adds affixes and prices.
 * GetItem follows the same path for a requested type and quality. Unique and set names already
 * seen are tracked so they are not chosen again.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class item_control : MonoBehaviour {
	/// <summary>
	/// Magic-find value fed into RollItemQualityFromTC; larger values shrink the ratio and make
	/// better qualities likelier, with diminishing returns set by each ItemRatio.EMF.
	/// </summary>
	public float			findMagic = 0f;
	/// <summary>
	/// Fraction of the average gold amount added to the minimum gold roll. For example, at 0.5 with
	/// an average of 11, the minimum becomes 1 + 5.5 = 6.5.
	/// </summary>
	public float			findGold = 0f;


	#region Sound-Clips
	[Header("Audio Files")]
	public AudioClip[]		sfxBlockArrow;
	public AudioClip[]		sfxBlockBlade;
	public AudioClip[]		sfxBlockBlunt;
	public AudioClip[]		sfxBlockStab;

	public AudioClip[]		sfxImpactArrow;
	public AudioClip[]		sfxImpactBlade;
	public AudioClip[]		sfxImpactBlunt;
	public AudioClip[]		sfxImpactStab;

	public AudioClip[]		sfxAttackArrow;
	public AudioClip[]		sfxAttackSmall;
	public AudioClip[]		sfxAttackMedium;
	public AudioClip[]		sfxAttackLarge;
	#endregion

	#region Item-Properties
	/// <summary>
	/// Base gold amount that GetItemFromTC scales by 1.15 per monster level and by the treasure
	/// class level; it also anchors the log used to choose the gold-stack model.
	/// </summary>
	[Header("max. Gold on Level 1")]
	public float			goldBase;

	/// <summary>
	/// One tuning row for a quality roll: quality is the base ratio, divisor converts the level gap
	/// into ratio loss, min floors the result and EMF bounds how much magic find can help.
	/// </summary>
	[System.Serializable]
	public struct ItemRatio {
		public float		quality;
		public float		divisor;
		public float		min;
		public float		EMF;
	}
	/// <summary>
	/// Entries 0 to 3 serve RollItemQualityFromTC in the order unique, set, rare, magic, and
	/// entries 4 and 5 serve SetBaseQualityValues, so the array needs at least six rows.
	/// </summary>
	[Header("Item Quality")]
	public ItemRatio[]		itemRatio;

	[Header("ItemCost")]
	public float			propertyBaseCost;
	/// <summary>
	/// Indexed by the integer value of eItemQuality, by eItemType and by eWeaponType respectively,
	/// so each array must cover every enum value that can reach CalculateItemCost.
	/// </summary>
	public float[]			qualityCostFactor;
	public float[]			itemTypeBaseCost;
	public float[]			weaponTypeBaseCost;
	/// <summary>
	/// Applied to two-handed weapons except bows, crossbows and spears.
	/// </summary>
	public float			twoHandMultiplier;
	public float			overallScaleFactor;
	/// <summary>
	/// Buy price is the sell price times merchantCharge, and gambler price uses GamblerCharge on a
	/// property-weighted base.
	/// </summary>
	public float			merchantCharge;
	public float			GamblerCharge;
	#endregion

	#region Quest-Items-Drop-Protection
	/// <summary>
	/// Names of unique and set items the player has seen. The check methods append to them, so one
	/// check both tests and reserves a name.
	/// </summary>
	public List<string>		foundUniqueItems;
	public List<string>		foundSetItems;
	#endregion

	#region Treasure-Class
	/// <summary>
	/// Outer index is the eLootType value, inner array is every TreasureClass asset in the matching
	/// folder, filled by Initialize.
	/// </summary>
	public TreasureClass[][]	treasureType;
	#endregion

	#region Item-Properties
	/// <summary>
	/// Empty until Initialize runs, so item lookups before that find nothing: GetItem returns null
	/// and drop rolls return null.
	/// </summary>
	private BaseItemClass[]	baseItem = new BaseItemClass[0];
	private BaseItemClass[]	uniqueItem = new BaseItemClass[0];
	private BaseItemClass[]	setItem = new BaseItemClass[0];
	private BaseItemClass[] goldStack = new BaseItemClass[0];
	private AffixClass[]	listPrefix = new AffixClass[0];
	private AffixClass[]	listSuffix = new AffixClass[0];
	#endregion


	#region UNITY MAIN
	/// <summary>
	/// Loads all data sets from Resources. The slot numbers are fixed per folder and are not in
	/// folder order (rare helm is 10, rare potion 16), so any lookup by eLootType must match these
	/// numbers.
	/// </summary>
	public void Initialize () {
		// Sized from the eLootType name count; a slot not assigned below stays null.
		treasureType = new TreasureClass[System.Enum.GetNames(typeof(eLootType)).Length][];
		treasureType[ 0] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/03_Mon_Standard");	// std Monster
		treasureType[ 1] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/03_Mon_Champ");		// champ Monsters
		treasureType[ 2] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/03_Mon_Rare");		// rare Monsters
		treasureType[ 3] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/03_Mon_Super");		// Super / Unique Monsters
		treasureType[ 4] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/02_Chest_Standard");// Chest
		treasureType[ 5] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/02_Chest_Good");	// Good Chest
		treasureType[ 6] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/04_Jeweler");		// Jeweler
		treasureType[ 7] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/02_Chest_Unique");	// Unique Chest
		treasureType[ 8] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Melee");	// rare Melee
		treasureType[ 9] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Ranged");	// rare Ranged
		treasureType[16] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Potion");	// rare Potion
		treasureType[11] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Armor");	// rare Armor
		treasureType[10] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Helm");		// rare Helm
		treasureType[14] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Shield");	// rare Shield
		treasureType[13] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Gloves");	// rare Gloves
		treasureType[12] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Boots");	// rare Boots
		treasureType[15] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Jewelry");	// rare Jewelry
		treasureType[17] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Armor");// Merchant Armor
		treasureType[20] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Boots");// Merchant Boots
		treasureType[19] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Gloves");//Merchant Gloves
		treasureType[18] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Helm");	// Merchant Helm
		treasureType[22] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Melee");//Merchant melee
		treasureType[24] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Potion");//Merchant Potion
		treasureType[23] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Ranged");//Merchant Ranged
		treasureType[21] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Shield");// Merchant Shield

		// Base items, uniques, set items and gold stacks share BaseItemClass; the gold array is
		// indexed by a stage from 0 to 8 in the gold roll, so it needs nine entries.
		baseItem   = Resources.LoadAll<BaseItemClass>("Data/BaseItem");
		uniqueItem = Resources.LoadAll<BaseItemClass>("Data/BaseItemUnique");
		setItem    = Resources.LoadAll<BaseItemClass>("Data/SetItem");
		goldStack  = Resources.LoadAll<BaseItemClass>("Data/Gold");
		
		listSuffix = Resources.LoadAll<AffixClass>("Data/Affix/Suffix");
		listPrefix = Resources.LoadAll<AffixClass>("Data/Affix/Prefix");
	}
	#endregion


	#region ITEM-DROP
	/// <summary>
	/// Expands the given treasure class through its Get method and makes one item per resulting
	/// class; entries that produce no item are dropped, so the list can be shorter than the
	/// expansion or empty.
	/// </summary>
	public List<ItemClass> ItemDrop(TreasureClass treasureClass, int mLvl, bool noCrap = false, bool analize = false) {
		List<ItemClass> itemList = new List<ItemClass>(); 
		List<TreasureClass> listTC = treasureClass.Get(treasureClass);
		foreach (TreasureClass TC in listTC) {
			ItemClass newItem = new ItemClass();

			// In analysis mode only base type and quality are rolled, which is enough to gather
			// drop statistics without loading models or pricing.
			if (!analize) {
				newItem = GetItemFromTC(TC, mLvl, noCrap);
			} else {
				newItem = GetItemStatistics(TC, mLvl, noCrap);
			}
			
			if (newItem != null) {
				itemList.Add(newItem);
			}
		}

		return itemList;
	}
	
	/// <summary>
	/// Makes an item of a chosen type and quality, as for a merchant. It marks the item as from a
	/// merchant and identifies it before returning, so durability ends full and properties are
	/// already applied. Returns null when no base item of that type exists.
	/// </summary>
	public ItemClass GetItem(eItemType itemType, eItemQuality quality, int lvl, eWeaponType weaponType = eWeaponType.all, bool twoHand = false, int monLvl = 0, bool noCrap = false)
	{
		// A monster level of 0 means "use the item level" for the affix roll.
		if(monLvl==0)
			monLvl=lvl;
		
		BaseItemClass baseClass = ScriptableObject.CreateInstance("BaseItemClass") as BaseItemClass;
		int pos = -1;
		// Keeps the matching base with the highest qLvl not above lvl. If none is at or below lvl,
		// the first match stays. Example with lvl 5 and qLvls 8, 3, 6, 4: start at 8, switch to 3
		// because 8 exceeds lvl, skip 6, switch to 4.
		for(int loop=0; loop < baseItem.Length; loop++)
		{
			// Weapons must also match weapon type and hand count; other types match on type alone.
			if(baseItem[loop].type == eItemType.melee || baseItem[loop].type == eItemType.ranged) {
				if(baseItem[loop].type == itemType && baseItem[loop].wType == weaponType && baseItem[loop].twoHand == twoHand) {
					if(pos>=0){
						if(baseItem[loop].qLvl<=lvl && (baseItem[loop].qLvl > baseItem[pos].qLvl || baseItem[pos].qLvl > lvl)){
							pos=loop;
						}
					} else {
						pos=loop;
					}
				}
			} else {
				if(baseItem[loop].type == itemType) {
					if(pos>=0){
						if(baseItem[loop].qLvl<=lvl && (baseItem[loop].qLvl > baseItem[pos].qLvl || baseItem[pos].qLvl > lvl)){
							pos=loop;
						}
					} else {
						pos=loop;
					}	
				}
			}
		}
		
		if(pos<0)
			return null;

		baseClass=baseItem[pos];
		
		ItemClass newItem = new ItemClass();
			newItem.quality		= quality;
			newItem.property	= new List<PropertyClassNew>();
		
		// Falls through quality tiers: a unique with no fitting or no unused entry becomes set,
		// and a set that fails becomes rare, so the next block can still act on the downgraded
		// value.
		if(newItem.quality == eItemQuality.unique)
		{
			BaseItemClass checkForUnique = CheckForUnique(baseClass);
			// The already-dropped check records the name when it returns false, so this unique is
			// reserved from now on.
			if(checkForUnique!=null && !UniqueItemAlreadyDroped(checkForUnique.nameID) ) {		
				baseClass=checkForUnique;
				newItem.property = GetFixedProperties(baseClass);
			}
			else
				newItem.quality=eItemQuality.set;
		}

		if(newItem.quality == eItemQuality.set)
		{
			BaseItemClass checkForSet = CheckForSetItem(baseClass);
			if(checkForSet!=null && !SetItemAlreadyDroped(checkForSet.nameID) ) {		
				baseClass=checkForSet;
				newItem.property = GetFixedProperties(baseClass);
			}
			else
				newItem.quality=eItemQuality.rare;
		}
		
		// Components must exist before IdentifyItem, which writes property values into them.
		newItem.component			= GetComponents(baseClass);
		
		newItem						= SetupNewItem(newItem, baseClass);		
		newItem.examined			= false;

		newItem = AdjustItemStats (newItem, baseClass);

		// Only magic and rare get random affixes; uniques and sets keep the fixed properties
		// copied above.
		if(newItem.quality==eItemQuality.magic || newItem.quality == eItemQuality.rare) {
			newItem = AddRandomProperties(monLvl, newItem, noCrap);
		}

		newItem					= CalculateItemCost(newItem);
		newItem.fromMerchant	= true;

		if(!newItem.identified)		
			newItem				= IdentifyItem(newItem);
		
		return newItem;
	}
	
	/// <summary>
	/// Rolls one item from a treasure class: gold when the class is of gold type, otherwise a
	/// random base near the class's quality level. Quality is then rolled from the class's chances,
	/// and the item is set up, scaled, given affixes and priced but left unidentified if it has
	/// properties.
	/// </summary>
	private ItemClass GetItemFromTC(TreasureClass TC, int mLvl, bool noCrap = false)
	{
		BaseItemClass baseClass = ScriptableObject.CreateInstance("BaseItemClass") as BaseItemClass;

		if(TC.autoTcType == eItemType.gold) {
			// Average gold grows 15 percent per monster level. Example: goldBase 10, mLvl 0, Qlvl
			// 100 gives 10 × 1 × 1 + 1 = 11; with findGold 0 the roll lies between 1 and 11.
			float avgGold = (goldBase*Mathf.Pow(1.15f, (float)mLvl)*TC.Qlvl/100f)+1f;
			float minGold = 1f + avgGold * findGold;
			float maxGold = Random.Range(minGold, avgGold);
			// Stage is the 1.15-based log of the amount over goldBase, divided by four and clamped
			// to 0..8. Example: 8 gold with base 10 gives log ≈ -1.6, cast to -1, divided to 0, so
			// stack 0 is used.
			int goldStage = (int)Mathf.Log((maxGold/goldBase),1.15f);
				goldStage = Mathf.FloorToInt(goldStage / 4);

			if(goldStage > 8)
				goldStage = 8;
			if(goldStage < 0)
				goldStage = 0;
			
			baseClass = goldStack[goldStage];
			// The amount is written onto the chosen gold asset; SetupNewItem copies goldValue into
			// priceSell, which is how the stack carries its value.
			baseClass.goldValue = (int)maxGold;
		} else {		
			List<BaseItemClass> baseClassList = new List<BaseItemClass>();
			int useQlvl=TC.Qlvl;
			
			// Searches a three-level window of base qLvl, (useQlvl-3, useQlvl], and moves the
			// window down by three until a match is found. Example for Qlvl 10: windows 8–10, 5–7,
			// 2–4, then -1–1.
			do {
				for(int loop=0; loop < baseItem.Length; loop++)
				{

					if(TC.autoTcType == eItemType.melee || TC.autoTcType == eItemType.ranged) {
						if(baseItem[loop].type == TC.autoTcType && baseItem[loop].wType == TC.weaponType && baseItem[loop].twoHand == TC.twoHand && baseItem[loop].qLvl <= useQlvl && baseItem[loop].qLvl > (useQlvl-3)) {
							baseClassList.Add(baseItem[loop]);
						}
					} else {
						if(baseItem[loop].type == TC.autoTcType && baseItem[loop].qLvl <= useQlvl && baseItem[loop].qLvl > (useQlvl-3)) {	
							baseClassList.Add(baseItem[loop]);
						}
					}
				}
				// The list only gains entries in the pass that finds a match, so the first
				// non-empty window is the one sampled, each entry equally likely.
				if(baseClassList.Count>0) {
					baseClass=baseClassList[Random.Range(0, baseClassList.Count)];
					break;
				}
				useQlvl-=3;
			}
			while(useQlvl>0);

			if(baseClassList.Count==0)
				return null;
		}
		ItemClass		newItem	= new ItemClass();
		newItem.property = new List<PropertyClassNew>();
		
		// Gold keeps the default quality from ItemClass; it is reset to normal after setup.
		if (baseClass.type != eItemType.gold)
			newItem.quality = RollItemQualityFromTC(TC, mLvl, baseClass.qLvl);
			
		if(newItem.quality == eItemQuality.unique)
		{
			BaseItemClass checkForUnique = CheckForUnique(baseClass);
			if(checkForUnique!=null && !UniqueItemAlreadyDroped(checkForUnique.nameID) ) {		
				baseClass=checkForUnique;
				newItem.property=GetFixedProperties(baseClass);
			}
			else
				newItem.quality=eItemQuality.set;
		}

		if(newItem.quality == eItemQuality.set)
		{
			BaseItemClass checkForSet = CheckForSetItem(baseClass);
			if(checkForSet!=null && !SetItemAlreadyDroped(checkForSet.nameID) ) {		
				baseClass=checkForSet;
				newItem.property=GetFixedProperties(baseClass);
			}
			else
				newItem.quality=eItemQuality.rare;
		}
		
		newItem.component = GetComponents(baseClass);
		
		newItem = SetupNewItem(newItem, baseClass);		
		// Gold returns here with no stats, properties or price calculation.
		if(newItem.type == eItemType.gold) {
			newItem.quality = eItemQuality.normalQ;
			return newItem;
		}
		
		newItem.examined = false;
		
		// Low quality never comes from a store class. Otherwise low quality gets a second roll
		// that may raise it.
		if(newItem.quality == eItemQuality.lowQ && TC.fromStore) {
			newItem.quality = eItemQuality.normalQ;
		}
		if(newItem.quality == eItemQuality.lowQ) {
			newItem = SetBaseQualityValues(mLvl, newItem);
		}
		
		newItem = AdjustItemStats (newItem, baseClass);

		if(newItem.quality == eItemQuality.magic || newItem.quality == eItemQuality.rare)		{
			newItem = AddRandomProperties(mLvl, newItem, noCrap);
		}

		newItem = CalculateItemCost(newItem);
		
		// Items with properties stay unidentified until IdentifyItem applies them; plain items
		// count as identified.
		if(newItem.property.Count>0) {
			newItem.identified = false;
		} else {
			newItem.identified = true;
		}
		
		return newItem;
	}

	/// <summary>
	/// Lightweight copy of GetItemFromTC for statistics. It uses the same gold and base selection
	/// and the same quality roll, but returns only type, weapon type, hand count and quality,
	/// marked identified.
	/// </summary>
	ItemClass GetItemStatistics(TreasureClass TC, int mLvl, bool noCrap = false)
	{
		BaseItemClass baseClass = ScriptableObject.CreateInstance("BaseItemClass") as BaseItemClass;
		
		if (TC.autoTcType == eItemType.gold) {
			float avgGold = (goldBase * Mathf.Pow (1.15f, (float)mLvl) * TC.Qlvl / 100f) + 1;
			float minGold = 1f + avgGold * findGold;
			float maxGold = Random.Range (minGold, avgGold);
			int goldStage = (int)Mathf.Log ((maxGold / goldBase), 1.15f);
			goldStage = Mathf.FloorToInt (goldStage / 4);
		
			if (goldStage > 8)
				goldStage = 8;
			if (goldStage < 0)
				goldStage = 0;
		
			baseClass = goldStack [goldStage];
			baseClass.goldValue = (int)maxGold;
		} else {		
			List<BaseItemClass> baseClassList = new List<BaseItemClass> ();
			int useQlvl = TC.Qlvl;
		
			do {
				for (int loop = 0; loop < baseItem.Length; loop++) {
				
					if (TC.autoTcType == eItemType.melee || TC.autoTcType == eItemType.ranged) {
						if (baseItem [loop].type == TC.autoTcType && baseItem [loop].wType == TC.weaponType && baseItem [loop].twoHand == TC.twoHand && baseItem [loop].qLvl <= useQlvl && baseItem [loop].qLvl > (useQlvl - 3)) {
							baseClassList.Add (baseItem [loop]);
						}
					} else { 
						if (baseItem [loop].type == TC.autoTcType && baseItem [loop].qLvl <= useQlvl && baseItem [loop].qLvl > (useQlvl - 3)) {	
							baseClassList.Add (baseItem [loop]);
						}
					}
				}
				if (baseClassList.Count > 0) {
					baseClass = baseClassList [Random.Range (0, baseClassList.Count)];
					break;
				}
				useQlvl -= 3;
			} while(useQlvl > 0);
		
			if (baseClassList.Count == 0)
				return null;
		}

		ItemClass newItem = new ItemClass ();
		if (baseClass.type != eItemType.gold)
			newItem.quality = RollItemQualityFromTC (TC, mLvl, baseClass.qLvl);

		newItem.type = baseClass.type;
		newItem.wType = baseClass.wType;
		newItem.twoHand = baseClass.twoHand;
		newItem.identified = true;
		
		return newItem;
	}
	#endregion
	
	
	#region GET FIXED PROPERTIES
	/// <summary>
	/// Turns a unique or set asset's stored property list into fresh PropertyClassNew objects.
	/// Values come from the asset entry and every other field from the referenced property
	/// definition. Logs and returns null when the asset has no stored properties.
	/// </summary>
	private List<PropertyClassNew> GetFixedProperties(BaseItemClass item)
	{
		if(item.tempProp.Count>0)
		{
			List<PropertyClassNew> fixedProperty = new List<PropertyClassNew>();
			foreach(BaseItemClass.strProp tmpProp in item.tempProp) {
				PropertyClassNew prop = new PropertyClassNew();
					prop.description	= tmpProp.property.description;
					prop.execMode		= tmpProp.property.execMode;
					prop.impDesc		= tmpProp.property.impDesc;
					prop.itemComponent	= tmpProp.property.itemComponent;
					prop.modType		= tmpProp.property.modType;
					prop.value			= tmpProp.value;
					prop.bigValue		= tmpProp.property.bigValue;
					prop.costMultiplier	= tmpProp.property.costMultiplier;
					prop.totalComponent	= tmpProp.property.totalComponent;
				fixedProperty.Add(prop);
			}
			return fixedProperty;
		}
		
		Debug.Log("no unique-properties found in "+item.nameID);
		return null;
	}
	#endregion

	
	#region ITEM-QUALITY-RATIO
	/// <summary>
	/// Tries unique, set, rare and magic in that order and stops at the first success; otherwise
	/// the default lowQ stays. A tier with zero chance in the class is skipped. On success the
	/// result is the eItemQuality with value index plus one.
	/// </summary>
	private eItemQuality RollItemQualityFromTC(TreasureClass TC, int mLvl, int qLvl) {
		eItemQuality newQuality = eItemQuality.lowQ;

		float[] magicFind=new float[4] { TC.chanceUnique, TC.chanceSet, TC.chanceRare, TC.chanceMagic};
		
		for(int loop=0; loop<4; loop++) {
			if(magicFind[loop]>0) {
				// The ratio shrinks as the monster level exceeds the item level. Example: quality
				// 400, divisor 1, mLvl 10, qLvl 5 gives (400 - 5) × 128 = 50560.
				float qualityRatio = itemRatio[loop].quality;
				qualityRatio -= (mLvl - qLvl) / itemRatio[loop].divisor;
				qualityRatio *= 128;

				// Magic find is damped by EMF. Example: findMagic 100, EMF 250 gives 100 × 250 /
				// 350 ≈ 71.4, so the ratio is multiplied by 100 / 171.4 ≈ 0.58.
				float qualityFactor = findMagic * itemRatio[loop].EMF / (itemRatio[loop].EMF+findMagic);
					  qualityRatio *= 100 / (100 + qualityFactor);
				
				if(qualityRatio < itemRatio[loop].min)
					qualityRatio = itemRatio[loop].min;
				
				// The class chance, out of 1024, removes part of the ratio. Example: chance 512
				// halves 50560 to 25280, and the tier then succeeds when a draw from 0 to 25280 is
				// below 128, about 0.5 percent.
				float maxRatio = qualityRatio * magicFind[loop] / 1024f;
					  qualityRatio -= maxRatio;
				
				if(Random.Range (0, qualityRatio) < 128) {
					loop++;
					newQuality = (eItemQuality)loop;
					break;
				}
			}
		}
		return newQuality;
	}
	#endregion

	
	#region UNIQUE ITEM
	/// <summary>
	/// Returns a random unique whose type matches and whose qLvl is at or below the base item's, or
	/// null with a log when none fits.
	/// </summary>
	private BaseItemClass CheckForUnique(BaseItemClass item)
	{
		List<BaseItemClass> foundUnique = new List<BaseItemClass>();
		for(int loop=0; loop < uniqueItem.Length; loop++) {
			if(uniqueItem[loop].qLvl <= item.qLvl && uniqueItem[loop].type == item.type) {
				foundUnique.Add (uniqueItem[loop]);
			}
		}
		if(foundUnique.Count>0) {	
			return foundUnique[Random.Range(0, foundUnique.Count)];
		}
			
		Debug.Log("Cannot find proper UniqueItem for "+item.type.ToString()+" QualityLevel:"+item.qLvl);
		return null;
	}
	#endregion


	#region SET ITEM
	/// <summary>
	/// Same rule as CheckForUnique, applied to set items.
	/// </summary>
	private BaseItemClass CheckForSetItem(BaseItemClass item)
	{
		List<BaseItemClass> foundSet = new List<BaseItemClass>();
		for(int loop=0; loop < setItem.Length; loop++) {
			if(setItem[loop].qLvl <= item.qLvl && setItem[loop].type == item.type) {
				foundSet.Add (setItem[loop]);
			}
		}
		if(foundSet.Count>0) {	
			return foundSet[Random.Range(0, foundSet.Count)];
		}
		
		Debug.Log("Cannot find proper SetItem for "+item.type.ToString()+" QualityLevel:"+item.qLvl);

		return null;
	}
	#endregion
	
	
	#region GET COMPONENT-LIST FOR ITEM
	/// <summary>
	/// Every component starts at zero so additive properties accumulate from nothing. Armor-like
	/// types, shields, potions and weapons each get their own set; any other type, gold for
	/// example, gets an empty list.
	/// </summary>
	private List<ItemComponent> GetComponents(BaseItemClass item)
	{
		List<ItemComponent> components = new List<ItemComponent>();

		// Setup component-list - also to catch failed property connections
		switch(item.type) {
		case eItemType.armor:
		case eItemType.helm:
		case eItemType.gloves:
		case eItemType.boots:
			components.Add (new ItemComponent(eItemCompType.Item_durability	,0));
			components.Add (new ItemComponent(eItemCompType.Item_defAdd		,0));
			components.Add (new ItemComponent(eItemCompType.Item_defProc		,0));
			break;
		case eItemType.shield:
			components.Add (new ItemComponent(eItemCompType.Item_durability	,0));
			components.Add (new ItemComponent(eItemCompType.Item_defAdd		,0));
			components.Add (new ItemComponent(eItemCompType.Item_defProc		,0));
			components.Add (new ItemComponent(eItemCompType.Item_blockChance	,0));
			components.Add (new ItemComponent(eItemCompType.Item_blockRate	,0));
			break;
		case eItemType.potion:
			components.Add (new ItemComponent(eItemCompType.Item_potionMax	,0));
			components.Add (new ItemComponent(eItemCompType.Item_PotionReg	,0));
			components.Add (new ItemComponent(eItemCompType.Item_PotionPort	,0));
			break;
		case eItemType.melee:
		case eItemType.ranged:
			components.Add (new ItemComponent(eItemCompType.Item_durability	,0));
			components.Add (new ItemComponent(eItemCompType.Item_damMinAdd	,0));
			components.Add (new ItemComponent(eItemCompType.Item_damMaxAdd	,0));
			components.Add (new ItemComponent(eItemCompType.Item_damAdd		,0));
			components.Add (new ItemComponent(eItemCompType.Item_damProc		,0));
			components.Add (new ItemComponent(eItemCompType.Item_aSpeed		,0));
			components.Add (new ItemComponent(eItemCompType.Item_damFire		,0));
			components.Add (new ItemComponent(eItemCompType.Item_DamPoison	,0));
			components.Add (new ItemComponent(eItemCompType.Item_bleedChance	,0));
			components.Add (new ItemComponent(eItemCompType.Item_damIce		,0));
			break;
		}

		return components;
	}
	#endregion
	
	
	#region SETUP NEW ITEM
	/// <summary>
	/// Copies base data into the item and loads its body model, drop model, icon, set data and drop
	/// sound from their Resources paths. Each path that is null or empty leaves the loaded field
	/// null. Durability starts at 0 and is set later by AdjustItemStats or IdentifyItem.
	/// </summary>
	private ItemClass SetupNewItem (ItemClass newItem, BaseItemClass item)
	{
		newItem.nameID			= item.nameID;
		newItem.armorSlot		= item.armorSlot;

		newItem.modelBodyPath	= item.modelBodyPath;
		if(string.IsNullOrEmpty(newItem.modelBodyPath))
			newItem.modelBody= null;
		else
			newItem.modelBody= Resources.Load<GameObject>(newItem.modelBodyPath);

		newItem.modelDropPath	= item.modelDropPath;
		if(string.IsNullOrEmpty(newItem.modelDropPath))
			newItem.modelDrop= null;
		else
			newItem.modelDrop= Resources.Load<GameObject>(newItem.modelDropPath);

		newItem.iconTexturePath	= item.iconTexturePath;
		if(string.IsNullOrEmpty(newItem.iconTexturePath))
			newItem.icon= null;
		else
			newItem.icon= Resources.Load<Texture2D>(newItem.iconTexturePath);

		newItem.iconSize		= item.iconSize;
		newItem.invBig			= item.invBig;
		newItem.maxDurability	= item.maxDurability;
		newItem.durability		= 0;

		newItem.setDataPath		= item.setDataPath;
		if(string.IsNullOrEmpty(newItem.setDataPath))
			newItem.setData= null;
		else
			newItem.setData= Resources.Load<SetItemClass>(newItem.setDataPath);
		newItem.setItemID		= item.setItemID;
		
		newItem.qLvl			= item.qLvl;
		newItem.type			= item.type;
		newItem.weight			= item.weight;
		newItem.reqStrength		= item.reqStrength;
		newItem.reqDexterity	= item.reqDexterity;
		newItem.reqVitality		= item.reqVitality;
		newItem.reqLevel		= item.reqLevel;
		// For gold this is the rolled stack amount; for other items it is the base value that
		// AdjustItemStats scales and CalculateItemCost later overwrites.
		newItem.priceSell		= item.goldValue;
		newItem.weight			= item.weight;

		// Weapon Parts
		newItem.wType			= item.wType;
		newItem.twoHand			= item.twoHand;
		newItem.attSpeed		= item.attSpeed;
		newItem.fireDamage		= item.fireDamage;
		newItem.iceDamage		= item.iceDamage;
		newItem.bleedChance		= item.bleedChance;
		newItem.poisonDamage	= item.poisonDamage;
		newItem.strDamBonus		= item.strDamBonus;
		newItem.dexDamBonus		= item.dexDamBonus;
		
		// Armor Parts
		newItem.defense			= Random.Range(item.minDefense, item.maxDefense+1);
		newItem.blockChance		= item.blockChance;
		newItem.blockRate		= item.blockRate;

		// Ranged Weapon part
		newItem.attackRange		= item.attackRange;
		
		// Potion parts
		newItem.potionLifeMax	= item.potionLifeMax;
		// Potions start full.
		newItem.potionLife		= item.potionLifeMax;
		newItem.potionLifeReg	= item.potionLifeReg;
		newItem.potionPullSize	= item.potionPullSize;


		// Load DropSound
		newItem.dropSoundPath		= item.dropSoundPath;
		if(string.IsNullOrEmpty(newItem.dropSoundPath))
			newItem.sfxDrop	= null;
		else
			newItem.sfxDrop	= Resources.Load<AudioClip>(newItem.dropSoundPath);
		
		// Load sound-clips
		newItem = AddAudioClips(newItem);
		return newItem;
	}
	#endregion
	
	
	#region NEW QUALITY BASE VALUES
	/// <summary>
	/// Second chance for a low-quality roll, using itemRatio rows 4 and 5 without magic find or
	/// class chance. Success gives the quality with value 5 or 6; otherwise it stays lowQ.
	/// </summary>
	private ItemClass SetBaseQualityValues (int mLvl, ItemClass newItem)
	{
		newItem.quality		= eItemQuality.lowQ;
		
		for(int loop=4; loop<6; loop++) {
			float qualityRatio	= (itemRatio[loop].quality - (mLvl - newItem.qLvl) / itemRatio[loop].divisor)*128;
			if(qualityRatio < itemRatio[loop].min)
				qualityRatio = itemRatio[loop].min;
			float qc = Random.Range(0, qualityRatio);
			if(qc < 128) {
				loop++;
				newItem.quality = (eItemQuality)loop;
				break;
			}
		}

		return newItem;
	}
	#endregion
	
	
	#region ADJUST ITEM
	/// <summary>
	/// Scales stats by a random factor from quality: 1 to 1.1 for highQ and better, 0.8 to 0.9 for
	/// normal, 0.6 to 0.7 for low. High and low quality also prefix a random adjective to the name.
	/// Types outside armor, weapons and potions are left as they are.
	/// </summary>
	private ItemClass AdjustItemStats (ItemClass newItem, BaseItemClass item)
	{
		float valueFactor = 0;
		string[] named=new string[0];
		
		if(newItem.type == eItemType.armor || newItem.type == eItemType.helm || newItem.type == eItemType.shield || newItem.type == eItemType.gloves || newItem.type == eItemType.boots) {
			switch(newItem.quality) {
			case eItemQuality.unique:
			case eItemQuality.set:
			case eItemQuality.rare:
			case eItemQuality.magic:
			case eItemQuality.highQ:
				if(newItem.quality == eItemQuality.highQ) {
					named = new string[4] { "Good ", "Noble ", "Refined ", "Splendid " };
					newItem.nameID = named[Random.Range (0, named.Length)] + newItem.nameID;
				}
				valueFactor = Random.Range (1f, 1.1f);
				break;
			case eItemQuality.normalQ:
				valueFactor = Random.Range (0.8f, 0.9f);
				break;
			case eItemQuality.lowQ:
				named = new string[8] { "Worn ", "Shabby ", "Seedy ", "Ablated ", "Raddled ", "Scuffed ", "Tatty ", "Torn " };
				newItem.nameID = named[Random.Range (0, named.Length)] + newItem.nameID;
				valueFactor = Random.Range (0.6f, 0.7f);
				break;
			}
			newItem.defense			= (int)(newItem.defense		* valueFactor);
			newItem.maxDurability	= (int)(newItem.maxDurability* valueFactor);
			// Rolls current durability in [3, maxDurability). Example: base 40 × 0.85 = 34, so
			// durability is 3 to 33. IdentifyItem later clamps it, or fills it for merchant items.
			newItem.durability		= Random.Range(3, newItem.maxDurability);

			newItem.priceSell		= (int)(newItem.priceSell	* valueFactor);
		} else if(newItem.type==eItemType.melee || newItem.type == eItemType.ranged) {
			switch(newItem.quality) {
			case eItemQuality.unique:
			case eItemQuality.set:
			case eItemQuality.rare:
			case eItemQuality.magic:
			case eItemQuality.highQ:
				if(newItem.quality == eItemQuality.highQ) {
					named = new string[5] { "Good ", "Edged ", "Hardened ", "Burnished ", "Polished " };
					newItem.nameID = named[Random.Range (0, named.Length)] + newItem.nameID;
				}
				valueFactor	= Random.Range (1f, 1.1f);
				break;
			case eItemQuality.normalQ:
				valueFactor	= Random.Range (0.8f ,0.9f);
				break;
			case eItemQuality.lowQ:
				named		= new string[7] { "Shoddy ", "Cracked ", "Battered ", "Worn ", "Dull ", "Aged ", "Brittle " };
				newItem.nameID = named[Random.Range (0, named.Length)] + newItem.nameID;
				valueFactor	= Random.Range (0.6f, 0.7f);
				break;
			}
			// Weapon damage is computed from the base item's figures, not from earlier item
			// values, so repeating this call does not compound.
			newItem.damMin			= item.minDamage		* valueFactor;
			newItem.damMax			= item.maxDamage		* valueFactor;
			newItem.maxDurability	= (int)(newItem.maxDurability*valueFactor);
			newItem.durability		= Random.Range(3, newItem.maxDurability);
			
			newItem.priceSell		= (int)(newItem.priceSell	* valueFactor);
		} else if(newItem.type==eItemType.potion) {
			switch(newItem.quality) {
			case eItemQuality.unique:
			case eItemQuality.set:
			case eItemQuality.rare:
			case eItemQuality.magic:
			case eItemQuality.highQ:
				if(newItem.quality == eItemQuality.highQ) {
					named = new string[4] { "Good ", "Bulging ", "Fine ", "Fertile "};
					newItem.nameID = named[Random.Range (0, named.Length)] + newItem.nameID;
				}
				valueFactor = Random.Range (1f, 1.1f);
				break;
			case eItemQuality.lowQ:
				named		= new string[4] { "Shoddy ", "Flawed ", "Aged ", "Moldy " };
				newItem.nameID = named[Random.Range (0, named.Length)] + newItem.nameID;
				valueFactor	= Random.Range (0.6f ,0.7f);
				break;
			case eItemQuality.normalQ:
				valueFactor	= Random.Range (0.8f ,0.9f);
				break;
			}
			// Potions scale only their maximum; potionLife keeps the value from setup until
			// identification resets it to the new maximum.
			newItem.potionLifeMax	*= valueFactor;

			newItem.priceSell		= (int)(newItem.priceSell	* valueFactor);
		}

		return newItem;
	}
	#endregion
	
	
	#region ADD RANDOM PROPERTIES
	/// <summary>
	/// Rolls affix counts, fetches prefixes and suffixes through GetAffix, raises the level
	/// requirement to the highest affix requirement and adds one property per affix property. Any
	/// earlier property list is replaced.
	/// </summary>
	private ItemClass AddRandomProperties (int mLvl, ItemClass newItem, bool noCrap = false)
	{
		newItem.property				= new List<PropertyClassNew>();
		
		if(newItem.quality==eItemQuality.magic || newItem.quality == eItemQuality.rare) {
			int quantityPrefix	= 0;
			int quantitySuffix	= 0;
			
			// Magic: half the time one prefix and one suffix; otherwise two prefixes or two
			// suffixes, each 25 percent overall, since the second draw is independent.
			if(newItem.quality==eItemQuality.magic) {
				if(Random.value<0.5) {
					quantityPrefix=1;
					quantitySuffix=1;
				} else if(Random.value<0.5) {
					quantityPrefix=2;
				} else {
					quantitySuffix=2;
				}
			}

			// Rare: 25 percent for 2 prefixes and 4 suffixes, then 37.5 percent each for 1+4 and
			// 1+3. Counts are upper limits, because GetAffix can return fewer.
			if(newItem.quality==eItemQuality.rare) {
				if(Random.value<0.25) {
					quantityPrefix=2;
					quantitySuffix=4;
				} else if(Random.value<0.5) {
					quantityPrefix=1;
					quantitySuffix=4;
				} else {
					quantityPrefix=1;
					quantitySuffix=3;
				}
			}

			if(quantityPrefix>0) {
				List<AffixClass> newPrefix = GetAffix("prefix", quantityPrefix, newItem, mLvl, noCrap);
				if(newPrefix!=null && newPrefix.Count>0) {
					SortAffixLvl(newPrefix);
					// The displayed prefix is the last entry after the level sort.
					newItem.strPrefix = newPrefix[newPrefix.Count-1].nameID;
					for(int loop=0; loop<newPrefix.Count; loop++) {

						if(newPrefix[loop].reqLvl > newItem.reqLevel)
							newItem.reqLevel = newPrefix[loop].reqLvl;
					
						for(int loop2=0; loop2<newPrefix[loop].prop.Length; loop2++) {
							newItem.property.Add(new PropertyClassNew());

							// The +1 makes max reachable, since the integer overload excludes its
							// upper bound. Frequency is copied so CalculateItemCost can weight
							// rarer affixes higher.
							newItem.property[newItem.property.Count-1].value				= Random.Range(newPrefix[loop].min[loop2], newPrefix[loop].max[loop2]+1);
							newItem.property[newItem.property.Count-1].bigValue				= newPrefix[loop].prop[loop2].bigValue;
							newItem.property[newItem.property.Count-1].modType				= newPrefix[loop].prop[loop2].modType;
							newItem.property[newItem.property.Count-1].itemComponent		= newPrefix[loop].prop[loop2].itemComponent;
							newItem.property[newItem.property.Count-1].totalComponent		= newPrefix[loop].prop[loop2].totalComponent;
							newItem.property[newItem.property.Count-1].execMode				= newPrefix[loop].prop[loop2].execMode;
							newItem.property[newItem.property.Count-1].description			= newPrefix[loop].prop[loop2].description;
							newItem.property[newItem.property.Count-1].impDesc				= newPrefix[loop].prop[loop2].impDesc;
							newItem.property[newItem.property.Count-1].costMultiplier		= newPrefix[loop].prop[loop2].costMultiplier;
							newItem.property[newItem.property.Count-1].affixFrequency		= newPrefix[loop].frequency;
						}
					}
				}
				
			}
			
			if(quantitySuffix>0) {
				List<AffixClass> newSuffix = GetAffix("suffix", quantitySuffix, newItem, mLvl, noCrap);
				if(newSuffix!=null && newSuffix.Count>0) {
					string negativTop = string.Empty;

					// A suffix with a negative first minimum becomes the shown suffix. With
					// several, each later one replaces the earlier with a 50 percent chance;
					// without any, a random suffix is named.
					foreach(AffixClass tmpAffix in newSuffix) if(tmpAffix.min[0]<0) if(string.IsNullOrEmpty(negativTop) || Random.value<0.5f) negativTop = tmpAffix.nameID;

					if(string.IsNullOrEmpty(negativTop)) {
						SortAffixLvl(newSuffix);
						newItem.strSuffix = newSuffix[Random.Range(0, newSuffix.Count)].nameID;
					} else
						newItem.strSuffix = negativTop;

					for(int loop=0; loop<newSuffix.Count; loop++) {
						if(newSuffix[loop].reqLvl > newItem.reqLevel)
							newItem.reqLevel = newSuffix[loop].reqLvl;
						for(int loop2=0; loop2<newSuffix[loop].prop.Length; loop2++) {
							newItem.property.Add(new PropertyClassNew());
							newItem.property[newItem.property.Count-1].value				= Random.Range(newSuffix[loop].min[loop2], newSuffix[loop].max[loop2]+1);
							newItem.property[newItem.property.Count-1].bigValue				= newSuffix[loop].prop[loop2].bigValue;
							newItem.property[newItem.property.Count-1].modType				= newSuffix[loop].prop[loop2].modType;
							newItem.property[newItem.property.Count-1].itemComponent		= newSuffix[loop].prop[loop2].itemComponent;
							newItem.property[newItem.property.Count-1].totalComponent		= newSuffix[loop].prop[loop2].totalComponent;
							newItem.property[newItem.property.Count-1].execMode				= newSuffix[loop].prop[loop2].execMode;
							newItem.property[newItem.property.Count-1].description			= newSuffix[loop].prop[loop2].description;
							newItem.property[newItem.property.Count-1].impDesc				= newSuffix[loop].prop[loop2].impDesc;
							newItem.property[newItem.property.Count-1].costMultiplier		= newSuffix[loop].prop[loop2].costMultiplier;
							newItem.property[newItem.property.Count-1].affixFrequency		= newSuffix[loop].frequency;
						}
					}
				}
			}
		}

		return newItem;
	}
	#endregion


	#region COUNT ITEMS INSIDE A ITEMLIST
	/// <summary>
	/// Counts items that match on type, weapon type, quality level, quality and hand count; names
	/// and properties are ignored.
	/// </summary>
	public int CountItemInList(ItemClass newItem, List<ItemClass> itemList) {
		int count = 0;
		foreach(ItemClass checkItem in itemList) {
			if(checkItem.type==newItem.type && checkItem.wType==newItem.wType && checkItem.qLvl==newItem.qLvl && checkItem.quality == newItem.quality && checkItem.twoHand == newItem.twoHand) {
				count++;
			}
		}
		
		return count;
	}
	#endregion


	#region ROUND UP TO NEXT 10
	/// <summary>
	/// Always moves up to the next multiple of ten, even from an exact one: 23 becomes 30, 20
	/// becomes 30 and 0 becomes 10.
	/// </summary>
	int RoundUp10(int toRound) {
		return 10 - (toRound % 10) + toRound;
	}
	#endregion

	
	#region PRICE CALCULATION
	/// <summary>
	/// Derives unidentified, sell, buy and gambler prices. Base cost comes from weapon or item
	/// type, is multiplied by qLvl squared and by the quality factor, then properties add cost.
	/// Items without properties are marked identified here.
	/// </summary>
	public ItemClass CalculateItemCost (ItemClass newItem)
	{
		float cost=0f;
		float costG = 0f;
		
		if(newItem.type == eItemType.melee || newItem.type == eItemType.ranged) {
			cost = weaponTypeBaseCost[(int)newItem.wType];
			if(newItem.twoHand && newItem.wType!=eWeaponType.bow && newItem.wType!=eWeaponType.xbow && newItem.wType!=eWeaponType.spear) {
				cost *= twoHandMultiplier;
			}
		} else {
			cost = itemTypeBaseCost[(int)newItem.type];
		}
		
		// Example: weapon base 10, qLvl 5 and quality factor 2 give 10 × 25 × 2 = 500, and with
		// scale 1 the unidentified price is 510.
		cost *= newItem.qLvl * newItem.qLvl;
		cost *= qualityCostFactor[(int)newItem.quality];
		
		newItem.priceUnidentified = RoundUp10((int)(cost*overallScaleFactor));

		bool negativeMod = false;
		if(newItem.property.Count>0) {
			float costP = 0f;
			for(int loop=0; loop < newItem.property.Count; loop++) {
				// Lower affix frequency means a rarer affix and more cost. Example: frequency 8,
				// multiplier 2, base 5 gives (11 - 8) × 2 × 5 = 30.
				costP += (11 - newItem.property[loop].affixFrequency) * newItem.property[loop].costMultiplier * propertyBaseCost;
				if(newItem.property[loop].value<0)
					negativeMod=true;
			}
			
			cost += costP;
			// The gambler base adds the property cost once more on top of the already raised cost.
			// Without properties costG stays 0 and the gambler price is 10.
			costG = cost+costP;
		} else {
			newItem.identified=true;
		}
		
		newItem.priceSell	= RoundUp10((int)(cost*overallScaleFactor));
		// The buy price is taken from the sell price before the negative-property override below,
		// so it keeps the full value.
		newItem.priceBuy	= RoundUp10((int)(newItem.priceSell * merchantCharge));
		newItem.priceGambler= RoundUp10((int)(costG * overallScaleFactor * GamblerCharge));
		
		if(negativeMod) {
			// Any property with a negative value sets the sell price to a random 12 to 19.
			newItem.priceSell	= Random.Range(12, 20);
		}
		return newItem;
	}
	#endregion

	
	#region IDENTIFY ITEM
	/// <summary>
	/// Applies per-item properties to the component list, then folds components into defense,
	/// block, damage, speed, durability and potion values. Does nothing if already identified.
	/// Merchant items get full durability.
	/// </summary>
	public ItemClass IdentifyItem (ItemClass newItem)
	{
		if(newItem.identified)
			return newItem;
		
		if(newItem.property.Count>0) {
			for(int loop = 0; loop < newItem.property.Count; loop++) {
				if(newItem.property[loop].execMode == eExecMode.onItem) // only for one item-properties
				{
					// Assign overwrites each targeted component with the value; add sums it into
					// every targeted component. Properties not executed on the item are left to
					// other code.
					if(newItem.property[loop].modType == ePropModType.assign) {
						for(int compLoop=0; compLoop < newItem.property[loop].itemComponent.Count; compLoop++) {
							SetComp(newItem.component, newItem.property[loop].itemComponent[compLoop], newItem.property[loop].value);
						}
					} else if(newItem.property[loop].modType == ePropModType.add) {
						AddProp(newItem.component, newItem.property[loop]);
					}
				} 
			}
			
			if(newItem.type == eItemType.armor || newItem.type == eItemType.helm || newItem.type == eItemType.shield || newItem.type == eItemType.gloves || newItem.type == eItemType.boots) {
				// Percentage first, then flat bonus. Example: defense 50, defProc 20, defAdd 5
				// gives 50 × 120 / 100 = 60, plus 5 = 65.
				newItem.defense			= (int)(newItem.defense * (GetComp(newItem.component, eItemCompType.Item_defProc)+100) / 100f);
				newItem.defense		   += GetComp(newItem.component, eItemCompType.Item_defAdd);

				if(newItem.type == eItemType.shield) {
					newItem.blockChance += GetComp(newItem.component, eItemCompType.Item_blockChance);
					// Block rate is reduced by the component percentage: rate 1.0 with 25 becomes
					// 0.75.
					newItem.blockRate	-= newItem.blockRate * GetComp(newItem.component, eItemCompType.Item_blockRate)/100f;
				}
				
				// A durability component of exactly 1000 sets maxDurability to 0; other values
				// scale it by percent.
				if(GetComp(newItem.component, eItemCompType.Item_durability)==1000) {
					newItem.maxDurability = 0;
				} else {
					newItem.maxDurability = Mathf.RoundToInt(newItem.maxDurability * (GetComp(newItem.component, eItemCompType.Item_durability)+100f) / 100f);
				}

			} else if(newItem.type == eItemType.melee || newItem.type == eItemType.ranged) {
				newItem.damMin		= Mathf.RoundToInt(newItem.damMin *	(GetComp(newItem.component, eItemCompType.Item_damProc)+100) / 100f);
				newItem.damMin		+= GetComp(newItem.component, eItemCompType.Item_damAdd) + GetComp(newItem.component, eItemCompType.Item_damMinAdd);
				newItem.damMax		= Mathf.RoundToInt(newItem.damMax *	(GetComp(newItem.component, eItemCompType.Item_damProc)+100) / 100f);
				newItem.damMax		+= GetComp(newItem.component, eItemCompType.Item_damAdd) + GetComp(newItem.component, eItemCompType.Item_damMaxAdd);
				// Flat bonuses can push the minimum above the maximum, so the minimum is capped.
				if(newItem.damMin>newItem.damMax)
					newItem.damMin=newItem.damMax;
				newItem.fireDamage	+= GetComp(newItem.component, eItemCompType.Item_damFire);
				newItem.iceDamage	+= GetComp(newItem.component, eItemCompType.Item_damIce);
				newItem.poisonDamage+= GetComp(newItem.component, eItemCompType.Item_DamPoison);
				// Attack speed falls by the component percentage: 1.2 with 10 becomes 1.08.
				newItem.attSpeed	= newItem.attSpeed - newItem.attSpeed * GetComp(newItem.component, eItemCompType.Item_aSpeed)/100f;
				if(GetComp(newItem.component, eItemCompType.Item_durability)==1000) {
					newItem.maxDurability = 0;
				} else {
					newItem.maxDurability = Mathf.RoundToInt(newItem.maxDurability * (GetComp(newItem.component, eItemCompType.Item_durability)+100f) / 100f);
				}
			} else if(newItem.type	== eItemType.potion) {
				newItem.potionLifeMax	= newItem.potionLifeMax * (GetComp(newItem.component, eItemCompType.Item_potionMax)+100) / 100f;
				newItem.potionLifeReg  += GetComp(newItem.component, eItemCompType.Item_PotionReg);
				newItem.potionLife		= newItem.potionLifeMax;
				newItem.potionPullSize += GetComp(newItem.component, eItemCompType.Item_PotionPort);
			}
		}

		// Durability from AdjustItemStats may exceed a lowered maximum, so it is capped.
		if(newItem.durability > newItem.maxDurability)
			newItem.durability = newItem.maxDurability;

		if(newItem.fromMerchant) // Items from Merchant are instant new
			newItem.durability = newItem.maxDurability;
		
		newItem.identified	= true;
		
		return newItem;
	}
	#endregion


	#region ADD AUDIO-CLIPS TO ITEM NACH TYPE UND WEAPON-TYPE
	/// <summary>
	/// Assigns block, impact and attack clip sets to weapons by weapon type and hand count;
	/// non-weapons are returned unchanged, and weapon types not listed keep whatever block and
	/// impact clips they had.
	/// </summary>
	public ItemClass AddAudioClips(ItemClass newItem) {

		//sfxBlockArrow;	sfxBlockBlade;	sfxBlockBlunt;	sfxBlockStab;
		//sfxImpactArrow;	sfxImpactBlade;	sfxImpactBlunt;	sfxImpactStab;
		//sfxAttackArrow;	sfxAttackSmall;	sfxAttackMedium;sfxAttackLarge;
		if(newItem.type == eItemType.melee || newItem.type == eItemType.ranged)	{
			if(newItem.wType == eWeaponType.axe || newItem.wType == eWeaponType.sword || newItem.wType == eWeaponType.polearm) {
				newItem.sfxBlock	= sfxBlockBlade;
				newItem.sfxImpact	= sfxImpactBlade;
			} else if(newItem.wType == eWeaponType.bow || newItem.wType == eWeaponType.xbow) {
				newItem.sfxBlock	= sfxBlockArrow;
				newItem.sfxImpact	= sfxImpactArrow;
			} else if(newItem.wType == eWeaponType.dagger || newItem.wType == eWeaponType.spear) {
				newItem.sfxBlock	= sfxBlockArrow;
				newItem.sfxImpact	= sfxImpactStab;
			} else if(newItem.wType == eWeaponType.mace) {
				newItem.sfxBlock	= sfxBlockBlunt;
				newItem.sfxImpact	= sfxImpactBlunt;
			}

			// Attack sound order: any ranged item uses the arrow set, then daggers the small set,
			// two-handers the large set and everything else the medium set.
			if(newItem.type == eItemType.ranged)
				newItem.sfxAttack=sfxAttackArrow;
			else if(newItem.wType == eWeaponType.dagger)
				newItem.sfxAttack=sfxAttackSmall;
			else if(newItem.twoHand)
				newItem.sfxAttack=sfxAttackLarge;
			else
				newItem.sfxAttack=sfxAttackMedium;
		}
		return newItem;
	}
	#endregion

	
	#region GET AFFIX
	/// <summary>
	/// Draws up to quantity affixes of one kind, each by frequency-weighted choice among affixes
	/// allowed for the item and at or under a level cap. After each pick, every affix sharing
	/// either group with it is removed, so a group appears at most once. Returns null with a log
	/// when nothing was found.
	/// </summary>
	private List<AffixClass> GetAffix (string mode, int quantity, ItemClass newItem, float mLvl, bool noCrap = false)
	{
		float	valueFactor = 0f;
		float	iLvl = newItem.qLvl;
		float	cLvl = mLvl;
		
		List<AffixClass> newList	= new List<AffixClass>(); // List for found Affixes of selected type
		
		// Level cap: the monster level is clamped to the item level through 99; below 99 minus
		// half the item level it is cLvl minus half iLvl, else 2 × cLvl − 99, then clamped to
		// 1..99. Example: iLvl 20, mLvl 30 gives 20; iLvl 80, mLvl 70 gives 160 − 99 = 61.
		if(cLvl > 99)		cLvl = 99;	// 99 is max monster-level
		if(cLvl < iLvl)		cLvl = iLvl; // not less the itemqlvl
		if(cLvl < (99-iLvl/2)) {	// cLvl-Iqlvl/2 > 99/2 = ValueFactor == 2*
			valueFactor=cLvl-(iLvl/2);
		} else {					// cLvl/Iqlvl over-min-level
			valueFactor=2*cLvl-99;
		}
 		if(valueFactor>99)
			valueFactor=99;
		else if (valueFactor < 1)
			valueFactor = 1;


		List<AffixClass> useList = new List<AffixClass>();
		if(mode=="prefix")
			useList.AddRange(listPrefix); // Create temp AffixList
		else
			useList.AddRange(listSuffix); // Create temp AffixList

		for(int counter=0; counter<quantity; counter++) {
			List<AffixClass> checkList = new List<AffixClass>(); // List for affixcheck of allowed affixes
			int totalFrequency=0;
			foreach(AffixClass checkAffix in useList) {
				bool addToCheck = false;
				// An affix with an empty include list never qualifies, since addToCheck only turns
				// true on a type match.
				if(checkAffix.incItem.Length>0) {
					for(int include=0; include<checkAffix.incItem.Length; include++) {
						if(newItem.type==checkAffix.incItem[include]) {
							addToCheck=true;
						}
					}
				}
				if(addToCheck && checkAffix.excWeapon.Length > 0) {
					for(int exclude=0; exclude < checkAffix.excWeapon.Length; exclude++) {
						if(newItem.wType==checkAffix.excWeapon[exclude]) {
							addToCheck=false;
						}
					}
				}
				// The hand setting names what is excluded: oneHand removes the affix from
				// one-handed items, twoHand from two-handed ones.
				if(checkAffix.excHandType!=eHandType.none) {
					if(checkAffix.excHandType==eHandType.oneHand && !newItem.twoHand) {
						addToCheck=false;
					} else if(checkAffix.excHandType==eHandType.twoHand && newItem.twoHand) {
						addToCheck=false;
					}
				}
				if(checkAffix.incWeightClass!=eWeightClass.all) {
					if(checkAffix.incWeightClass==eWeightClass.strength && newItem.weight!=eWeightClass.strength) {
						addToCheck=false;
					} else if(checkAffix.incWeightClass==eWeightClass.dexterity && newItem.weight!=eWeightClass.dexterity) {
						addToCheck=false;
					} else if(checkAffix.incWeightClass==eWeightClass.mix && newItem.weight!=eWeightClass.mix) {
						addToCheck=false;
					}
				}
				if(checkAffix.maxLvl>0 && newItem.qLvl>checkAffix.maxLvl) {
					addToCheck=false;
				}
				
				// With noCrap, affixes whose first minimum is negative are left out.
				if(noCrap && checkAffix.min[0] < 0)
				{
					addToCheck = false;
				}

				if(addToCheck && checkAffix.lvl <= valueFactor) {
					checkList.Add(checkAffix); // lvl filter-list
					totalFrequency+=checkAffix.frequency;
				}
			}
			if(checkList.Count > 0) {
				SortAffixFrequency(checkList);			// Sort after Frequency
	
				// Walks the sorted list with a running offset; both range ends are inclusive, so a
				// draw on a boundary goes to the earlier entry. Example: frequencies 5 and 3 give
				// total 8; draws 0 to 5 pick the first and 6 to 8 the second.
				int	rndValue = (int)(Random.value*totalFrequency);
				int offset=0;
				for(int loop=0; loop < checkList.Count; loop++) {
					if(rndValue <= (checkList[loop].frequency+offset) && rndValue >= offset) {
						newList.Add(checkList[loop]);

						// Runs backwards so RemoveAt does not shift unvisited entries; the picked
						// affix matches its own group and is removed too.
						for(int overwrite = useList.Count-1; overwrite >= 0; overwrite--) {
							if(useList[overwrite].group==checkList[loop].group || useList[overwrite].group == checkList[loop].group2 || useList[overwrite].group2==checkList[loop].group || useList[overwrite].group2==checkList[loop].group2) {
								useList.RemoveAt(overwrite);
							}
						}
						break;
					}
					offset+=checkList[loop].frequency;
				}
			}
		}
		if(newList.Count>0) {
			return newList;
		}
			
		Debug.Log("could not found "+mode+" for "+newItem.nameID);
		return null;
	}
	#endregion

	
	#region CHECK FOR UNIQUE DROP
	/// <summary>
	/// Returns true for a known name; otherwise records it and returns false, so a new unique is
	/// reserved on first check.
	/// </summary>
	private bool UniqueItemAlreadyDroped(string newName)
	{
		foreach(string checkName in foundUniqueItems) {
			if(checkName == newName)
				return true;
		}
		
		foundUniqueItems.Add(newName);
		
		return false;
	}
	
	/// <summary>
	/// Rebuilds the seen-unique list from equipped items, inventory bags and stash bags. The
	/// inventory and stash components are looked up on each call.
	/// </summary>
	public void GetAllUniqueItems()
	{
		foundUniqueItems	= new List<string>();
		GUI_Inventory GUI_Inv = InstanceFinder.Find<GUI_Inventory>();

		foreach(ItemClass tmp in GUI_Inv.body) {
			if(tmp!=null && tmp.quality==eItemQuality.unique) {
				foundUniqueItems.Add(tmp.nameID);
			}
		}

		for(int bagLoop=0; bagLoop < GUI_Inv.bag.Count; bagLoop++) {
			for(int itemLoop = 0; itemLoop < GUI_Inv.bag[bagLoop].Length; itemLoop++) {
				if(GUI_Inv.bag[bagLoop][itemLoop] != null && GUI_Inv.bag[bagLoop][itemLoop].quality==eItemQuality.unique) {
					// A large item fills a cell and the cell five slots later, so it is counted
					// only at the upper cell where the lower one holds the same item. The index
					// limits keep itemLoop+5 inside the bag.
					if(GUI_Inv.bag[bagLoop][itemLoop].invBig) {
						if(itemLoop<10 && GUI_Inv.bag[bagLoop][itemLoop+5]==GUI_Inv.bag[bagLoop][itemLoop]) {
							foundUniqueItems.Add(GUI_Inv.bag[bagLoop][itemLoop].nameID);
						}
					} else {
						foundUniqueItems.Add(GUI_Inv.bag[bagLoop][itemLoop].nameID);
					}
				}
			}
		}
		
		GUI_stash GUI_Stash = InstanceFinder.Find<GUI_stash>();
		for(int bagLoop2=0; bagLoop2 < GUI_Stash.bag.Count; bagLoop2++) {
			for(int itemLoop2 = 0; itemLoop2 < GUI_Stash.bag[bagLoop2].Length; itemLoop2++) {
				if(GUI_Stash.bag[bagLoop2][itemLoop2] != null && GUI_Stash.bag[bagLoop2][itemLoop2].quality==eItemQuality.unique) {
					if(GUI_Stash.bag[bagLoop2][itemLoop2].invBig) {
						if(itemLoop2<25 && GUI_Stash.bag[bagLoop2][itemLoop2+5]==GUI_Stash.bag[bagLoop2][itemLoop2]) {
							foundUniqueItems.Add(GUI_Stash.bag[bagLoop2][itemLoop2].nameID);
						}
					} else {
						foundUniqueItems.Add(GUI_Stash.bag[bagLoop2][itemLoop2].nameID);
					}
				}
			}
		}
	}	// end GetAllUniqueItems
	#endregion
	
	
	#region CHECK FOR SETITEM DROP
	/// <summary>
	/// Set-item counterpart of UniqueItemAlreadyDroped, with the same record-on-miss behaviour.
	/// </summary>
	private bool SetItemAlreadyDroped(string newName)
	{
		foreach(string checkName in foundSetItems) {
			if(checkName == newName)
				return true;
		}
		
		foundSetItems.Add(newName);
		
		return false;
	}
	
	/// <summary>
	/// Same scan as GetAllUniqueItems, collecting set items instead.
	/// </summary>
	public void GetAllSetItems()
	{
		foundSetItems	= new List<string>();
		GUI_Inventory GUI_Inv = InstanceFinder.Find<GUI_Inventory>();
		
		foreach(ItemClass tmp in GUI_Inv.body) {
			if(tmp!=null && tmp.quality==eItemQuality.set) {
				foundSetItems.Add(tmp.nameID);
			}
		}
		
		for(int bagLoop=0; bagLoop < GUI_Inv.bag.Count; bagLoop++) {
			for(int itemLoop = 0; itemLoop < GUI_Inv.bag[bagLoop].Length; itemLoop++) {
				if(GUI_Inv.bag[bagLoop][itemLoop] != null && GUI_Inv.bag[bagLoop][itemLoop].quality==eItemQuality.set) {
					if(GUI_Inv.bag[bagLoop][itemLoop].invBig) {
						if(itemLoop<10 && GUI_Inv.bag[bagLoop][itemLoop+5]==GUI_Inv.bag[bagLoop][itemLoop]) {
							foundSetItems.Add(GUI_Inv.bag[bagLoop][itemLoop].nameID);
						}
					} else {
						foundSetItems.Add(GUI_Inv.bag[bagLoop][itemLoop].nameID);
					}
				}
			}
		}
		
		GUI_stash GUI_Stash = InstanceFinder.Find<GUI_stash>();
		for(int bagLoop2=0; bagLoop2 < GUI_Stash.bag.Count; bagLoop2++) {
			for(int itemLoop2 = 0; itemLoop2 < GUI_Stash.bag[bagLoop2].Length; itemLoop2++) {
				if(GUI_Stash.bag[bagLoop2][itemLoop2] != null && GUI_Stash.bag[bagLoop2][itemLoop2].quality==eItemQuality.set) {
					if(GUI_Stash.bag[bagLoop2][itemLoop2].invBig) {
						if(itemLoop2<25 && GUI_Stash.bag[bagLoop2][itemLoop2+5]==GUI_Stash.bag[bagLoop2][itemLoop2]) {
							foundSetItems.Add(GUI_Stash.bag[bagLoop2][itemLoop2].nameID);
						}
					} else {
						foundSetItems.Add(GUI_Stash.bag[bagLoop2][itemLoop2].nameID);
					}
				}
			}
		}
	}	// end GetAllSetItems
	#endregion
	
	
	#region SORT AFFIXLIST
	/// <summary>
	/// Sorts in place with the AffixClass frequency comparer; GetAffix's weighted walk depends on
	/// this order.
	/// </summary>
	private void SortAffixFrequency(List<AffixClass> itemList)
	{
		System.Comparison<AffixClass> compFrequency = AffixClass.CompareAffixFrequency;
		itemList.Sort(compFrequency);
	}
	
	private void SortAffixLvl(List<AffixClass> affixList)
	{
		System.Comparison<AffixClass> compLvl = AffixClass.CompareAffixLvl;
		affixList.Sort(compLvl);
	}
	#endregion


	#region ITEM-COMPONENT WORKAROUND
	/// <summary>
	/// Returns the first component of the given type, or logs and returns -666 when there is none.
	/// </summary>
	private int GetComp(List<ItemComponent> comp, eItemCompType type) {
		for(int loop=0; loop<comp.Count; loop++) {
			if(comp[loop].type==type) {
				return comp[loop].value;
			}
		}

		Debug.Log("component not found: "+type);
		return -666;
	}
	/// <summary>
	/// Overwrites the first matching component; a missing type is silently ignored.
	/// </summary>
	private void SetComp(List<ItemComponent> comp, eItemCompType type, int value) {
		for(int loop=0; loop<comp.Count; loop++) {
			if(comp[loop].type==type) {
				comp[loop].value	= value;
				return;
			}
		}
	}
	/// <summary>
	/// Adds the property value to each component whose type appears in the property's target list;
	/// the inner break adds it once per component even if a type is listed twice.
	/// </summary>
	private void AddProp(List<ItemComponent> comp, PropertyClassNew prop ) {
		for(int loop=0; loop<comp.Count; loop++) {
			for(int loop2=0; loop2 < prop.itemComponent.Count; loop2++) {
				if(comp[loop].type == prop.itemComponent[loop2]) {
					comp[loop].value	+= prop.value;
					break;
				}
			}	
		}
	}
	#endregion
}
