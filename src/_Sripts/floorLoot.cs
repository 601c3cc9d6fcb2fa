/*
 * Tracks item loot lying on the floor and animates its arrival. addToFloor queues an item with a
 * random delay. Update moves each queued entry through an optional falling phase, then plays a
 * drop sound, spawns the item's body through Spawn_Control, records it in floorItems and starts a
 * glow on the loot button for notable qualities. DropLoot and LootNow roll items from a treasure
 * class tier chosen by level; LootNow can also tally drop statistics to the log. Initialize must
 * run first, because Update and the glow code use the audio sources and material it sets up.
 */
using System.Collections.Generic;
using UnityEngine;


public class floorLoot : MonoBehaviour {

    /// <summary>
    /// Seconds a queued entry waits before its falling phase starts and the flip sound plays.
    /// </summary>
    public float fallTime;

    private item_control itemControl;
    private Spawn_Control spawnControl;
    private Game_Control gameControl;
    private trade_control tradeControl;

    /// <summary>
    /// Incremented when an entry lands and decremented by removeFromFloor.
    /// </summary>
    public int itemCount;
    public List<LootClass> floorItems = new List<LootClass>();
    public Color colorMagic;
    public Color colorRare;
    public Color colorSet;
    public Color colorUnique;

    /// <summary>
    /// Glow state: current colour, rate of change per second, brightness factor applied to the
    /// tint, whether the glow is running, and the quality that started it.
    /// </summary>
    private Color colorButtonGlow;
    private float speedButtonGlow;
    private float scaleButtonGlow;
    private bool activeButtonGlow;
    private eItemQuality typeButtonGlow;
    private Material matButtonGlow;


    public GameObject goButtonGlow;

    private AudioSource thisAudioFlippy;
    public AudioClip sfxFlippy;
    public AudioClip sfxUnique;

    /// <summary>
    /// Pool of ten sources so several landing sounds can overlap; entries beyond the tenth share
    /// the last source.
    /// </summary>
    private AudioSource[] thisAudio = new AudioSource[10];
    private List<structLootDrop> lootDrop = new List<structLootDrop>();

    public void Initialize() {

        this.spawnControl = InstanceFinder.Find<Spawn_Control>();
        this.itemControl = InstanceFinder.Find<item_control>();
        this.gameControl = InstanceFinder.Find<Game_Control>();
        this.tradeControl = InstanceFinder.Find<trade_control>();

        // Every pooled source is routed to the UI mixer group.
        for (int i = 0; i < thisAudio.Length; i++)
        {
            thisAudio[i] = gameObject.AddComponent<AudioSource>();
            thisAudio[i].outputAudioMixerGroup = gameControl.mixerUI;
        }

        thisAudioFlippy = gameObject.AddComponent<AudioSource>();
        thisAudioFlippy.outputAudioMixerGroup = gameControl.mixerUI;
        thisAudioFlippy.clip = sfxFlippy ;

        // highQ is the starting threshold: only qualities below it in enum order can start a glow.
        typeButtonGlow = eItemQuality.highQ;
        matButtonGlow = goButtonGlow.GetComponent<Renderer>().material;
        matButtonGlow.SetColor("_TintColor", Color.black);
        


    }

    /// <summary>
    /// Clears the list and the count without destroying the spawned bodies; cleanFloor is the call
    /// that destroys them.
    /// </summary>
    public void Reset()
    {
        typeButtonGlow = eItemQuality.highQ;
        matButtonGlow.SetColor("_TintColor", Color.black);

        floorItems.Clear();
        itemCount = 0;
    }

