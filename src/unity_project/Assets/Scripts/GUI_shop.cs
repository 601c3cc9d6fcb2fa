/*
 * Runs an in-game shop overlay drawn with Unity's immediate-mode GUI. It slides a window over the
 * screen, shows a level-cap bar driven by soulpoints, lists purchase and rewarded-ad buttons, and
 * animates bonus soulpoints counting into the bar. Initialize must run before InitShop or OnGUI,
 * because it builds the price strings, the audio sources and the cap rect arrays. InitShop records
 * where the shop was opened from and starts the slide. Update finishes the slide and calls
 * StartShop, which may start the showBonus then addBonus count; OnGUI rebuilds the layout and
 * items every call and sends clicks to purchase, ad or restore handlers. Those handlers and the ad
 * callbacks update gameSettings (pidPurchased, spEarned, showAdLastTime) and save it through
 * FileIO.SaveGameSettings, converting between soulpoints and level cap through
 * baseplayerStats.soulPoints scaled by soulPointsPerCost.
 */
#region using statements

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using ChartboostSDK;
using UnityEngine.Audio;

#endregion

public class GUI_shop : MonoBehaviour {
    #region datatypes

    /// <summary>
    /// Per-product data, indexed by (int)eProductID in productInfo. GetSoulpoints sums levelCapAdd
    /// over purchased products, PurchaseSuccess shows levelCap as the new cap, and type marks the
    /// VIP products checked by IsVip and CreateShopItems.
    /// </summary>
    [Serializable]
    public struct ProductWeight {
        public eProductID pid;
        public eProductType type;
        public int levelCap;
        public int levelCapAdd;
    }
    /// <summary>
    /// Live display state of the open shop. soulpoints and soulpointBonus are floats so the count
    /// can move by fractions each frame. countBonus is the rate per second, and finalSoulpoints is
    /// the whole-number target at the end of the count. capPosRelative is the 0 to 1 position
    /// between the current and next cap thresholds, and spAddFrom picks the spEarned list that
    /// records the gain (1 vid1, 2 vid2, 3 game).
    /// </summary>
    [Serializable]
    public struct ShopInfo {
        public float soulpoints;
        public float soulpointBonus;
        public int finalSoulpoints;
        public float countBonus;
        public float capPosRelative;
        public float capPosX;
        public int nextCapSoulpoints;
        public int levelCap;
        public bool vip;
        public int spAddFrom;
    }
    /// <summary>
    /// One button in the shop row. CreateShopItems fills the rects in pixels. For ShowAd items pid
    /// stays at its default and showAdType, showAdBonus and the pointer fields are used instead.
    /// Purchased items get an overlay and no clickable button.
    /// </summary>
    [Serializable]
    public struct ShopItem {
        public eProductType type;
        public eProductID pid;
        public bool purchased;

        public Texture2D texButton;
        public Rect rectButton;
        public string price;
        public Rect rectPrice;
        public Rect rectPriceShadow;
        public string info;
        public Rect rectInfo;

        public eShowAdType showAdType;
        public int showAdBonus;
        public Texture2D texPointer;
        public Rect rectPointer;
    }
    /// <summary>
    /// Record of earned soulpoints. Each finished count appends its gain to vid1, vid2 or game.
    /// spOffset holds the soulpoints earned beyond those that purchases grant, and GetSoulpoints
    /// adds it back.
    /// </summary>
    [Serializable]
    public struct SpEarned {
        public List<int> vid1;
        public List<int> vid2;
        public List<int> game;
        public int spOffset;
    }
    /// <summary>
    /// Arguments of the last InitShop call. StartShop, CreateShopItems, Update and the close button
    /// read them later to choose rewards, items and what happens on close.
    /// </summary>
    struct strInitShop {
        public eShopFrom from;
        public float result;
        public int bonusPoints;
    }

    #endregion
    #region variables

    #region references

    [Header("GUI")]
    public GUISkin guiSkinIblis;

    [Header("Bitmaps")]
    public Texture2D texBg;
    public Texture2D texPointer;
    public Texture2D texBar;
    public Texture2D texBarActive;
    public Texture2D texCap;
    public Texture2D texCapActive;
    public Texture2D texBtContinue;
    public Texture2D texBtClose;
    public Texture2D texBlendLeft;
    public Texture2D texBlendRight;
    public Texture2D[] texProductItem;
    public Texture2D[] texShowAdItem;
    public Texture2D texOverlayPurchased;
    public Texture2D texReAskBG;
    public Texture2D texBlack;
    public Texture2D texBtInfo;
    public Texture2D texBtInfoStrong;
    public Texture2D texBtRestore;
    public Texture2D texInfo;
    public Texture2D texFreeTag;

    public Texture2D[] texBonusBurst;
    public Texture2D[] texBonusGold;
    public Texture2D[] texBonusShow;
    /// <summary>
    /// Frames of the burst that is playing now; InitBonusBurst picks one of the three arrays above.
    /// </summary>
    Texture2D[] texBonusAnim;
    #endregion
    #region guiPositioning

    /// <summary>
    /// Values below are in units of boxSide, and most x values are offsets from the screen centre.
    /// InitGUI, CreateShopItems and UpdateCapPos turn them into pixels. heightWindow is the pixel y
    /// of the GUI group's top edge, moved between Screen.height and slideGoal while sliding.
    /// </summary>
    [Header("Positioning")]
    public float heightWindow;
    public float heightWindowPart;
    public float heightWindowFull;
    public float heightTitle;
    public float xMinProductButton;
    public float distanceProductButton;
    public Vector2 sizeProductButton;
    public float heightProductButton;
    public Vector2 posPointerOffset;
    public float heightProductPrice;
    public float heightProductInfo;
    public float offsetShadow;

    public Rect posPointer;
    public Vector2 posBar, posBarActive;
    public float posCapLevel;
    public Vector2 posBlendLeft, posBlendRight;
    public Vector2 posSoulpoints, posSoulpointsBonus, posSoulpointsText;
    public Vector2 posCloseShopText, posCloseShopButton;
    public Rect posMessageWindow;
    public float heightMessageHeader;
    public float heightMessageText;
    public float heightMessageButton;

    /// <summary>
    /// Pixel rects derived from the pos fields. rectCap and rectCapLevel hold three entries and
    /// rectCapText two; Initialize allocates these arrays, so UpdateCapPos can't run before it.
    /// </summary>
    Rect rectPointer;
    Rect rectBar, rectBarActive;
    Rect[] rectCap, rectCapText, rectCapLevel;
    Rect rectBlendLeft, rectBlendRight;
    Rect rectSoulpoints, rectSoulpointsBonus, rectSoulpointsText;
    Rect rectTitle;
    Rect rectCloseShopText, rectCloseShopButton;
    Rect rectMessageWindow;
    Rect rectMessageHeader;
    Rect rectMessageText;
    Rect rectMessageButton;
    Rect rectBonusAnim;
    Rect rectRestoreButton;
    #endregion
    #region guiFontSize

    [Header("FontSize")]
    public float fontSizeTitle;
    public float fontSizeSoulpoints;
    public float fontSizeSoulpointsText;
    public float fontSizeCapNumber;
    public float fontSizeCapText;
    public float fontSizeShopPrice;
    public float fontSizeShopInfo;
    public float fontSizeHeaderText;
    public float fontSizeStandardText;
    #endregion
    #region guiColor

    [Header("Color")]
    public Color colorTitle;
    public Color colorSoulpoints;
    public Color colorSoulpointsBonus;
    public Color colorSoulpointsText;
    public Color colorShopPrice;
    public Color colorShopInfo;
    public Color colorHeaderText;
    public Color colorStandardText;
    Color colorBonusAnim;
    #endregion
    #region data

    [Header("Data")]
    public bool isActive;
    public BasePlayerStats baseplayerStats;
    public GameSettings gameSettings;
    