    void Update()
    {
        if (lootDrop.Count > 0)
        {
            // Walks backwards so that RemoveAt(i) does not shift entries still to be visited.
            for (int i = lootDrop.Count - 1; i >= 0; i--)
            {
                // structLootDrop is a value type, so changes are made on a copy and written back
                // into the list.
                structLootDrop t = lootDrop[i];

                // An entry lands once its elapsed time exceeds its duration. If fallTime passes
                // first, the entry switches to falling, its clock restarts and the flip sound
                // plays, so it lands duration seconds later; with fallTime 0.1 and duration 0.15
                // it starts falling at about 0.1 and lands at about 0.25. An entry whose duration
                // is shorter than fallTime lands without falling.
                if (!t.falling && Time.time - t.startTime > fallTime)
                {
                    t.falling = true;
                    t.startTime = Time.time;
                    lootDrop[i] = t;

                    thisAudioFlippy.Play();
                }
                else if (Time.time - t.startTime > t.duration)
                {

                    // The index is clamped to the last source, so drops landing from list position
                    // 9 onward share it.
                    int r = i;

                    if (r > thisAudio.Length -1)
                    {
                        r = thisAudio.Length - 1;
                    }



                    if (t.item.quality == eItemQuality.unique)
                    {
                        thisAudio[r].clip = sfxUnique;
                    }
                    else
                    {
                        thisAudio[r].clip = t.item.sfxDrop;
                    }

                    thisAudio[r].Play();

                    InitLootButtonGlow(t.item.quality);

                    LootClass newLoot = new LootClass();

                    newLoot.Item = t.item;
                    newLoot.pos = t.pos;
                    newLoot.virgin = true;
                    newLoot.body = spawnControl.SpawnItem(newLoot.pos, newLoot.Item.quality);

                    newLoot.body.GetComponentInChildren<Renderer>(true).material.mainTexture = newLoot.Item.icon;
                    newLoot.body.GetComponentInChildren<Renderer>(true).shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    // The quad is scaled from the icon's pixel size: a 300 by 150 icon with
                    // iconSize 1 gives 2 by 1 units.
                    newLoot.body.transform.localScale = new Vector3(newLoot.Item.icon.width * newLoot.Item.iconSize / 150f, 1, newLoot.Item.icon.height * newLoot.Item.iconSize / 150f);

                    newLoot.body.GetComponentInChildren<Renderer>(true).enabled = gameControl.gameSettings.showFloorLoot;


                    itemCount++;

                    floorItems.Add(newLoot);

                    lootDrop.RemoveAt(i);

                    tradeControl.FillBag();
                }
            }

        }



        // The glow rises at 10 per second from 0.1 to 1 (about 0.09 s), then fades at 0.2 per
        // second; once it drops below 0.1, about 4.5 s later, it stops and the threshold returns
        // to highQ.
        if (activeButtonGlow)
        {
            scaleButtonGlow += speedButtonGlow * Time.deltaTime;

            if (scaleButtonGlow > 1)
            {
                scaleButtonGlow = 1f;
                speedButtonGlow = - 0.2f;
            }
            else if (scaleButtonGlow < 0.1f)
            {
                activeButtonGlow = false;
                colorButtonGlow = Color.black;
                typeButtonGlow = eItemQuality.highQ;

            }



            // The tint is the glow colour scaled by brightness.
            matButtonGlow.SetColor("_TintColor", colorButtonGlow * scaleButtonGlow );
        }
    }

    /// <summary>
    /// Starts or restarts the glow only for qualities strictly between none and lowQ that are also
    /// strictly lower in enum order than the quality currently glowing; any other drop leaves a
    /// running glow untouched. Magic, rare and unique also trigger a tutorial hint, while set only
    /// changes the colour.
    /// </summary>
    void InitLootButtonGlow(eItemQuality itemQuality)
    {
        if (itemQuality > eItemQuality.none && itemQuality < eItemQuality.lowQ && itemQuality < typeButtonGlow)
        {
            typeButtonGlow = itemQuality;

            speedButtonGlow = 10f;
            activeButtonGlow = true;
            scaleButtonGlow = 0.1f;

            

            switch (itemQuality)
            {
                case eItemQuality.magic:

                    gameControl.InitTutorialHint(11);

                    colorButtonGlow = colorMagic;
                    break;

                case eItemQuality.rare:

                    gameControl.InitTutorialHint(12);

                    colorButtonGlow = colorRare;
                    break;


                case eItemQuality.set:

                    colorButtonGlow = colorSet;

                    break;

                case eItemQuality.unique:

                    gameControl.InitTutorialHint(13);

                    colorButtonGlow = colorUnique;
                    break;

            }
        }
    }