    /// <summary>
    /// Layout unit: one eighth of Screen.height, set in Initialize; every rect and the slide speed
    /// scale with it.
    /// </summary>
    float boxSide;
    public bool guiActive;
    /// <summary>
    /// Both arrays are indexed by (int)eShowAdType. The ad callbacks use fixed indices: 0 and 2 for
    /// the rewarded-video network, 1 and 3 for the placement-based one.
    /// </summary>
    public int[] showAdBonus;
    public int[] showAdDelay;
    string[] infoProduct;
    public int soulPointDungeonReward;
    public int soulPointBossReward;
    public int soulPointFinalReward;
    float startTime;
    float duration;
    /// <summary>
    /// none means idle and is the only state in which buttons respond. showBonus waits out a pause,
    /// and addBonus moves soulpointBonus into soulpoints.
    /// </summary>
    eShopState state;
    bool bonusAnim;
    /// <summary>
    /// Frame index kept as a float so OnGUI can advance it by speed times deltaTime. bonusAnimSpeed
    /// is set to the frame count, so a burst lasts about one second.
    /// </summary>
    float bonusAnimIndex;
    float bonusAnimSpeed; // in frames per second
    int bonusAnimSet;
    /// <summary>
    /// Target for heightWindow during a slide: heightWindowFull*boxSide when opening, Screen.height
    /// when closing.
    /// </summary>
    float slideGoal;
    bool slideUp;
    bool slideDown;
    public float slideSpeed;
    /// <summary>
    /// Gate for the ad items: while false, OnGUI does not treat them as ad buttons.
    /// </summary>
    bool showAdAllowed;
    public bool waitPanel;
    public bool showMessageWindow;
    string messageText;
    string messageHeaderText;
    bool infoActive;
    System.DateTime videoTimerLast;
    public string[] productPriceString;
    public bool isInitialized;
    /// <summary>
    /// Set by PurchaseSuccess when restores arrive before Initialize; Initialize merges
    /// playStoreProduct into gameSettings and then clears it.
    /// </summary>
    bool havePlaystoreData;
	strInitShop shopInit;
    public List<ShopItem> shopItem;
    string[] shopItemNote;
    public ProductWeight[] productInfo;
    public bool[] playStoreProduct;
    int playStoreLevelCap;
    public ShopInfo shopInfo;
    #endregion
    #region audio

    [Header("Audio")]
    public AudioMixerGroup mixerUI;
    public AudioClip sfxCountup1;
    public AudioClip sfxCountup3;
    public AudioClip sfxCountup5;
    public AudioClip sfxRaiseLevel;
    public AudioClip sfxClickButton;
    public AudioClip sfxVip;
    public AudioClip sfxShowBonus;
    public AudioClip sfxFail;
    public AudioClip sfxSlide;
    public AudioClip sfxGold;
    
    /// <summary>
    /// Two sources added in Initialize, so count or slide sounds and click or effect sounds can
    /// overlap without cutting each other off.
    /// </summary>
    AudioSource thisAudioCount;
    AudioSource thisAudioFX;
    #endregion

    #endregion

    /// <summary>
    /// Paired with OnDisable, so reward and interstitial events reach this shop only while it is
    /// enabled.
    /// </summary>
    void OnEnable() // Set up the callbacks on enable
    {
        Chartboost.didCompleteRewardedVideo += DidCompleteRewardedVideo;
        Chartboost.didCloseInterstitial += DidCloseInterstitial;
    }

    void OnDisable() // Remove the callbacks on disable
    {
        Chartboost.didCompleteRewardedVideo -= DidCompleteRewardedVideo;
        Chartboost.didCloseInterstitial -= DidCloseInterstitial;
    }

    /// <summary>
    /// Placement used both for the readiness check in OnGUI and ShowAd and for Advertisement.Show.
    /// </summary>
    string placementId = "rewardedVideo";

    /// <summary>
    /// Starts the ad SDK and caches one rewarded video and one interstitial, so a video may already
    /// be available when the shop opens.
    /// </summary>
    void Start() {
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");

        // Cache the rewarded video
        Chartboost.cacheRewardedVideo(CBLocation.Default);
        Chartboost.cacheInterstitial(CBLocation.Default);
    }
    /// <summary>
    /// Order matters: price strings and notes must exist before any CreateShopItems, boxSide before
    /// InitGUI, and the rect arrays before UpdateCapPos. If restores arrived earlier, the stored
    /// purchase flags are merged in before soulpoints and the cap are computed from them.
    /// </summary>
    public void Initialize(GameSettings sceneSettings) {

        CreateLocalizedPriceString();
        CreateShopItemNotes();
        gameSettings = sceneSettings;
        boxSide = Screen.height/8;
        InitGUI();
        state = eShopState.none;
        rectCap = new Rect[3];
        rectCapLevel = new Rect[3];
        rectCapText = new Rect[2];
        thisAudioCount = gameObject.AddComponent<AudioSource>();
        thisAudioFX = gameObject.AddComponent<AudioSource>();
        thisAudioCount.outputAudioMixerGroup = mixerUI;
        thisAudioFX.outputAudioMixerGroup = mixerUI;
        if (havePlaystoreData) {
            if (playStoreProduct != null && playStoreProduct.Length > 0) {
                havePlaystoreData = false;
                for (int i = 0; i < playStoreProduct.Length; i++) {
                    // Only copies flags the store reports as true, so a local purchase is never
                    // cleared. pidPurchased must be at least as long as playStoreProduct.
                    if (gameSettings.pidPurchased[i] != playStoreProduct[i] && playStoreProduct[i]) {
                        gameSettings.pidPurchased[i] = true;
                    }
                }
				FileIO.SaveGameSettings(gameSettings);
            }
        }
        // Soulpoints come from purchases plus the earned offset. The cap is derived from them with
        // a floor of 8, and the bar position is placed to match.
        shopInfo = new ShopInfo();
        shopInfo.soulpoints = GetSoulpoints();
        shopInfo.levelCap = GetLevelCap();
        shopInfo.vip = IsVip();
        UpdateCapPos();
        isInitialized = true;
    }

    /// <summary>
    /// The id string is parsed with Enum.Parse, which throws on a name that is not in eProductID.
    /// Before Initialize the call counts as a restore and only records the flag. After it, the call
    /// applies a new purchase to the open shop.
    /// </summary>
    public void PurchaseSuccess(string pid) {
        eProductID ePid = (eProductID)Enum.Parse(typeof(eProductID), pid);
        if (!isInitialized) {
            // A missing or too-short array is replaced by a new all-false one sized to the enum,
            // so each (int)ePid index is in range.
            if (playStoreProduct == null || playStoreProduct.Length < Enum.GetNames(typeof(eProductID)).Length) {
                playStoreProduct = new bool[Enum.GetNames(typeof(eProductID)).Length];
            }
            Debug.Log("IAP.restorePurchase: " + pid);
            playStoreLevelCap += productInfo[(int)ePid].levelCapAdd;
            playStoreProduct[(int)ePid] = true;
            // Writes through the startManager's settings, because gameSettings here is not
            // assigned until Initialize.
            InstanceFinder.Find<startManager>().gameSettings.pidPurchased[(int)ePid] = true;
            havePlaystoreData = true;
            InstanceFinder.Find<startManager>().AddMessagePrompt("restore .... " + pid + " from Google.playstore\n");
            InstanceFinder.Find<startManager>().gameSettings.alreadyPlayed = true;
        }
        else {

            // Normal products show their own levelCap; VIP jumps to the maximum cap,
            // startCap+maxCap.
            int cap = productInfo[(int)ePid].levelCap;
            string txt = "Your LevelCap increased to " + cap;
            if (productInfo[(int)ePid].type == eProductType.VIP) {
                cap = baseplayerStats.startCap + baseplayerStats.maxCap;
                txt = "Now you are VIP-Member\n" +
                    "your LevelCap will be always maxed out\n" +
                    "your stash got enlarged by 1 Slot\n";
                shopInfo.vip = true;
                // The extra stash slot is applied only when a GUI_stash instance is found.
                if (InstanceFinder.Find<GUI_stash>() != null) {
                    InstanceFinder.Find<GUI_stash>().bagNumberMax++;

                }
            }

            // Soulpoints snap to the threshold of the new cap, the bonus is cleared, and spOffset
            // is reset to 0 before saving. For example, with startCap 1 and a product cap of 25,
            // soulpoints become soulPoints[24]*soulPointsPerCost.
            shopInfo.soulpoints = GetSoulpointsFromLevelCap(cap);
            shopInfo.levelCap = cap;
            shopInfo.soulpointBonus = 0;
            gameSettings.pidPurchased[(int)ePid] = true;
            gameSettings.spEarned.spOffset = 0;
            FileIO.SaveGameSettings(gameSettings);
            UpdateCapPos();
            InitShowMessage("Thank you for purchase !", txt);
            CreateShopItems();
        }
    }

    /// <summary>
    /// Coroutine behind the restore button. online is true if IAP was already up, or if any service
    /// that was not initialized reports initialized right after its init call. It always waits
    /// three seconds. If online stays false, it only hides the wait panel and shows no message.
    /// </summary>
    IEnumerator RestorePurchases() {
        ShowWaitPanel();
        bool online = InstanceFinder.Find<Iap>().IsInitialized();
        if (!Advertisement.isInitialized) {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
            if (Advertisement.isInitialized) {
                online = true;
            }
        }
        if (!Chartboost.isInitialized()) {
            Chartboost.CreateWithAppId("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE");
            Chartboost.cacheRewardedVideo(CBLocation.Default);
            Chartboost.cacheInterstitial(CBLocation.Default);
            if (Chartboost.isInitialized()) {
                online = true;
            }
        }
        if (!InstanceFinder.Find<Iap>().IsInitialized()) {
            InstanceFinder.Find<Iap>().InitializePurchasing();
            if (InstanceFinder.Find<Iap>().IsInitialized()) {
                online = true;
            }
        }

        yield return new WaitForSeconds(3);
        if (online) {

            // Ids are the enum names in enum order, so index i of the returned flags matches
            // (int)eProductID.
            string[] productId = new string[Enum.GetNames(typeof(eProductID)).Length];
            for (int j = 0; j < productId.Length; j++) {
                productId[j] = ((eProductID)j).ToString();
            }
            bool[] pidPurchased;
            pidPurchased = InstanceFinder.Find<Iap>().GetProductPurchaseState(productId);
            HideWaitPanel();

            // A null or short result is treated as a failed connection.
            if (pidPurchased == null || pidPurchased.Length < Enum.GetNames(typeof(eProductID)).Length) {
                InitShowMessage("Network connection fail !", "Failed to connect to servers\ncheck your internet-connection and try again.");
            }
            else {
                // Prices and descriptions are rebuilt, since the store may now return data that
                // was not available at Initialize.
                CreateLocalizedPriceString();
                CreateShopItemNotes();
                bool restored = false;
                string restString = string.Empty;
                // Any difference sets restored, but only false-to-true changes are applied and
                // listed. A product flagged locally but not by the store stays flagged and adds no
                // line to the message.
                for (int i = 0; i < pidPurchased.Length; i++) {
                    if (gameSettings.pidPurchased[i] != pidPurchased[i]) {
                        restored = true;
                        if (pidPurchased[i] == true) {
                            gameSettings.pidPurchased[i] = true;
                            restString += productId[i] + "\n";
                        }
                    }
                }
                // Recomputes soulpoints, cap and VIP from the merged flags, saves, reports, and
                // rebuilds the items so newly owned products show as purchased.
                if (restored) {
                    shopInfo.soulpoints = GetSoulpoints();
                    shopInfo.levelCap = GetLevelCap();
                    shopInfo.vip = IsVip();
                    UpdateCapPos();
                    FileIO.SaveGameSettings(gameSettings);
                    InitShowMessage("Restore successful!", restString);
                    CreateShopItems();
                }
            }
        }
        // Runs on every path, including the offline one.
        HideWaitPanel();
    }

    /// <summary>
    /// Plays the click and asks Iap to buy the product by its enum name. Nothing here handles the
    /// outcome.
    /// </summary>
    void ExecuteIapButton(ShopItem newProduct) {

        thisAudioFX.clip = sfxClickButton;
        thisAudioFX.Play();
        InstanceFinder.Find<Iap>().Purchase(newProduct.pid.ToString());
    }