    /// <summary>
    /// Items without an icon are ignored because the landing step uses the icon for texture and
    /// scale. Immediate drops wait up to 0.2 s and delayed ones 0.3 to 0.7 s.
    /// </summary>
    public void addToFloor(ItemClass newItem, Vector3 pos, bool delayed = false)
    {
        if (newItem == null || newItem.icon == null)
        {
            Debug.Log("addToFloor.newItem = null or has no Icon");
            return;
        }
            

        structLootDrop ldItem = new structLootDrop();

        ldItem.startTime = Time.time;
        if (!delayed)
        {
            ldItem.duration = 0.2f * Random.value;
        }
        else
        {
            ldItem.duration = 0.3f + 0.4f * Random.value;
        }

        ldItem.pos = pos;
        ldItem.item = newItem;
        
        lootDrop.Add(ldItem);

    }

    /// <summary>
    /// Removes the first entry holding this item and destroys its body; the break is required
    /// because a List must not change while foreach is enumerating it.
    /// </summary>
    public void removeFromFloor(ItemClass delItem)
    {
        foreach (LootClass fItem in floorItems)
        {
            if (fItem.Item == delItem)
            {
                floorItems.Remove(fItem);
                itemCount--;
                Destroy(fItem.body);
                break;
            }
        }
    }

    /// <summary>
    /// Destroys every body and empties the list.
    /// </summary>
    public void cleanFloor()
    {
        while (floorItems.Count > 0)
        {
            Destroy(floorItems[0].body);

            floorItems.RemoveAt(0);
        }
    }

    /// <summary>
    /// The tier index is floor(lvl / 40 * tier count), clamped to the array: with 8 tiers, lvl 25
    /// gives 5 and any lvl of 40 or more gives 7.
    /// </summary>
    public void DropLoot(eLootType TCType, int lvl, Vector3 pos)
    {
        TreasureClass[] TC = itemControl.treasureType[((int)TCType)];

        int lvlS = Mathf.Clamp(Mathf.FloorToInt(lvl / 40f * TC.Length ), 0, TC.Length - 1);

        List<ItemClass> lootL = itemControl.ItemDrop(TC[lvlS], lvl, false, false);

        if (lootL.Count > 0)
        {

            for (int i = 0; i < lootL.Count; i++)
            {

                if (lootL[i].type == eItemType.gold)
                {
                    // Gold is added to the dungeon statistics when it is rolled, before it lands.
                    gameControl.dungeon.stats.totalGold += lootL[i].priceSell;
                }


                // Each item lands 0.25 to 1 unit along +x and 0.25 to 1 unit along -z from pos, at
                // height 0.
                addToFloor(lootL[i], new Vector3(Random.Range(0.25f, 1) + pos.x, 0, Random.Range(-1f, -0.25f) + pos.z));
            }

        }

    }