    /// <summary>
    /// Builds a two-line price label per product, indexed by (int)eProductID. Each localized price
    /// is split at its first digit into the text before it and the rest. If both parts together are
    /// longer than 6 characters, the currency code goes on the first line and the numeric part on
    /// the second. Otherwise the first line is blank and the parts are joined with a space.
    /// Example: "$0.99" splits at index 1 into "$" and "0.99", 5 characters, giving " \n$ 0.99".
    /// </summary>
    void CreateLocalizedPriceString() {

        Iap ia = InstanceFinder.Find<Iap>();
        string[] productId = new string[Enum.GetNames(typeof(eProductID)).Length];

        for (int j = 0; j < productId.Length; j++) {
            productId[j] = ((eProductID)j).ToString();
        }

        string[] locPriceString = ia.GetProductLocalizedPriceString(productId);
        string[] locPriceCode = ia.GetProductCurrencyCodes(productId);
        string priceValue, priceCurrency;
        productPriceString = new string[productId.Length];

        // With no store data, every product shows N/A on the second line.
        if (locPriceString == null) {
            for (int i = 0; i < productPriceString.Length; i++) {
                productPriceString[i] = " \nN/A";
            }
        }
        else {
            // A string with no digit leaves its entry null. locPriceCode is read at the same
            // index, so both arrays are assumed to line up.
            for (int i = 0; i < locPriceString.Length; i++) {

                for (int cut = 0; cut < locPriceString[i].Length; cut++) {
                    if (Char.IsNumber(locPriceString[i][cut])) {
                        priceValue = locPriceString[i].Substring(0, cut);
                        priceCurrency = locPriceString[i].Substring(cut);
                        if (priceValue.Length + priceCurrency.Length > 6) {
                            productPriceString[i] = locPriceCode[i] + "\n" + priceCurrency;
                        }
                        else {
                            productPriceString[i] = " \n" + priceValue + " " + priceCurrency;
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills shopItemNote with the store's product descriptions, indexed by (int)eProductID, or
    /// with N/A for every product when the store returns null.
    /// </summary>
    void CreateShopItemNotes() {

        Iap ia = InstanceFinder.Find<Iap>();
        string[] productId = new string[Enum.GetNames(typeof(eProductID)).Length];

        for (int j = 0; j < productId.Length; j++) {
            productId[j] = ((eProductID)j).ToString();
        }

        shopItemNote = ia.GetProductLocalizedDescription(productId);

        if (shopItemNote == null) {
            shopItemNote = new string[Enum.GetNames(typeof(eProductID)).Length];
            for (int i = 0; i < shopItemNote.Length; i++) {
                shopItemNote[i] = "N/A";
            }
        }
    }

    /// <summary>
    /// Set 0 is the level-up burst (cyan), 1 the gold burst (white), 2 the bonus appearing (bonus
    /// colour). Any other value keeps the previous frames. newPos is in boxSide units from the
    /// screen's top centre, and the 3x3 boxSide rect is centred on it. Example: (0, 2.5) gives x =
    /// centre - 1.5 boxSide and y = 1 boxSide.
    /// </summary>
    void InitBonusBurst(int animSet, Vector2 newPos) {
        switch (animSet) {
            case 0: texBonusAnim = texBonusBurst; colorBonusAnim = Color.cyan; break;
            case 1: texBonusAnim = texBonusGold; colorBonusAnim = Color.white; break;
            case 2: texBonusAnim = texBonusShow; colorBonusAnim = colorSoulpointsBonus; break;
        }
        rectBonusAnim = new Rect(
            Screen.width / 2 + (newPos.x - 1.5f) * boxSide,
            (newPos.y - 1.5f) * boxSide,
            3 * boxSide,
            3 * boxSide);
        bonusAnimIndex = 0;
        bonusAnimSpeed = texBonusAnim.Length;
        bonusAnim = true;

    }

    /// <summary>
    /// True if any purchased product is of VIP type; productInfo must have an entry for every index
    /// of pidPurchased.
    /// </summary>
    public bool IsVip() {
        for (int i = 0; i < gameSettings.pidPurchased.Length; i++) {
            if (productInfo[i].type == eProductType.VIP && gameSettings.pidPurchased[i] == true) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A floor of 8 applies even when the soulpoints map to a lower cap.
    /// </summary>
    public int GetLevelCap() {
        int cap = GetLevelCapFromSoulpoints(GetSoulpoints());
        if (cap < 8) {
            cap = 8;
        }
        return cap;
    }

    /// <summary>
    /// The summed levelCapAdd of purchased products is used as a level cap, and its soulpoint
    /// threshold is the purchased share. Sums below 25 add nothing. A sum above startCap+maxCap is
    /// clamped, and the top threshold alone is returned, without spOffset even when iapOnly is
    /// false. Otherwise the result is that threshold plus spOffset, or the threshold alone when
    /// iapOnly is set. Example: sum 35 gives soulPoints[35-startCap]*soulPointsPerCost.
    /// </summary>
    public int GetSoulpoints(bool iapOnly = false) {
        int addSp = 0;
        int spFromProdukt = 0;

        for (int i = 0; i < gameSettings.pidPurchased.Length; i++) {
            if (gameSettings.pidPurchased[i]) {
                spFromProdukt += productInfo[i].levelCapAdd;
            }
        }

        if (spFromProdukt >= 25) {
            if (spFromProdukt > baseplayerStats.startCap + baseplayerStats.maxCap) {
                spFromProdukt = baseplayerStats.startCap + baseplayerStats.maxCap;
                return GetSoulpointsFromLevelCap(spFromProdukt);
            }

            addSp = GetSoulpointsFromLevelCap(spFromProdukt);
        }

        if (iapOnly) {
            return addSp;
        }
        return addSp + gameSettings.spEarned.spOffset;
    }

    /// <summary>
    /// Rebuilds the whole item list. OnGUI calls it on every GUI call, so the list always follows
    /// the current cap and purchases. First comes the VIP slot, then upgrades by cap bracket, then
    /// two ad items, then the pixel layout.
    /// </summary>
    void CreateShopItems() {

        shopItem = new List<ShopItem>();
        int levelCap = GetLevelCap();

        // A VIP owner sees the owned VIP product(s) as purchased; others get the single VIP offer
        // for their bracket.
        if (IsVip()) {
            for (int i = 0; i < gameSettings.pidPurchased.Length; i++) {
                if (gameSettings.pidPurchased[i] && productInfo[i].type == eProductType.VIP) {
                    shopItem.Add(CreateIapItem((eProductID)i, true));
                }
            }
        }
        else {
            if (levelCap < 25) {
                shopItem.Add(CreateIapItem(eProductID.vip_android));
            }
            else if (levelCap < 35) {
                shopItem.Add(CreateIapItem(eProductID.vip_25_android));
            }
            else if (levelCap < 45) {
                shopItem.Add(CreateIapItem(eProductID.vip_35_android));
            }
            else {
                shopItem.Add(CreateIapItem(eProductID.vip_45_android));
            }
        }

        // Brackets are cap < 25, < 35, < 45 and above. In higher brackets, upgrades already bought
        // are still listed as purchased next to the one or two still on offer.
        if (levelCap < 25) {
            shopItem.Add(CreateIapItem(eProductID.upgrade_1_atrium_android));
            shopItem.Add(CreateIapItem(eProductID.upgrade_2_purgatory_android));
            shopItem.Add(CreateIapItem(eProductID.upgrade_3_inferno_android));
        }
        else if (levelCap < 35) {
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_1_atrium_android]) {
                shopItem.Add(CreateIapItem(eProductID.upgrade_1_atrium_android, true));
            }
            shopItem.Add(CreateIapItem(eProductID.upgrade_1_purgatory_android));
            shopItem.Add(CreateIapItem(eProductID.upgrade_2_inferno_android));
        }
        else if (levelCap < 45) {
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_1_atrium_android]) {
                shopItem.Add(CreateIapItem(eProductID.upgrade_1_atrium_android, true));
            }
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_1_purgatory_android]) {
                shopItem.Add(CreateIapItem(eProductID.upgrade_1_purgatory_android, true));
            }
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_2_purgatory_android]) {
                shopItem.Add(CreateIapItem(eProductID.upgrade_2_purgatory_android, true));
            }
            shopItem.Add(CreateIapItem(eProductID.upgrade_1_inferno_android));
        }
        else {

            // At 45 and above nothing is buyable. For each pair, the first owned product is shown,
            // and the second only when the first is not owned.
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_1_atrium_android]) {
                shopItem.Add(CreateIapItem(eProductID.upgrade_1_atrium_android, true));
            }
            else if (gameSettings.pidPurchased[(int)eProductID.upgrade_2_purgatory_android]) {
                shopItem.Add(CreateIapItem(eProductID.upgrade_2_purgatory_android, true));
            }
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_1_purgatory_android]) {
                shopItem.Add(CreateIapItem(eProductID.upgrade_1_purgatory_android, true));
            }
            else if (gameSettings.pidPurchased[(int)eProductID.upgrade_2_inferno_android]) {
                shopItem.Add(CreateIapItem(eProductID.upgrade_2_inferno_android, true));
            }
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_1_inferno_android]) {
                shopItem.Add(CreateIapItem(eProductID.upgrade_1_inferno_android, true));
            }
            else if (gameSettings.pidPurchased[(int)eProductID.upgrade_3_inferno_android]) {
                shopItem.Add(CreateIapItem(eProductID.upgrade_3_inferno_android, true));
            }
        }
        
        // Opened from the start menu, the ad items appear only below the maximum cap. Elsewhere
        // the soulpoint ads become gold ads once the cap is maxed.
        if (shopInit.from == eShopFrom.startMenue) {
            if (levelCap < baseplayerStats.startCap + baseplayerStats.maxCap) {
                shopItem.Add(CreateShowAdItem(eShowAdType.Vid1SP));
                shopItem.Add(CreateShowAdItem(eShowAdType.Vid2SP));
            }
        }
        else {
            if (levelCap < baseplayerStats.startCap + baseplayerStats.maxCap) {
                shopItem.Add(CreateShowAdItem(eShowAdType.Vid1SP));
                shopItem.Add(CreateShowAdItem(eShowAdType.Vid2SP));
            }
            else {
                shopItem.Add(CreateShowAdItem(eShowAdType.Vid1Gold));
                shopItem.Add(CreateShowAdItem(eShowAdType.Vid2Gold));
            }
        }

        // The row is centred on the screen. Its span is distanceProductButton*(count-1) plus
        // sizeProductButton.y, in boxSide units. Example: 4 items, distance 3, size.y 2 give a
        // span of 11, so xPos = centre - 5.5 boxSide. Text anchors sit at half the button width
        // (size.x), and zero-size rects let the centred styles centre on that point.
        if (shopItem.Count > 0) {
            float xPos = Screen.width/2 - (distanceProductButton*(shopItem.Count-1) + sizeProductButton.y)/2*boxSide;
            float xPosText = xPos + sizeProductButton.x/2*boxSide;
            for (int i=0; i<shopItem.Count;i++) {
                ShopItem tmp = shopItem[i];
                tmp.rectButton = new Rect(xPos+distanceProductButton*i*boxSide,heightProductButton*boxSide,sizeProductButton.x*boxSide,sizeProductButton.y*boxSide);
                tmp.rectPrice = new Rect(xPosText + distanceProductButton * i * boxSide, heightProductPrice * boxSide, 0, 0);
                tmp.rectPriceShadow = new Rect(xPosText + distanceProductButton * i * boxSide + offsetShadow * boxSide, heightProductPrice * boxSide+offsetShadow*boxSide, 0, 0);
				// Purchase items get their description by pid; ad items get the free tag rect
				// offset from their button.
				if (tmp.type != eProductType.ShowAd) {
                    tmp.info = shopItemNote[(int)tmp.pid];
					tmp.rectInfo = new Rect(xPosText + distanceProductButton * i * boxSide, heightProductInfo * boxSide, 0, 0);
				}
                else {
                    tmp.rectPointer = new Rect(xPos+distanceProductButton*i*boxSide+posPointerOffset.x*boxSide,heightProductButton*boxSide+posPointerOffset.y*boxSide,boxSide,boxSide);
                }
                // ShopItem is a struct, so the edited copy must be written back or the list keeps
                // the old rects.
                shopItem[i] = tmp;
            }
        }
    }

    /// <summary>
    /// texProductItem, productPriceString and productInfo are all indexed by pid, so each needs an
    /// entry for every eProductID.
    /// </summary>
    ShopItem CreateIapItem(eProductID pid, bool purchased = false) {
        ShopItem tmp = new ShopItem();
        tmp.pid = pid;
        tmp.type = productInfo[(int)pid].type;
        tmp.texButton = texProductItem[(int)pid];
        tmp.purchased = purchased;
        tmp.rectButton = new Rect();
        tmp.price = productPriceString[(int)pid];
        tmp.rectPrice = new Rect();
        tmp.rectPriceShadow = new Rect();
        tmp.info = String.Empty;
        tmp.rectInfo = new Rect();
        return tmp;
    }
    /// <summary>
    /// Texture and bonus are chosen by the ad type; pid stays at its default value.
    /// </summary>
    ShopItem CreateShowAdItem(eShowAdType type) {
        ShopItem tmp = new ShopItem();
        tmp.type = eProductType.ShowAd;
        tmp.texButton = texShowAdItem[(int)type];
        tmp.rectButton = new Rect();
        tmp.rectPrice = new Rect();
        tmp.rectPriceShadow = new Rect();
        tmp.info = String.Empty;
        tmp.rectInfo = new Rect();
        tmp.showAdType = type;
        tmp.showAdBonus = showAdBonus[(int)type];
        tmp.texPointer = texFreeTag;
        tmp.rectPointer = new Rect();
        return tmp;
    }
    /// <summary>
    /// Input.mousePosition has its origin at the bottom left and GUI rects at the top left, so y is
    /// flipped.
    /// </summary>
    public Vector2 mousePosGUI() {
        return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }
    /// <summary>
    /// Starts a one-second showBonus pause with its sound and a burst next to the bonus label;
    /// Update then moves on to addBonus.
    /// </summary>
    void InitBonusCount() {
        startTime = Time.time;
        duration = 1;
        state = eShopState.showBonus;
        thisAudioCount.clip = sfxShowBonus;
        thisAudioCount.Play();

        InitBonusBurst(2, new Vector2(posSoulpointsBonus.x+0.3f, posSoulpointsBonus.y+0.2f));
    }
    /// <summary>
    /// A press in the top-left box while idle opens the info overlay, and the next release closes
    /// it. While it is open, Update returns early and slides and counting pause.
    /// </summary>
    void Update() {
        if (guiActive) {
            if (infoActive) {
                if (Input.GetMouseButtonUp(0)) {
                    infoActive = false;
                }
                return;
            }
            else {
                if (state == eShopState.none && !showMessageWindow && Input.GetMouseButtonDown(0)) {
                    if (new Rect(0, 0, boxSide, boxSide).Contains(mousePosGUI())) {
                        infoActive = true;
                    }
                }
            }
        }

        // heightWindow moves by slideSpeed boxSides per second. Example: slideSpeed 16 and boxSide
        // 100 give 1600 px/s. It snaps to the goal and then starts the shop.
        if (slideUp) {
            heightWindow -= (slideSpeed * boxSide * Time.deltaTime);
            if (heightWindow <= slideGoal) {
                slideUp = false;
                heightWindow = slideGoal;
                StartShop();
            }
        }
        // Closing ends with guiActive false, which stops OnGUI drawing and the input checks.
        if (slideDown) {
            heightWindow += (slideSpeed * boxSide * Time.deltaTime);
            if (heightWindow >= slideGoal) {
                slideDown = false;
                guiActive = false;
            }
        }
        // Counting waits until no slide is running.
        if (state != eShopState.none && !slideUp && !slideDown) {
            switch (state) {
                // After the pause, the rate is the bonus divided by a one-second duration, so the
                // whole bonus lands in about a second. The target is truncated to a whole number.
                case eShopState.showBonus:
                    if (Time.time - startTime > duration) {
                        startTime = Time.time;
                        duration = 1;
                        thisAudioCount.clip = sfxCountup1;
                        thisAudioCount.Play();
                        shopInfo.countBonus = (shopInfo.soulpointBonus / duration);
                        shopInfo.finalSoulpoints = (int)(shopInfo.soulpoints + shopInfo.soulpointBonus);
                        state = eShopState.addBonus;
                    }
                    break;
                // At the end, soulpoints snap to the target and one more cap crossing is checked.
                // This catches a threshold that only the snap reaches.
                case eShopState.addBonus:
                    if (Time.time - startTime > duration) {
                        shopInfo.soulpoints = shopInfo.finalSoulpoints;
                        shopInfo.soulpointBonus = 0;
                        if (shopInfo.soulpoints >= shopInfo.nextCapSoulpoints) {
                            shopInfo.levelCap++;
                            thisAudioFX.clip = sfxRaiseLevel;
                            thisAudioFX.Play();
                            InitBonusBurst(0, new Vector2(0f, 2.5f));
                            if (shopInit.from == eShopFrom.startMenue) {
                                if (shopInfo.levelCap >= baseplayerStats.maxCap + baseplayerStats.startCap) {
                                    showAdAllowed = false;
                                }
                            }
                        }
                        // The gain is measured against the old offset before the offset is
                        // updated. Example: soulpoints 1200, purchased share 1000, old offset 150
                        // give a gain of 50 and a new offset of 200. The gain goes to the list
                        // chosen by spAddFrom; other values record nothing.
                        int tmpOffset = (int)shopInfo.soulpoints - GetSoulpoints(true) - gameSettings.spEarned.spOffset;
                        gameSettings.spEarned.spOffset = (int)shopInfo.soulpoints - GetSoulpoints(true);
                        switch (shopInfo.spAddFrom) {
                            case 1: gameSettings.spEarned.vid1.Add(tmpOffset); break;
                            case 2: gameSettings.spEarned.vid2.Add(tmpOffset); break;
                            case 3: gameSettings.spEarned.game.Add(tmpOffset); break;
                        }
                        FileIO.SaveGameSettings(gameSettings);
                        CreateShopItems();
                        state = eShopState.none;
                    }
                    else {
                        // Adds rate times deltaTime each frame. Each crossed threshold raises the
                        // cap by one, and nextCapSoulpoints is only updated by UpdateCapPos at the
                        // end of the frame, so at most one cap is gained per frame. On reaching
                        // the maximum cap, duration becomes 0 so the count ends next frame, and
                        // the target is set to the top threshold.
                        shopInfo.soulpoints += (shopInfo.countBonus * Time.deltaTime);
                        shopInfo.soulpointBonus -= (shopInfo.countBonus * Time.deltaTime);
                        if (shopInfo.soulpoints >= shopInfo.nextCapSoulpoints) {
                            shopInfo.levelCap++;
                            thisAudioFX.clip = sfxRaiseLevel;
                            thisAudioFX.Play();
                            InitBonusBurst(0, new Vector2(0f, 2.5f));
                            if (shopInfo.levelCap >= baseplayerStats.maxCap + baseplayerStats.startCap) {
                                duration = 0f;
                                shopInfo.finalSoulpoints = (int)baseplayerStats.soulPoints[baseplayerStats.soulPoints.Length - 1] * baseplayerStats.soulPointsPerCost;
                                if (shopInit.from == eShopFrom.startMenue) {
                                    showAdAllowed = false;
                                }
                            }
                            CreateShopItems();
                        }

                    }
                    // Runs every frame in both states, so the bar and cap markers follow the
                    // counting soulpoints.
                    UpdateCapPos();
                    break;
            }
        }
    }

    /// <summary>
    /// Finds the first threshold above soulpoints and returns the cap below it. Example: thresholds
    /// 0, 100, 250 (already scaled) and 120 soulpoints stop at i=2, giving startCap+1. Values below
    /// the first threshold give startCap-1, and values past all of them give startCap+maxCap.
    /// </summary>
    int GetLevelCapFromSoulpoints(int soulpoints) {
        for (int i = 0; i < baseplayerStats.soulPoints.Length; i++) {
            if (soulpoints < baseplayerStats.soulPoints[i] * baseplayerStats.soulPointsPerCost) {
                return i - 1 + baseplayerStats.startCap;
            }
        }
        return baseplayerStats.startCap + baseplayerStats.maxCap;
    }

    /// <summary>
    /// Inverse of the above. levelCap - startCap must be a valid index into soulPoints.
    /// </summary>
    int GetSoulpointsFromLevelCap(int levelCap) {
        return (int)baseplayerStats.soulPoints[levelCap - baseplayerStats.startCap] * baseplayerStats.soulPointsPerCost;
    }

    /// <summary>
    /// Places the three cap markers along the bar. Below the top cap, the next threshold is stored
    /// and the fraction between thresholds is computed. Example: thresholds 100 and 250 with 175
    /// soulpoints give 0.5. At the top, the next threshold is current+100 and the fraction is 0.
    /// capPosX moves 4 boxSide left per full cap step.
    /// </summary>
    void UpdateCapPos() {
        int capArrayIndex = shopInfo.levelCap - baseplayerStats.startCap;
        if (capArrayIndex < baseplayerStats.soulPoints.Length -1) {
            shopInfo.nextCapSoulpoints = (int)baseplayerStats.soulPoints[capArrayIndex + 1] * baseplayerStats.soulPointsPerCost;
            shopInfo.capPosRelative = (shopInfo.soulpoints - (baseplayerStats.soulPoints[capArrayIndex]*baseplayerStats.soulPointsPerCost))
                / ((baseplayerStats.soulPoints[capArrayIndex + 1] * baseplayerStats.soulPointsPerCost)-(baseplayerStats.soulPoints[capArrayIndex] * baseplayerStats.soulPointsPerCost));
        }
        else {
            shopInfo.nextCapSoulpoints = ((int)baseplayerStats.soulPoints[capArrayIndex]*baseplayerStats.soulPointsPerCost + 100);
            shopInfo.capPosRelative = 0;
        }
        shopInfo.capPosX = Screen.width / 2 - (4 * boxSide * shopInfo.capPosRelative) - 0.5f * boxSide;
        // Up to the halfway point the markers sit at -4, 0 and +4 boxSide and OnGUI labels them
        // cap-1, cap and cap+1. Past it they sit at 0, +4 and +8 and are labelled cap, cap+1 and
        // cap+2, so the nearer cap stays near the centre.
        if (shopInfo.capPosRelative <= 0.5f) {
            rectCap[0] = new Rect(shopInfo.capPosX - 4 * boxSide, posBar.y * boxSide, boxSide, boxSide);
            rectCap[1] = new Rect(shopInfo.capPosX, posBar.y * boxSide, boxSide, boxSide);
            rectCap[2] = new Rect(shopInfo.capPosX + 4 * boxSide, posBar.y * boxSide, boxSide, boxSide);

            rectCapText[0] = new Rect(rectCap[1].xMin, posBar.y * boxSide, 0, 0);
            rectCapText[1] = new Rect(rectCap[2].xMin, posBar.y * boxSide, 0, 0);
        }
        else {

            rectCap[0] = new Rect(shopInfo.capPosX + 0 * boxSide, posBar.y * boxSide, boxSide, boxSide);
            rectCap[1] = new Rect(shopInfo.capPosX + 4 * boxSide, posBar.y * boxSide, boxSide, boxSide);
            rectCap[2] = new Rect(shopInfo.capPosX + 8 * boxSide, posBar.y * boxSide, boxSide, boxSide);
            rectCapText[0] = new Rect(rectCap[0].xMin + boxSide, posBar.y * boxSide, 0, 0);
            rectCapText[1] = new Rect(rectCap[1].xMin + boxSide, posBar.y * boxSide, 0, 0);
        }

        for (int i = 0; i < rectCapLevel.Length; i++) {
            rectCapLevel[i] = new Rect(rectCap[i].xMin + 0.5f * boxSide, rectCap[i].yMin + posCapLevel * boxSide, 0, 0);
        }
    }

    /// <summary>
    /// Records the origin, result and bonus, starts the slide from the bottom with its sound, and
    /// builds the items. All origins slide to heightWindowFull. The start menu allows ads only for
    /// a non-VIP player below the maximum cap, judged from the current shopInfo.
    /// </summary>
    public void InitShop(eShopFrom from, float result, int bonusPoints=0) {

        shopInit.from = from;
        shopInit.result = result;
        shopInit.bonusPoints = bonusPoints;
        guiActive = true;
        heightWindow = Screen.height;
        slideUp = true;
        state = eShopState.none;
        thisAudioCount.clip = sfxSlide;
        thisAudioCount.Play();
        showAdAllowed = true;

        switch (from) {
            case eShopFrom.menue:
                slideGoal = heightWindowFull * boxSide;
                break;
            case eShopFrom.startMenue:
                showAdAllowed = false;
                slideGoal = heightWindowFull * boxSide;
                if (!shopInfo.vip && shopInfo.levelCap < (baseplayerStats.maxCap + baseplayerStats.startCap)) {
                    showAdAllowed = true;
                }
                break;
            case eShopFrom.death:
                slideGoal = heightWindowFull * boxSide;
                break;
            case eShopFrom.reward:
                slideGoal = heightWindowFull * boxSide;
                break;
        }
        CreateShopItems();
    }

    /// <summary>
    /// Called by Update when the slide-in ends. It recomputes soulpoints, cap and VIP, and sets the
    /// bonus to result times soulPointDungeonReward, truncated (0.5 and 200 give 100). Death and
    /// reward origins count the bonus in unless the cap is maxed, in which case the bonus is
    /// cleared. Reward also adds bonusPoints.
    /// </summary>
    void StartShop() {
        shopInfo = new ShopInfo();
        shopInfo.soulpoints = GetSoulpoints();
        shopInfo.levelCap = GetLevelCap();
        shopInfo.vip = IsVip();
        shopInfo.soulpointBonus = (int)(shopInit.result * soulPointDungeonReward);
        UpdateCapPos();
        isActive = true;
        switch (shopInit.from) {
            case eShopFrom.menue:
            case eShopFrom.startMenue:
				state = eShopState.none;
                break;
            case eShopFrom.death:
                if (shopInfo.levelCap < baseplayerStats.startCap + baseplayerStats.maxCap) {
                    shopInfo.spAddFrom = 3;
                    InitBonusCount();
                }
                else {
                    shopInfo.soulpointBonus = 0;
                    state = eShopState.none;
                }
                break;
            case eShopFrom.reward:
                if (shopInfo.levelCap < baseplayerStats.startCap + baseplayerStats.maxCap) {
					shopInfo.soulpointBonus += shopInit.bonusPoints;
					shopInfo.spAddFrom = 3;
                    InitBonusCount();
                }
                else {
                    shopInfo.soulpointBonus = 0;
                    state = eShopState.none;
                }
                break;
        }
    }

    //--------------------------------------------------------

    void OnGUI() {
        // Everything is drawn inside a group offset by heightWindow, so sliding moves the whole
        // window. Layout and items are rebuilt on each call from the current screen size and
        // state.
        if (guiActive) {

            InitGUI();
            CreateShopItems();

            GUI.skin = guiSkinIblis;
            GUI.depth = 0;
            GUI.BeginGroup(new Rect(0, heightWindow, Screen.width, Screen.height));

            //--------------------------------
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), texBlack, ScaleMode.StretchToFill );

            GUI.color = colorTitle;
            // Font sizes are set on the skin's custom styles in proportion to boxSide before each
            // label that uses them.
            GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontSizeTitle);
            if (shopInfo.vip) {
                GUI.Label(rectTitle, "VIP Member", "header_center");
            }
            else if (shopInfo.levelCap < baseplayerStats.maxCap + baseplayerStats.startCap) {
                GUI.Label(rectTitle, "Raise Your LevelCap", "header_center");
            }
            else {
                GUI.Label(rectTitle, "Your LevelCap is already maxed out", "header_center");
            }


            GUI.color = Color.white;
            GUI.DrawTexture(rectBarActive, texBarActive, ScaleMode.StretchToFill);
            GUI.DrawTexture(rectBar, texBar, ScaleMode.StretchToFill);
            GUI.DrawTexture(rectPointer, texPointer, ScaleMode.StretchToFill);

            // Draws the two marker layouts set by UpdateCapPos. In the first, the lower marker is
            // hidden at startCap and the upper one at the maximum cap.
            if (shopInfo.capPosRelative <= 0.5f) {
                GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeCapNumber);
                GUI.color = Color.white;
                if (shopInfo.levelCap > baseplayerStats.startCap) {
                    GUI.DrawTexture(rectCap[0], texCapActive, ScaleMode.StretchToFill);
                }
                GUI.DrawTexture(rectCap[1], texCapActive, ScaleMode.StretchToFill);
                if (shopInfo.levelCap < baseplayerStats.maxCap + baseplayerStats.startCap) {
                    GUI.DrawTexture(rectCap[2], texCap, ScaleMode.StretchToFill);
                }

                GUI.color = Color.black;
                if (shopInfo.levelCap > baseplayerStats.startCap) {
                    GUI.Label(rectCapLevel[0], String.Format("{0:0}", (shopInfo.levelCap - 1)), "bold_center");
                }
                GUI.Label(rectCapLevel[1], String.Format("{0:0}", (shopInfo.levelCap)), "bold_center");
                if (shopInfo.levelCap < baseplayerStats.maxCap + baseplayerStats.startCap) {
                    GUI.Label(rectCapLevel[2], String.Format("{0:0}", (shopInfo.levelCap + 1)), "bold_center");
                }

                GUI.skin.customStyles[5].fontSize = (int)(boxSide * fontSizeCapText);
                GUI.color = colorSoulpoints;
                GUI.Label(rectCapText[0], "your LevelCap", "normal_right");

                if (shopInfo.levelCap < baseplayerStats.maxCap + baseplayerStats.startCap) {
                    GUI.color = colorSoulpointsText;
                    GUI.Label(rectCapText[1], "next LevelCap", "normal_right");
                }
            }
            else {

                GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeCapNumber);
                GUI.color = Color.white;
                GUI.DrawTexture(rectCap[0], texCapActive, ScaleMode.StretchToFill);
                GUI.DrawTexture(rectCap[1], texCap, ScaleMode.StretchToFill);
                if (shopInfo.levelCap < baseplayerStats.maxCap + baseplayerStats.startCap) {
                    GUI.DrawTexture(rectCap[2], texCap, ScaleMode.StretchToFill);
                }
                GUI.color = Color.black;
                GUI.Label(rectCapLevel[0], String.Format("{0:0}", (shopInfo.levelCap)), "bold_center");
                GUI.Label(rectCapLevel[1], String.Format("{0:0}", (shopInfo.levelCap + 1)), "bold_center");
                if (shopInfo.levelCap < baseplayerStats.maxCap + baseplayerStats.startCap) {
                    GUI.Label(rectCapLevel[2], String.Format("{0:0}", (shopInfo.levelCap + 2)), "bold_center");
                }

                GUI.skin.customStyles[3].fontSize = (int)(boxSide * fontSizeCapText);
                GUI.color = colorSoulpoints;
                GUI.Label(rectCapText[0], "your LevelCap", "normal_left");
                GUI.color = colorSoulpointsText;
                GUI.Label(rectCapText[1], "next LevelCap", "normal_left");
            }

            GUI.color = Color.white;
            GUI.DrawTexture(rectBlendLeft, texBlendLeft, ScaleMode.StretchToFill);
            GUI.DrawTexture(rectBlendRight, texBlendRight, ScaleMode.StretchToFill);

            GUI.color = colorSoulpointsText;
            GUI.skin.customStyles[8].fontSize = (int)(boxSide * fontSizeSoulpointsText);
            GUI.Label(rectSoulpointsText, "Soulpoints:", "bold_right");
            GUI.color = colorSoulpoints;
            GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeSoulpoints);
            GUI.Label(rectSoulpoints, String.Format("{0:0}", (shopInfo.soulpoints)), "bold_center");
            // The bonus label is shown only while some bonus is still to be counted in.
            if (shopInfo.soulpointBonus > 0) {
                GUI.color = colorSoulpointsBonus;
                GUI.skin.customStyles[6].fontSize = (int)(boxSide * fontSizeSoulpoints);
                GUI.Label(rectSoulpointsBonus, String.Format("+{0:0}", (shopInfo.soulpointBonus)), "bold_left");
            }

            GUI.color = Color.white;
            // Restore can only be started while idle, with no message, slide or wait panel.
            if (state == eShopState.none && !showMessageWindow && !slideUp && !slideDown && !waitPanel) {
                if (GUI.Button(rectRestoreButton, texBtRestore, "button")) {
                    StartCoroutine(RestorePurchases());
                }
            }
            for (int i = 0; i < shopItem.Count; i++) {
                GUI.color = Color.white;
                // Ad items are live only when ads are allowed. Each type has a cooldown of
                // showAdDelay seconds after its last showAdLastTime. The free tag is drawn only
                // when its network reports a video ready.
                if (shopItem[i].type == eProductType.ShowAd && showAdAllowed) {
                    if (System.DateTime.Now > gameSettings.showAdLastTime[(int)shopItem[i].showAdType].AddSeconds(showAdDelay[(int)shopItem[i].showAdType])) {
                        if (state == eShopState.none && !showMessageWindow && !slideUp && !slideDown && !waitPanel) {
                            if (shopItem[i].showAdType == eShowAdType.Vid1SP || shopItem[i].showAdType == eShowAdType.Vid1Gold) {
                                if (Chartboost.hasRewardedVideo(CBLocation.Default)) {
                                    GUI.DrawTexture(shopItem[i].rectPointer, shopItem[i].texPointer, ScaleMode.StretchToFill);
                                }
                            }
                            else if (shopItem[i].showAdType == eShowAdType.Vid2SP || shopItem[i].showAdType == eShowAdType.Vid2Gold) {
                                if (Advertisement.IsReady(placementId)) {
                                    GUI.DrawTexture(shopItem[i].rectPointer, shopItem[i].texPointer, ScaleMode.StretchToFill);
                                }
                            }
                        }
                    }
                    GUI.DrawTexture(shopItem[i].rectButton, shopItem[i].texButton, ScaleMode.StretchToFill);
                    if (System.DateTime.Now > gameSettings.showAdLastTime[(int)shopItem[i].showAdType].AddSeconds(showAdDelay[(int)shopItem[i].showAdType])) {
                        if (state == eShopState.none && !showMessageWindow && !slideUp && !slideDown && !waitPanel) {
                            // The button is drawn fully transparent over the texture, so the hit
                            // area matches the button while DrawTexture supplies the visible
                            // image.
                            GUI.color = new Color(1, 1, 1, 0);

                            if (GUI.Button(shopItem[i].rectButton, shopItem[i].texButton, "button")) {
                                ShowAd(shopItem[i].showAdType);
                            }
                            GUI.color = Color.white;
                        }

                        GUI.color = Color.black;
                        GUI.Label(shopItem[i].rectPriceShadow," \nwatch Ad", "bold_center");
                        GUI.color = colorShopPrice;
                        GUI.Label(shopItem[i].rectPrice, " \nwatch Ad", "bold_center");
                    }
                    else { // cooldown, show remaning Time
                        // Remaining cooldown, shown from the span's minutes and seconds
                        // components.
                        System.TimeSpan timeLeft = gameSettings.showAdLastTime[(int)shopItem[i].showAdType].AddSeconds(showAdDelay[(int)shopItem[i].showAdType]).Subtract(System.DateTime.Now);
                        GUI.color = Color.black;
                        GUI.Label(shopItem[i].rectPriceShadow, String.Format("avaliable\nin {0}:{1:00}", timeLeft.Minutes,timeLeft.Seconds), "bold_center");
                        GUI.color = colorShopPrice;
                        GUI.Label(shopItem[i].rectPrice, String.Format("avaliable\nin {0}:{1:00}", timeLeft.Minutes,timeLeft.Seconds), "bold_center");
                    }
                }
                else {
                    GUI.DrawTexture(shopItem[i].rectButton, shopItem[i].texButton, ScaleMode.StretchToFill);

                    if (state == eShopState.none && !showMessageWindow && !slideUp && !slideDown && !waitPanel) {

                        // Purchased items get no button, only the overlay drawn after their
                        // labels.
                        if (!shopItem[i].purchased) {
                            GUI.color = new Color(1, 1, 1, 0);
                            if (GUI.Button(shopItem[i].rectButton, shopItem[i].texButton, "button")) {
                                ExecuteIapButton(shopItem[i]);
                            }
                            GUI.color = Color.white;
                        }
                    }
                    GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeShopPrice);
                    GUI.color = Color.black;
                    GUI.Label(shopItem[i].rectPriceShadow, shopItem[i].price, "bold_center");
                    GUI.color = colorShopPrice;
                    GUI.Label(shopItem[i].rectPrice, shopItem[i].price, "bold_center");
                    GUI.color = colorShopInfo;
                    GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeShopInfo);
                    GUI.Label(shopItem[i].rectInfo, shopItem[i].info, "normal_center");
                    GUI.color = Color.white;
                    if (shopItem[i].purchased) {
                        GUI.DrawTexture(shopItem[i].rectButton, texOverlayPurchased, ScaleMode.StretchToFill);
                    }
                }
            }

            // Advances the frame index by speed times deltaTime on each call and stops once it
            // passes the last frame.
            if (bonusAnim) {
                int index = (int)bonusAnimIndex;
                if (index < texBonusAnim.Length) {
                    GUI.color = colorBonusAnim;
                    GUI.DrawTexture(rectBonusAnim, texBonusAnim[index], ScaleMode.StretchToFill);
                    bonusAnimIndex += (bonusAnimSpeed * Time.deltaTime);
                }
                else {
                    bonusAnim = false;
                }
            }
            GUI.EndGroup();
            // Drawn outside the group in screen space, and only while idle and not sliding. The
            // wait panel comes first, then a message window, otherwise the close button and info
            // controls.
            if (state == eShopState.none && !slideDown && !slideUp) {


                if (waitPanel) {
                    GUI.color = new Color(1, 1, 1, 0.8f);
                    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texBlack, ScaleMode.StretchToFill);
                    GUI.color = Color.white;
                    GUI.DrawTexture(rectMessageWindow, texReAskBG, ScaleMode.StretchToFill);

                    GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeHeaderText);
                    GUI.color = colorHeaderText;
                    GUI.Label(rectMessageHeader, "Wait for connection", "bold_center");
                    GUI.color = colorStandardText;
                    GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeStandardText);
                    GUI.Label(rectMessageText, "trying to connect servers\nplease wait", "normal_center");
                }
                else if (showMessageWindow) {
                    GUI.color = new Color(1, 1, 1, 0.8f);
                    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texBlack, ScaleMode.StretchToFill);
                    GUI.color = Color.white;
                    GUI.DrawTexture(rectMessageWindow, texReAskBG, ScaleMode.StretchToFill);

                    GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeHeaderText);
                    GUI.color = colorHeaderText;
                    GUI.Label(rectMessageHeader, messageHeaderText, "bold_center");
                    GUI.color = colorStandardText;
                    GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeStandardText);
                    GUI.Label(rectMessageText, messageText, "normal_center");
                    GUI.color = Color.white;
                    if (GUI.Button(rectMessageButton, texBtContinue, "button")) {
                        thisAudioFX.clip = sfxClickButton;
                        thisAudioFX.Play();
                        showMessageWindow = false;
                    }

                }
                else {
                    GUI.color = colorShopInfo;
                    GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeShopInfo);
                    GUI.Label(rectCloseShopText, "Close Shop", "bold_center");

                    GUI.color = Color.white;
                    // Closing slides the window down and acts by origin: the menu resets dungeon
                    // stats and loads the hub through Game_Control, the reward screen is flagged
                    // as back from the shop, and death revives at the checkpoint.
                    if (GUI.Button(rectCloseShopButton, texBtClose, "button")) {
						isActive = false;
                        thisAudioFX.clip = sfxClickButton;
                        thisAudioFX.Play();
                        slideDown = true;
                        slideGoal = Screen.height;
                        thisAudioCount.clip = sfxSlide;
                        thisAudioCount.Play();
                        switch (shopInit.from) {
                            case eShopFrom.menue:

                                Game_Control gc = InstanceFinder.Find<Game_Control>();
                                gc.ResetDungeonStats(true);
                                InstanceFinder.Find<GUI_GameSettings>().LoadArcadeGame(gc.playerName);
                                if (gc.dungeon.type == eLevelType.hell) {
                                    gc.LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerHellgate;
                                }
                                else {
                                    gc.LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerEntry;
                                }
                                gc.LevelLoadingEvent.stage = eLoadLevelStage.clean_dungeon;
                                gc.SfxPlay(eUIsoundType.user, eUIspeakerType.select, gc.sfxDungeonEvent[(int)eDungeonEventSound.heroDeath]);
                                gc.InitLoadDungeon(eLevelType.hub);
                                break;
                            case eShopFrom.reward:
                                InstanceFinder.Find<GUI_DungeonReward>().backFromShop = true;
                                break;
                            case eShopFrom.death:
                                InstanceFinder.Find<Game_Control>().ReviveAtCheckpoint();
                                break;
                        }


                    }
                    if (!gameSettings.showHints) {
                        GUI.color = Color.white;
                        GUI.DrawTexture(new Rect(0, 0, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
                    }
                    else {

                        // Sin plus 2, over 3, pulses the hint brightness between 1/3 and 1 about
                        // every 1.26 seconds.
                        float scalar = (Mathf.Sin(Time.time * 5) + 2) / 3;
                        GUI.color = new Color(scalar, scalar, scalar, 1);
                        GUI.DrawTexture(new Rect(0, 0, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
                    }
                    GUI.color = Color.white;
                    if (infoActive) {
                        GUI.DrawTexture(new Rect(Screen.width / 2 - 8 * boxSide, 0, 16 * boxSide, Screen.height), texInfo, ScaleMode.StretchToFill, true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// OnGUI shows the message once idle and not sliding, and the continue button clears
    /// showMessageWindow.
    /// </summary>
    public void InitShowMessage(string header, string text) {
        messageHeaderText = header;
        messageText = text;
        showMessageWindow = true;
    }

    public void ShowWaitPanel() {
        waitPanel = true;
    }
    public void HideWaitPanel() {
        waitPanel = false;
    }

    /// <summary>
    /// Vid1 types use the rewarded-video network and Vid2 types the placement network. The reward
    /// arrives later through DidCompleteRewardedVideo or HandleShowResultUnityAds. When no video is
    /// ready, a fail sound and message explain it. The first network also re-caches a video if it
    /// is initialized.
    /// </summary>
    void ShowAd(eShowAdType type) {
        if (type == eShowAdType.Vid1SP || type == eShowAdType.Vid1Gold) {
            ShowWaitPanel();
            if (Chartboost.hasRewardedVideo(CBLocation.Default)) {
                Chartboost.showRewardedVideo(CBLocation.Default);
                HideWaitPanel();
                Debug.Log("show Interstitial");
            }
            else {
                HideWaitPanel();
                thisAudioFX.clip = sfxFail;
                thisAudioFX.Play();

                string header, text;
                if (Chartboost.isInitialized ()) {
                    Chartboost.cacheRewardedVideo(CBLocation.Default);
                    header = "Video not ready !";
                    text = "caching ...... please try again later";
                    Debug.Log("CB_Interstitial not ready ... caching");
                }
                else {
                    header = "Video network not ready !";
                    text = "CB_AdNetwork not found\ncheck internet-connection and push Restore";
                    Debug.Log("CB_AdNetwork is initialized: "  + Chartboost.isInitialized ());
                }
                InitShowMessage(header, text);
            }
        }
        else if (type == eShowAdType.Vid2SP || type == eShowAdType.Vid2Gold) {
            ShowWaitPanel();
            if (Advertisement.IsReady(placementId)) {
                ShowOptions options = new ShowOptions();
                options.resultCallback = HandleShowResultUnityAds;
                Advertisement.Show(placementId, options);
                HideWaitPanel();
            }
            else {
                HideWaitPanel();
                thisAudioFX.clip = sfxFail;
                thisAudioFX.Play();
                string header, text;
                if (Advertisement.isInitialized) {
                    header = "Video not ready !";
                    text = "caching ...... please try again later";
                    Debug.Log("Unity_Interstitial not ready ... caching");
                }
                else {
                    header = "Video network not ready !";
                    text = "Unity_AdNetwork not found\ncheck internet-connection and push Restore";
                    Debug.Log("Unity_AdNetwork is initialized: " + Advertisement.isInitialized);

                }
                InitShowMessage(header, text);
            }
        }
    }

    /// <summary>
    /// A finished video below the maximum cap counts in showAdBonus[1] as a video-2 gain and starts
    /// cooldown 1. At the maximum cap it adds showAdBonus[3] gold and starts cooldown 3. Both paths
    /// save. A skipped video only logs, so no reward is given and no cooldown starts.
    /// </summary>
    private void HandleShowResultUnityAds(ShowResult result) {
        HideWaitPanel();
        if (result == ShowResult.Finished) {
            if (shopInfo.levelCap < baseplayerStats.maxCap + baseplayerStats.startCap) {

                shopInfo.soulpoints = GetSoulpoints();
                shopInfo.soulpointBonus = showAdBonus[1];
                shopInfo.spAddFrom = 2;
                InitBonusCount();
                gameSettings.showAdLastTime[1] = DateTime.Now;
            }
            else {
                InitShowMessage("Thank you for your support", String.Format("You got {0:n0} goldpieces", showAdBonus[3]));
                thisAudioFX.clip = sfxGold;
                thisAudioFX.Play();
                InstanceFinder.Find<GUI_Inventory>().gold += showAdBonus[3];
                gameSettings.showAdLastTime[3] = DateTime.Now;
            }
            FileIO.SaveGameSettings(gameSettings);
            Debug.Log("Video completed");
        }
        else if (result == ShowResult.Skipped) {
            Debug.LogWarning("Video was skipped");
        }
        else if (result == ShowResult.Failed) {
            Debug.LogError("Video failed to show");
            thisAudioFX.clip = sfxFail;
            thisAudioFX.Play();
            InitShowMessage("Failed to show video !", "\ncheck your internet-connection and push Restore]");
        }
    }
    /// <summary>
    /// Converts the positioning fields into pixel rects from the screen centre or right edge. It
    /// runs in Initialize and on each OnGUI call, so Screen.width changes apply, while boxSide is
    /// only set in Initialize.
    /// </summary>
    void InitGUI() {
        rectPointer = new Rect(Screen.width / 2 + posPointer.xMin * boxSide, posPointer.yMin * boxSide, posPointer.width * boxSide, posPointer.height * boxSide);
        rectBar = new Rect(Screen.width / 2 + posBar.x * boxSide, posBar.y * boxSide, 8 * boxSide, boxSide);
        rectBarActive = new Rect(Screen.width / 2 + posBarActive.x * boxSide, posBarActive.y * boxSide, 8 * boxSide, boxSide);
        rectBlendLeft = new Rect(Screen.width / 2 + posBlendLeft.x * boxSide, posBlendLeft.y * boxSide, 8 * boxSide, boxSide);
        rectBlendRight = new Rect(Screen.width / 2 + posBlendRight.x * boxSide, posBlendRight.y * boxSide, 8 * boxSide, boxSide);
        rectSoulpoints = new Rect(Screen.width / 2 + posSoulpoints.x * boxSide, posSoulpoints.y * boxSide, 0, 0);
        rectSoulpointsBonus = new Rect(Screen.width / 2 + posSoulpointsBonus.x * boxSide, posSoulpointsBonus.y * boxSide, 0, 0);
        rectSoulpointsText = new Rect(Screen.width / 2 + posSoulpointsText.x * boxSide, posSoulpointsText.y * boxSide, 0, 0);
        rectTitle = new Rect(Screen.width / 2, heightTitle * boxSide, 0, 0);
        rectCloseShopText = new Rect(Screen.width - posCloseShopText.x * boxSide, posCloseShopText.y * boxSide, 0, 0);
        rectCloseShopButton = new Rect(Screen.width - posCloseShopButton.x * boxSide, posCloseShopButton.y * boxSide, 2 * boxSide, boxSide);
        rectMessageWindow = new Rect(Screen.width / 2 - posMessageWindow.width / 2 * boxSide, posMessageWindow.yMin * boxSide, posMessageWindow.width * boxSide, posMessageWindow.height * boxSide);
        rectMessageHeader = new Rect(Screen.width / 2, heightMessageHeader * boxSide, 0, 0);
        rectMessageText = new Rect(Screen.width / 2, heightMessageText * boxSide, 0, 0);
        rectMessageButton = new Rect(Screen.width / 2 - boxSide, heightMessageButton * boxSide, 2 * boxSide, boxSide);
        rectRestoreButton = new Rect(Screen.width - (2 * boxSide), 0, 2 * boxSide, boxSide);
    }

    // This method is invoked when a rewarded video has been completed (i.e. the user watched the 
    // whole video) and should receive a reward
    void DidCompleteRewardedVideo(CBLocation location, int reward)
    {
		// Mirrors the placement-network handler with indices 0 and 2 and spAddFrom 1: soulpoints
		// below the maximum cap, gold at it, then save.
		if (shopInfo.levelCap < baseplayerStats.maxCap + baseplayerStats.startCap) {
			shopInfo.soulpoints = GetSoulpoints ();
            shopInfo.soulpointBonus = showAdBonus[0];
			shopInfo.spAddFrom = 1;
			InitBonusCount ();
		gameSettings.showAdLastTime [0] = DateTime.Now;
		}
		else {
            InitShowMessage("Thank you for your support", String.Format("You got {0:n0} Goldpieces", showAdBonus[2]));
			thisAudioFX.clip = sfxGold;
			thisAudioFX.Play();
            InstanceFinder.Find<GUI_Inventory>().gold += showAdBonus[2];
			gameSettings.showAdLastTime [2] = DateTime.Now;
		}
		FileIO.SaveGameSettings (gameSettings);
        Debug.Log("CbRewardedVideo completed");
    }

    // This method is invoked when an interstitial is closed
    void DidCloseInterstitial(CBLocation location)
    {
        // Hands control back to the reward screen's count; a GUI_DungeonReward instance must be
        // findable.
        InstanceFinder.Find<GUI_DungeonReward>().StartRewardCount();
        Debug.Log("Interstitial closed");
    }
}