    /// <summary>
    /// Rolls lootCount drops from the same tier. With analize set, items are identified and counted
    /// but never placed; otherwise each one is also queued at dropPos without scatter.
    /// </summary>
    public void LootNow(Vector3 dropPos, eLootType lootType, int lvl = 1, int lootCount = 1, bool analize = true)
    {
        // The tally arrays are sized by the number of enum names and indexed by casting, which
        // relies on the enum values running from 0 without gaps.
        int[] itemTypes = new int[System.Enum.GetNames(typeof(eItemType)).Length];
        int[] weaponTypes = new int[System.Enum.GetNames(typeof(eWeaponType)).Length];
        int[] itemQualities = new int[System.Enum.GetNames(typeof(eItemQuality)).Length];
        int itemsFound = 0;

        float goldFound = 0f;

        int pickCount = 0;

        TreasureClass[] lvlTC = itemControl.treasureType[((int)lootType)];




        for (int j = 0; j < lootCount; j++)
        {

            int lvlS = Mathf.Clamp(Mathf.FloorToInt(lvl / 40f * lvlTC.Length), 0, lvlTC.Length - 1);


            // The tier's picks are summed once per roll, and this sum is the denominator of every
            // percentage below.
            pickCount += lvlTC[lvlS].picks;

            List<ItemClass> lootL = new List<ItemClass>();
            lootL = itemControl.ItemDrop(lvlTC[lvlS], lvl, false, analize);


            if (lootL.Count > 0)
            {

                for (int i = 0; i < lootL.Count; i++)
                {
                    if (lootL[i] == null)
                    {
                        UnityEngine.Debug.Log("Item = null");
                    }
                    else
                    {

                        if (lootL[i].identified == false)
                        {
                            lootL[i] = itemControl.IdentifyItem(lootL[i]);
                        }
                        if (lootL[i].examined == false)
                        {
                            lootL[i].examined = true;
                        }


                        if (!analize)
                        {
                            addToFloor(lootL[i], dropPos);
                        }

                        itemQualities[(int)lootL[i].quality]++;

                        itemTypes[(int)lootL[i].type]++;

                        if (lootL[i].type == eItemType.melee || lootL[i].type == eItemType.ranged)
                        {
                            weaponTypes[(int)lootL[i].wType]++;
                        }

                        if (lootL[i].type == eItemType.gold)
                        {
                            goldFound += lootL[i].priceSell;
                        }
                        else
                        {
                            itemsFound += 1;
                        }
                    }


                }

            }


        }
        //Drop Analysis

        if (analize)
        {


            {

                string s = "Loot from {0:0} Drops lvl{1:0}: {2:0} Items({3}% = every {4:0}) and {5:0} Gold\n";
                // For example, 50 items over 200 picks gives 25% and one item every 4 picks.
                float FC =(float) itemsFound /(float) pickCount * 100;
                float FE = (float)pickCount / (float)itemsFound;

                Debug.Log(string.Format(s, pickCount, lvl, itemsFound, FC, FE, goldFound));

                for (int i = 0; i < itemQualities.Length; i++)
                {
                    Debug.Log(string.Format("{0}: {1:0} Chance:{2:0.00}%\n", ((eItemQuality)i).ToString(), itemQualities[i], (float)itemQualities[i] / (float)pickCount * 100));

                }

                for (int i = 0; i < itemTypes.Length; i++)
                {
                    eItemType itType = (eItemType)i;

                    s = "{0,6} x {1,-10} = {2:0.000}%, it needs {3:0} drops for 1 Item\n";
                    FC = (float)itemTypes[i] / (float)pickCount * 100;
                    // A type that never dropped divides by zero in float, which prints as infinity
                    // drops per item.
                    FE = (float)pickCount / (float)itemTypes[i];

                    Debug.Log(string.Format(s, itemTypes[i], itType.ToString(), FC, FE));

                }

                for (int i = 0; i < weaponTypes.Length; i++)
                {
                    eWeaponType itType = (eWeaponType)i;

                    s = "{0,6} x {1,-10} = {2:0.000}%, it needs {3:0} drops for 1 Item\n";
                    FC = (float)weaponTypes[i] / (float)pickCount * 100;
                    FE = (float)pickCount / (float)weaponTypes[i];

                    Debug.Log(string.Format(s, weaponTypes[i], itType.ToString(), FC, FE));

                }
            }


        }

    }

    /// <summary>
    /// One queued drop: startTime resets when falling begins, and duration is the wait before
    /// landing, measured from startTime.
    /// </summary>
    private struct structLootDrop
    {
        public float startTime;
        public float duration;
        public bool falling;
        public Vector3 pos;
        public ItemClass item;

    }




}
