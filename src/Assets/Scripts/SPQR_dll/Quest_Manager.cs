/*
 * Builds runtime quests from QuestEditor assets, keeps them in open and closed lists, advances
 * them when game events arrive, pays out rewards and draws an IMGUI quest journal. Initialize must
 * run before anything else: it loads the assets, looks up the controllers in remote, sizes every
 * per-list array by the eQuestList enum and lays out the GUI from boxSide. CreateQuest and
 * LoadQuests fill questList, and CreateEvent gives each quest an EventClass pattern built from its
 * link settings. EventListener matches incoming events against the open quests' patterns and
 * passes the matches to ExecQuest, which rewards the player and then continues the quest, spawns
 * follow-ups or moves it to the closed list. EnableGUI copies the visible quests into
 * guiQuestList, which Update and OnGUI read while guiActive is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class Quest_Manager : MonoBehaviour {

    /// <summary>
    /// Controllers filled in Initialize through InstanceFinder; sounds, GUI mode, items, floor
    /// loot, gold and trigger markers are all reached through these, so no other method works
    /// before Initialize has run.
    /// </summary>
    [Header("Remote Scripts")]
    RemoteScript remote;

    /// <summary>
    /// One list per eQuestList slot, indexed by casting the enum to int; only the open and closed
    /// slots are used here, and ExecQuest moves finished quests from open to closed.
    /// </summary>
    public List<QuestClass>[] questList;
    /// <summary>
    /// Snapshot of questList without hidden quests, rebuilt only in EnableGUI; Update and OnGUI
    /// read this copy, so quests added while the journal is open do not appear until the next
    /// EnableGUI.
    /// </summary>
    private List<QuestClass>[] guiQuestList;
    /// <summary>
    /// IDs of quests already created; CreateQuest returns early on an ID found here, a follow-up
    /// that continues the same quest object adds its new ID, and LoadQuests swaps in the saved
    /// list.
    /// </summary>
    public List<string> questIDList;

    /// <summary>
    /// Work queue for EventListener: matches are collected in the scan and run afterwards, because
    /// ExecQuest adds to and removes from the open list being scanned.
    /// </summary>
    private List<QuestClass> questsToExecute;

    /// <summary>
    /// Every QuestEditor asset under Resources "Game/Quests"; LoadQuests searches it by questID to
    /// rebuild saved quests.
    /// </summary>
    private QuestEditor[] allQuests;
    /// <summary>
    /// Selected row per eQuestList slot; it becomes -1 when a list is empty (Count - 1) or when
    /// IndexOf does not find a quest, so OnGUI range-checks it before use.
    /// </summary>
    private int[] selectedQuest;

    /// <summary>
    /// Layout unit of one eighth of the screen height; every edit rect, line spacing and font size
    /// is multiplied by it, e.g. a 1080 pixel high screen gives 135.
    /// </summary>
    private float boxSide;
    public GUISkin guiSkinIblis;

    /// <summary>
    /// True when the journal was opened for one particular quest; only then does OnGUI draw the
    /// accept button.
    /// </summary>
    public bool popUpQuest;
    /// <summary>
    /// Which list the journal shows; it indexes guiQuestList and selectedQuest in Update and OnGUI.
    /// </summary>
    private eQuestList journalMode;

    Rect rectWindowJournal;
    Rect rectWindowQuest;
    /// <summary>
    /// The public edit rects are in boxSide units for inspector tuning; InitGUIElements converts
    /// each into the matching private pixel rect.
    /// </summary>
    public Rect editButtonToggle;
    Rect rectButtonToggleMode;
    public Rect editJournalHeader;
    Rect rectJournalHeader;
    public Rect editButtonAccept;
    Rect rectButtonAccept;
    public Rect editQuestHeader;
    Rect rectQuestHeader;
    public Rect editQuestTitleIcon;
    Rect rectQuestTitleIcon;
    public Rect editQuestTitle;
    Rect rectQuestTitle;
    public Rect editQuestDescription;
    Rect rectQuestDescription;
    public Rect editQuestLoot;
    Rect rectQuestLoot;

    /// <summary>
    /// Rect of the first of twelve list rows; each row below it is lowered by editLineSpace
    /// boxSides, and the Sel variants replace x, width and height of row 3, the selected row.
    /// </summary>
    public Rect editQuestListLine;
    Rect[] rectQuestListLine;
    public Rect editQuestListLineIcon;
    Rect[] rectQuestListLineIcon;
    public Rect editQuestListLineSel;
    public Rect editQuestListLineIconSel;

    /// <summary>
    /// Drag distance in boxSide units that moves the selection by one row.
    /// </summary>
    public float dragSpeed;
    public float editLineSpace;
    public float editRewardLineSpace;

    public float editFontSizeHeader;
    public float editFontSizeLine;
    public float editFontSizeDescription;
    public float editFontSizeRewards;

    /// <summary>
    /// Tint per list row; rows 0 to 2 above and rows 4 to 11 below the selected row fade out with
    /// distance, while row 3 is drawn white.
    /// </summary>
    Color[] lineColor;

    public Rect editRewardListLine;
    Rect[] rectRewardListLine;
    /// <summary>
    /// Alpha lost per row below the selection; rows above the selection lose 2.4 times as much per
    /// row.
    /// </summary>
    public float alphaMod;

    public Texture2D texWindowQuest;
    public Texture2D texWindowDescription;
    public Texture2D texWindowJournal;

    /// <summary>
    /// Icon of the mode toggle; it shows the mode the button switches to, so the closed icon is
    /// shown while the open list is displayed and the reverse.
    /// </summary>
    private Texture2D texButtonJournalMode;
    public Texture2D texButtonToggleModeOpen;
    public Texture2D texButtonToggleModeClosed;
    public Texture2D texButtonAccept;
    public Texture2D texStoryQuestSelected;
    public Texture2D texStoryQuest;
    public Texture2D texSideQuestSelected;
    public Texture2D texSideQuest;
    public Texture2D texClosedQuestSelected;
    public Texture2D texClosedQuest;
    public Texture2D texScrollbar;

    public Texture2D testplane;

    private string strTextWindow;
    public bool guiActive;
    /// <summary>
    /// Indexed by the reward's itemQuality and itemType cast to int, so each array needs an entry
    /// for every value those enums can take.
    /// </summary>
    public Texture2D[] texRewardLootSlot;
    public Texture2D[] texRewardLootType;

    /// <summary>
    /// mouseDown is set while a drag in the journal list is under way; initMousePos is the point
    /// the next drag step is measured from.
    /// </summary>
    bool mouseDown;
    Vector2 initMousePos;
    Vector2 mousePos;

    /// <summary>
    /// While set, Update swallows all input until the left mouse button is released.
    /// </summary>
    bool waitMouseUp;

    /// <summary>
    /// Quest button hidden in Initialize and shown again whenever a non-hidden quest is created,
    /// updated or finished.
    /// </summary>
    public GameObject goButtonQuest;

    void Update() { if (guiActive) {

        // Returning here consumes the whole frame, so no drag or click is processed until the
        // button comes up.
        if (waitMouseUp) {
            if (Input.GetMouseButtonUp(0)) {
                waitMouseUp = false;
            }
            return;
        }
        if (mouseDown) {
            // A drag step fires once the pointer is more than boxSide * dragSpeed pixels from the
            // anchor, e.g. 135 * 0.3 = 40.5 pixels; moving up in GUI space (smaller y) selects the
            // next later quest, moving down the earlier one.
            if (mouseDown && Vector2.Distance(initMousePos, mousePosGUI()) > boxSide * dragSpeed) {
                if (initMousePos.y > mousePosGUI().y) {
                    selectedQuest[(int)journalMode]++;
                }
                else {
                    selectedQuest[(int)journalMode]--;
                }
                // The scroll sound is checked before clamping, so dragging past either end of the
                // list stays silent.
                if (selectedQuest[(int)journalMode] >= 0 && selectedQuest[(int)journalMode] < guiQuestList[(int)journalMode].Count) {
                    remote.gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
                }
                // Clamp into the list; with an empty list the first clamp sets 0 and the second
                // sets Count - 1 = -1, so the selection ends at -1.
                if (selectedQuest[(int)journalMode] < 0) {
                    selectedQuest[(int)journalMode] = 0;
                }
                if (selectedQuest[(int)journalMode] > guiQuestList[(int)journalMode].Count - 1) {
                    selectedQuest[(int)journalMode] = guiQuestList[(int)journalMode].Count - 1;
                }
                // Moving the anchor means each further step needs another full threshold distance,
                // so at most one step per frame.
                initMousePos = mousePosGUI();
            }
            // Release is checked after the step, so movement in the release frame still counts.
            if (Input.GetMouseButtonUp(0)) {
                mouseDown = false;
            }
        }
        else if (Input.GetMouseButtonDown(0)) {
            // A press inside the journal starts a drag, a press inside the quest window does
            // nothing, and a press anywhere else closes the journal.
            mousePos = mousePosGUI();
            initMousePos = mousePos;

            if (rectWindowJournal.Contains(mousePos)) {
                mouseDown = true;
            }
            else if (!rectWindowQuest.Contains(mousePos)) {
                remote.gameControl.setGUI(eGuiMode.questLog, false);
                remote.gameControl.SfxPlay(eUIsoundType.windowClose, eUIspeakerType.ambient);
            }
        }
    } }

    //the journal: the open or closed list on the left, the selected line (3) in the quest window on the right; a popped up quest gets the accept button
    void OnGUI() { if (guiActive) {
        GUI.skin = guiSkinIblis;
        GUI.depth = 5;
        GUI.color = Color.white;
        // Captured once per frame, so when the toggle button below changes journalMode the rest of
        // this frame still draws the previous list and selection.
        List<QuestClass> list = guiQuestList[(int)journalMode];
        int selected = selectedQuest[(int)journalMode];

        GUI.DrawTexture(rectWindowJournal, texWindowJournal);
        // Font size is boxSide times the edit factor, truncated to int, e.g. 135 * 0.3 = 40.5
        // gives 40.
        GUI.skin.customStyles[1].fontSize = (int)(boxSide * editFontSizeHeader);
        GUI.Label(rectJournalHeader, journalMode == eQuestList.open ? "Open Quests" : "Closed Quests", "header_center");
        if (GUI.Button(rectButtonToggleMode, texButtonJournalMode, "button")) {
            journalMode = journalMode == eQuestList.open ? eQuestList.closed : eQuestList.open;
            texButtonJournalMode = journalMode == eQuestList.open ? texButtonToggleModeClosed : texButtonToggleModeOpen;
            // After switching, the selection jumps to the last entry of the new list, or -1 if
            // that list is empty.
            selectedQuest[(int)journalMode] = guiQuestList[(int)journalMode].Count - 1;
        }
        GUI.skin.customStyles[3].fontSize = (int)(boxSide * editFontSizeLine);
        // Twelve rows centred on row 3: row i shows entry selected + i - 3, so three earlier
        // quests sit above the selection and up to eight later ones below; with selected 5 the
        // rows show entries 2 to 13 and skip indices past the end.
        for (int i = 0; i < rectQuestListLine.Length; i++) {
            int j = selected + i - 3;
            if (j >= 0 && j < list.Count) {
                // Row 3 is drawn full white, other rows with their faded tint from lineColor.
                GUI.color = i == 3 ? Color.white : lineColor[i];
                GUI.DrawTexture(rectQuestListLineIcon[i], QuestIcon(list[j], i == 3));
                GUI.Label(rectQuestListLine[i], list[j].title, "normal_left");
            }
        }
        // Reset so the quest window below is not drawn with the tint of the last list row.
        GUI.color = Color.white;

        // The right-hand quest window is drawn only for a valid selection, so an empty list or a
        // -1 selection shows just the journal.
        if (selected >= 0 && selected < list.Count) {
            QuestClass quest = list[selected];
            GUI.DrawTexture(rectWindowQuest, texWindowQuest);
            GUI.Label(rectQuestHeader, journalMode == eQuestList.open ? "Quest" : "Quest completed", "header_center");
            GUI.DrawTexture(rectQuestTitleIcon, QuestIcon(quest, true));
            GUI.Label(rectQuestTitle, quest.title, "header_center");
            GUI.DrawTexture(rectQuestDescription, texWindowDescription);
            GUI.skin.customStyles[3].fontSize = (int)(boxSide * editFontSizeDescription);
            GUI.Label(rectQuestDescription, quest.questDescription, "normal_left");
            if (quest.showRewards) {
                GUI.skin.customStyles[3].fontSize = (int)(boxSide * editFontSizeRewards);
                // Up to four reward lines, one per rect; value[i] is read in step with type[i], so
                // the value list must be at least as long as the type list.
                for (int i = 0; quest.reward.type != null && i < quest.reward.type.Count && i < rectRewardListLine.Length; i++) {
                    GUI.Label(rectRewardListLine[i], quest.reward.value[i] + " " + quest.reward.type[i], "normal_left");
                }
                if (quest.reward.itemType != eQuestRewardItem.none) {
                    // Both textures use the same rect: the quality slot is drawn first and the
                    // item type icon on top of it.
                    GUI.DrawTexture(rectQuestLoot, texRewardLootSlot[(int)quest.reward.itemQuality]);
                    GUI.DrawTexture(rectQuestLoot, texRewardLootType[(int)quest.reward.itemType]);
                }
            }
            // Accept closes the journal the same way as a click outside both windows.
            if (popUpQuest && GUI.Button(rectButtonAccept, texButtonAccept, "button")) {
                remote.gameControl.setGUI(eGuiMode.questLog, false);
                remote.gameControl.SfxPlay(eUIsoundType.windowClose, eUIspeakerType.ambient);
            }
        }
    } }

    /// <summary>
    /// In closed mode every quest gets the closed icon, whether or not it is a story quest; in open
    /// mode story and side quests get their own icons, each in a selected and normal form.
    /// </summary>
    Texture2D QuestIcon(QuestClass quest, bool selected) {
        if (journalMode == eQuestList.closed) {
            return selected ? texClosedQuestSelected : texClosedQuest;
        }
        if (quest.isStoryQuest) {
            return selected ? texStoryQuestSelected : texStoryQuest;
        }
        return selected ? texSideQuestSelected : texSideQuest;
    }

    public Vector2 mousePosGUI() {
        // Input.mousePosition counts y from the bottom and GUI rects from the top, so y is
        // flipped; on a 1080 pixel screen a mouse y of 1000 becomes 80.
        return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }

    public void EnableGUI(QuestClass newQuest = null) {
        remote.gameControl.SfxPlay(eUIsoundType.windowOpen, eUIspeakerType.ambient);
        remote.gameControl.setGUI(eGuiMode.questLog, true);
        // Clearing both flags drops any drag left over from an earlier session.
        mouseDown = false;
        waitMouseUp = false;

        // Visible lists keep questList order, so the most recently added quest is always the last
        // entry.
        for (int i = 0; i < guiQuestList.Length; i++) {
            guiQuestList[i].Clear();
            for (int j = 0; j < questList[i].Count; j++) {
                if (!questList[i][j].hidden) {
                    guiQuestList[i].Add(questList[i][j]);
                }
            }
        }

        // Opened without a quest: show the open list, falling back to closed only when open is
        // empty and closed is not, then select the newest entry.
        if (newQuest == null) {
            popUpQuest = false;
            journalMode = eQuestList.open;
            if (guiQuestList[(int)journalMode].Count <= 0 && guiQuestList[(int)eQuestList.closed].Count > 0) {
                journalMode = eQuestList.closed;
            }
            // -1 when both lists are empty, which leaves the quest window undrawn.
            selectedQuest[(int)journalMode] = guiQuestList[(int)journalMode].Count - 1;

            if (journalMode == eQuestList.open) {
                texButtonJournalMode = texButtonToggleModeClosed;
            }
            else {
                texButtonJournalMode = texButtonToggleModeOpen;
            }
        }
        else {
            // Opened for a quest: the mode follows which full list holds it, and the selection is
            // its index in the visible list, -1 for a hidden quest.
            popUpQuest = true;
            if (questList[(int)eQuestList.open].Contains(newQuest)) {
                journalMode = eQuestList.open;
            }
            else {
                journalMode = eQuestList.closed;
            }
            selectedQuest[(int)journalMode] = guiQuestList[(int)journalMode].IndexOf(newQuest);
        }
    }

    public void Initialize() {
        // Kept hidden until a non-hidden quest is created, updated or finished.
        goButtonQuest.SetActive(false);

        allQuests = Resources.LoadAll<QuestEditor>("Game/Quests");
        questsToExecute = new List<QuestClass>();
        remote.gameControl = InstanceFinder.Find<Game_Control>();
        remote.itemControl = InstanceFinder.Find<item_control>();
        remote.lootControl = InstanceFinder.Find<floorLoot>();
        remote.inventoryControl = InstanceFinder.Find<GUI_Inventory>();
        remote.triggerControl = InstanceFinder.Find<Trigger_Manager>();

        // Sized by the number of eQuestList names, so each enum member has its own slot in
        // questList, selectedQuest and guiQuestList.
        questList = new List<QuestClass>[System.Enum.GetNames(typeof(eQuestList)).Length];
        for (int i = 0; i < questList.Length; i++) {
            questList[i] = new List<QuestClass>();
        }
        selectedQuest = new int[System.Enum.GetNames(typeof(eQuestList)).Length];
        guiQuestList = new List<QuestClass>[System.Enum.GetNames(typeof(eQuestList)).Length];
        for (int i = 0; i < guiQuestList.Length; i++) {
            guiQuestList[i] = new List<QuestClass>();
        }
        // Layout is computed here and nowhere else, from the screen size at the time of this call.
        InitGUIElements();
    }

    void InitGUIElements() {
        // Screen.height / 8 is integer division, so 1085 gives 135, not 135.625.
        boxSide = Screen.height / 8;

        // Quest window on the right and journal on the left, each five boxSides wide and full
        // height; at 1920 x 1080 both are 675 wide and the quest window starts at x 1245.
        rectWindowQuest = new Rect(Screen.width - 5 * boxSide, 0, 5 * boxSide, Screen.height);
        rectWindowJournal = new Rect(0, 0, 5 * boxSide, Screen.height);

        // Each edit rect is scaled field by field, e.g. edit (1, 6, 2, 1) with boxSide 135 gives
        // (135, 810, 270, 135).
        rectButtonAccept = new Rect(editButtonAccept.x * boxSide, editButtonAccept.y * boxSide, editButtonAccept.width * boxSide, editButtonAccept.height * boxSide);
        rectButtonToggleMode = new Rect(editButtonToggle.x * boxSide, editButtonToggle.y * boxSide, editButtonToggle.width * boxSide, editButtonToggle.height * boxSide);

        rectJournalHeader = new Rect(editJournalHeader.x * boxSide, editJournalHeader.y * boxSide, editJournalHeader.width * boxSide, editJournalHeader.height * boxSide);
        rectQuestHeader = new Rect(editQuestHeader.x * boxSide, editQuestHeader.y * boxSide, editQuestHeader.width * boxSide, editQuestHeader.height * boxSide);
        rectQuestTitle = new Rect(editQuestTitle.x * boxSide, editQuestTitle.y * boxSide, editQuestTitle.width * boxSide, editQuestTitle.height * boxSide);
        rectQuestTitleIcon = new Rect(editQuestTitleIcon.x * boxSide, editQuestTitleIcon.y * boxSide, editQuestTitleIcon.width * boxSide, editQuestTitleIcon.height * boxSide);
        rectQuestDescription = new Rect(editQuestDescription.x * boxSide, editQuestDescription.y * boxSide, editQuestDescription.width * boxSide, editQuestDescription.height * boxSide);
        rectQuestLoot = new Rect(editQuestLoot.x * boxSide, editQuestLoot.y * boxSide, editQuestLoot.width * boxSide, editQuestLoot.height * boxSide);

        rectRewardListLine = new Rect[4];
        for (int i = 0; i < 4; i++) {
            // Four reward rows, each editRewardLineSpace boxSides below the one before; OnGUI
            // draws at most this many reward lines.
            rectRewardListLine[i] = new Rect(editRewardListLine.x * boxSide, editRewardListLine.y * boxSide + i * boxSide * editRewardLineSpace, editRewardListLine.width * boxSide, editRewardListLine.height * boxSide);
        }
        rectQuestListLine = new Rect[12];
        rectQuestListLineIcon = new Rect[12];
        for (int i = 0; i < 12; i++) {
            // Twelve list rows and icons share the same vertical step, so icon i stays level with
            // row i.
            rectQuestListLine[i] = new Rect(editQuestListLine.x * boxSide, editQuestListLine.y * boxSide + i * boxSide * editLineSpace, editQuestListLine.width * boxSide, editQuestListLine.height * boxSide);
            rectQuestListLineIcon[i] = new Rect(editQuestListLineIcon.x * boxSide, editQuestListLineIcon.y * boxSide + i * boxSide * editLineSpace, editQuestListLineIcon.width * boxSide, editQuestListLineIcon.height * boxSide);
        }

        // Alpha fades from 1 toward the selection's edges: with alphaMod 0.1 rows 2, 1, 0 get
        // 0.76, 0.52, 0.28 and rows 4 to 11 get 0.9 down to 0.2.
        float h = 1;
        lineColor = new Color[12];

        for (int i = 2; i >= 0; i--) {
            lineColor[i] = new Color(0.6f, 0.6f, 0.6f, h -= (alphaMod * 2.4f));
        }

        h = 1;

        for (int i = 4; i < 12; i++) {
            lineColor[i] = new Color(0.6f, 0.6f, 0.6f, h -= (alphaMod));
        }

        // Row 3 takes the Sel x, width and height but keeps the normal y step, so the highlighted
        // row stays in line with its neighbours.
        rectQuestListLine[3] = new Rect(editQuestListLineSel.x * boxSide, editQuestListLine.y * boxSide + 3 * boxSide * editLineSpace, editQuestListLineSel.width * boxSide, editQuestListLineSel.height * boxSide);
        rectQuestListLineIcon[3] = new Rect(editQuestListLineIconSel.x * boxSide, editQuestListLineIcon.y * boxSide + 3 * boxSide * editLineSpace, editQuestListLineIconSel.width * boxSide, editQuestListLineIconSel.height * boxSide);
    }

    public void EventListener(EventClass newEvent) {
        // Cleared per call so quests matched by a previous event are not run again.
        questsToExecute.Clear();
        for (int i = 0; i < questList[(int)eQuestList.open].Count; i++) {
            // First filter is the event type; the switch then checks the extra fields each type
            // needs.
            if (questList[(int)eQuestList.open][i].questEvent.eventID == newEvent.eventID) {
                // Stays true for event types without a case below, so such quests never complete
                // from this method.
                bool noMatch = true;
                switch (newEvent.eventID) {
                    // Dungeon-wide events match on the dungeon alone.
                    case eEventID.dungeonLoaded:
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon) {
                            noMatch = false;
                        }
                        break;
                    case eEventID.dungeonExitUsed:
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon) {
                            noMatch = false;
                        }
                        break;
                    case eEventID.dungeonEntryUsed:
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon) {
                            noMatch = false;
                        }
                        break;
                    case eEventID.dungeonEntityTriggered:
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon && questList[(int)eQuestList.open][i].questEvent.entityID == newEvent.entityID) {
                            // Counted goals: with actionCount 3 the first two matching events only
                            // raise counter and the third completes the quest; an actionCount of 0
                            // or less completes on the first match.
                            if (questList[(int)eQuestList.open][i].actionCount > 0) {
                                questList[(int)eQuestList.open][i].counter++;
                                if (questList[(int)eQuestList.open][i].counter >= questList[(int)eQuestList.open][i].actionCount) {
                                    noMatch = false;
                                }
                            }
                            else {
                                noMatch = false;
                            }
                        }
                        break;
                    case eEventID.dungeonEntitySpawned:
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon && questList[(int)eQuestList.open][i].questEvent.entityID == newEvent.entityID) {
                            noMatch = false;
                        }
                        break;
                    case eEventID.dungeonEntityFound:
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon && questList[(int)eQuestList.open][i].questEvent.entityID == newEvent.entityID) {
                            noMatch = false;
                        }
                        break;
                    case eEventID.dungeonEntityAttacked:
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon && questList[(int)eQuestList.open][i].questEvent.entityID == newEvent.entityID) {
                            noMatch = false;
                        }
                        break;
                    case eEventID.dungeonEntityKilled:
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon && questList[(int)eQuestList.open][i].questEvent.entityID == newEvent.entityID) {
                            noMatch = false;
                        }
                        break;
                    case eEventID.dungeonNPCTriggered:
                        // The NPC is compared by reference with the one CreateEvent found in the
                        // scene when the event was built.
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon && questList[(int)eQuestList.open][i].questEvent.npc == newEvent.npc) {
                            noMatch = false;
                        }
                        break;
                    case eEventID.dungeonKilledAllEnemies:
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon) {
                            noMatch = false;
                        }
                        break;
                    case eEventID.dungeonOpenedAllChest:
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon) {
                            noMatch = false;
                        }
                        break;
                    case eEventID.dungeonFloorNoLootOnUnload:
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon) {
                            noMatch = false;
                        }
                        break;
                    case eEventID.dungeonExploreAll:
                        if (questList[(int)eQuestList.open][i].questEvent.dungeon == newEvent.dungeon) {
                            noMatch = false;
                        }
                        break;
                    case eEventID.triggerTriggered:
                        // Trigger events match on trigger type; chest triggers must also match the
                        // chest TC and use the counter, while any other trigger type completes at
                        // once.
                        if (questList[(int)eQuestList.open][i].questEvent.triggerType == newEvent.triggerType) {
                            if (newEvent.triggerType == eTriggerType.chest) {
                                if (questList[(int)eQuestList.open][i].questEvent.chestTC == newEvent.chestTC) {
                                    if (questList[(int)eQuestList.open][i].actionCount > 0) {
                                        questList[(int)eQuestList.open][i].counter++;
                                        if (questList[(int)eQuestList.open][i].counter >= questList[(int)eQuestList.open][i].actionCount) {
                                            noMatch = false;
                                        }
                                    }
                                    else {
                                        noMatch = false;
                                    }
                                }
                            }
                            else {
                                noMatch = false;
                            }
                        }
                        break;
                    case eEventID.enemySpawned:
                        // Enemy events match class and quality in any dungeon and use the same
                        // counting as entity triggers.
                        if (questList[(int)eQuestList.open][i].questEvent.monClass == newEvent.monClass && questList[(int)eQuestList.open][i].questEvent.enemyQuality == newEvent.enemyQuality) {
                            if (questList[(int)eQuestList.open][i].actionCount > 0) {
                                questList[(int)eQuestList.open][i].counter++;
                                if (questList[(int)eQuestList.open][i].counter >= questList[(int)eQuestList.open][i].actionCount) {
                                    noMatch = false;
                                }
                            }
                            else {
                                noMatch = false;
                            }
                        }
                        break;
                    case eEventID.enemyFound:
                        if (questList[(int)eQuestList.open][i].questEvent.monClass == newEvent.monClass && questList[(int)eQuestList.open][i].questEvent.enemyQuality == newEvent.enemyQuality) {
                            if (questList[(int)eQuestList.open][i].actionCount > 0) {
                                questList[(int)eQuestList.open][i].counter++;
                                if (questList[(int)eQuestList.open][i].counter >= questList[(int)eQuestList.open][i].actionCount) {
                                    noMatch = false;
                                }
                            }
                            else {
                                noMatch = false;
                            }
                        }
                        break;
                    case eEventID.enemyAttacked:
                        if (questList[(int)eQuestList.open][i].questEvent.monClass == newEvent.monClass && questList[(int)eQuestList.open][i].questEvent.enemyQuality == newEvent.enemyQuality) {
                            if (questList[(int)eQuestList.open][i].actionCount > 0) {
                                questList[(int)eQuestList.open][i].counter++;
                                if (questList[(int)eQuestList.open][i].counter >= questList[(int)eQuestList.open][i].actionCount) {
                                    noMatch = false;
                                }
                            }
                            else {
                                noMatch = false;
                            }
                        }
                        break;
                    case eEventID.enemyKilled:
                        if (questList[(int)eQuestList.open][i].questEvent.monClass == newEvent.monClass && questList[(int)eQuestList.open][i].questEvent.enemyQuality == newEvent.enemyQuality) {
                            if (questList[(int)eQuestList.open][i].actionCount > 0) {
                                questList[(int)eQuestList.open][i].counter++;
                                if (questList[(int)eQuestList.open][i].counter >= questList[(int)eQuestList.open][i].actionCount) {
                                    noMatch = false;
                                }
                            }
                            else {
                                noMatch = false;
                            }
                        }
                        break;
                }
                if (!noMatch) {
                    questsToExecute.Add(questList[(int)eQuestList.open][i]);
                }
            }
        }

        // Runs the matched quests in match order; the Count check inside makes an empty queue a
        // no-op.
        do {
            if (questsToExecute.Count > 0) {
                ExecQuest(questsToExecute[0]);
                questsToExecute.RemoveAt(0);
            }
        } while (questsToExecute.Count > 0);
    }

    public void UpdateDungeonLinkedQuests(LevelClass level) {
        // Rebuilding the events reruns CreateEvent's scene lookups (NPC, entity ID, markers),
        // which only take effect while the current dungeon equals the quest's level.
        for (int i = 0; i < questList[(int)eQuestList.open].Count; i++) {
            if (questList[(int)eQuestList.open][i].link == eQuestLink.level && questList[(int)eQuestList.open][i].level == level) {
                questList[(int)eQuestList.open][i].questEvent = CreateEvent(questList[(int)eQuestList.open][i]);
            }
        }
    }

    //finish quest
    public void ExecQuest(QuestClass quest) {
        if (!quest.hidden) {
            goButtonQuest.SetActive(true);
        }

        // Relies on questEvent.npc having been set by CreateEvent, which happens only when the
        // quest's dungeon was current.
        if (quest.link == eQuestLink.level && quest.levelAction == eQuestLevelAction.npc) {
            quest.questEvent.npc.questMarker.SetActive(false);
        }

        if (quest.soundFXOnFinish != null) {
            remote.gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.speak, quest.soundFXOnFinish);
        }
        // The quick message is skipped when the journal pops up at finish, so the player does not
        // get both.
        if (quest.showQuickMessageFinish && !quest.popUpFinish) {
            List<string> logItem = new List<string>();
            logItem.Add(quest.quickMessageFinish);
            remote.gameControl.InitOnScreenMessage(eMessageType.center, logItem, eMessagePos.up, 4);
        }
        // A non-empty finish text replaces the description, so the journal shows the completion
        // text.
        if (quest.textOnFinish != null) {
            if (quest.textOnFinish.Length > 0) {
                quest.questDescription = quest.textOnFinish;
            }
        }

        Player_Control player = InstanceFinder.Find<Player_Control>();

        //reward
        if (quest.giveRewards) {
            // Rewards are parallel lists: type[i] says what value[i] adds to; XP entries run the
            // level-up check and bar update each time, and UpdateStats runs once after all
            // entries.
            if (quest.reward.type != null) {
                if (quest.reward.type.Count > 0) {
                    for (int i = 0; i < quest.reward.type.Count; i++) {
                        switch (quest.reward.type[i]) {
                            case eQuestRewardType.Gold:
                                remote.inventoryControl.gold += quest.reward.value[i];
                                break;
                            case eQuestRewardType.Skillpoints:
                                player.skillPointsAvaliable += quest.reward.value[i];
                                break;
                            case eQuestRewardType.Statpoints:
                                player.statPoints.avaliable += quest.reward.value[i];
                                break;
                            case eQuestRewardType.XP:
                                player.exp += quest.reward.value[i];
                                player.CheckLvlUp();
                                player.UpdateXPBar();
                                break;
                        }
                    }
                    player.UpdateStats();
                }
            }

            if (quest.reward.itemType != eQuestRewardItem.none) {
                // Defaults for reward kinds the switch does not change; weaponType only matters
                // for weapon items.
                eItemType type = eItemType.melee;
                eWeaponType weaponType = eWeaponType.axe;

                // An item level of 0 means the player's level, and it is written back into
                // quest.reward.
                if (quest.reward.itemLvl == 0) {
                    quest.reward.itemLvl = player.lvl;
                }

                switch (quest.reward.itemType) {
                    case eQuestRewardItem.armor:
                        type = eItemType.armor;
                        break;
                    case eQuestRewardItem.boots:
                        type = eItemType.boots;
                        break;
                    case eQuestRewardItem.ranged:
                        type = eItemType.ranged;
                        weaponType = eWeaponType.bow;
                        // Ranged rewards are a bow, or a crossbow in about 20% of cases.
                        if (Random.value > 0.8f) {
                            weaponType = eWeaponType.xbow;
                        }
                        break;
                    case eQuestRewardItem.gloves:
                        type = eItemType.gloves;
                        break;
                    case eQuestRewardItem.helmet:
                        type = eItemType.helm;
                        break;
                    case eQuestRewardItem.melee:
                        type = eItemType.melee;
                        // Each branch draws a new random value, giving spear 25%, axe 0.75 * 0.34
                        // = 25.5%, mace 0.75 * 0.66 * 0.5 = 24.75% and sword the remaining 24.75%.
                        if (Random.value > 0.75f) {
                            weaponType = eWeaponType.spear;
                        }
                        else if (Random.value > 0.66f) {
                            weaponType = eWeaponType.axe;
                        }
                        else if (Random.value > 0.5f) {
                            weaponType = eWeaponType.mace;
                        }
                        else {
                            weaponType = eWeaponType.sword;
                        }
                        break;
                    case eQuestRewardItem.jewelry:                        
                        // Integer Random.Range excludes its upper bound, so 0, 1 and 2 are equally
                        // likely.
                        int r = Random.Range(0, 3);
                        if (r == 0) {
                            type = eItemType.amulet;
                        }
                        else if (r == 1) {
                            type = eItemType.ring;
                        }
                        else if (r == 2) {
                            type = eItemType.relic;
                        }
                        break;
                    case eQuestRewardItem.shield:
                        type = eItemType.shield;
                        break;
                    case eQuestRewardItem.potion:
                        type = eItemType.potion;
                        break;
                }

                // Ranged items and spears are always two-handed; other melee weapons are
                // two-handed when a fresh draw exceeds 0.6, about 40% of the time.
                bool twoHanded = false;
                if (type == eItemType.ranged) {
                    twoHanded = true;
                }
                else if (type == eItemType.melee && Random.value > 0.6) {
                    twoHanded = true;
                }
                if (type == eItemType.melee && weaponType == eWeaponType.spear) {
                    twoHanded = true;
                }
                // The item is made from the reward's type, quality and level plus the player's
                // level and dropped at the player's position; a null result drops nothing.
                ItemClass rewardItem = remote.itemControl.GetItem(type, quest.reward.itemQuality, quest.reward.itemLvl, weaponType, twoHanded, player.lvl);
                if (rewardItem != null) {
                    remote.lootControl.addToFloor(rewardItem, player.transform.position);
                }
            }
        }

        //followup
        if (quest.followUp != null && quest.followUp.Length > 0) {
            // A follow-up whose rootQuestID equals this quest's ID continues the same object in
            // place: the ID changes, is recorded, UpdateQuest overwrites the fields and the quest
            // stays open; other follow-ups become new quests and this one moves to closed.
            for (int i = 0; i < quest.followUp.Length; i++) {
                if (quest.questID == quest.followUp[i].rootQuestID) {
                    remote.gameControl.SfxPlay(eUIsoundType.questUpdate, eUIspeakerType.ambient);
                    quest.questID = quest.followUp[i].questID;
                    questIDList.Add(quest.questID);
                    UpdateQuest(quest, quest.followUp[i]);
                }
                else {
                    CreateQuest(quest.followUp[i]);
                    questList[(int)eQuestList.open].Remove(quest);
                    questList[(int)eQuestList.closed].Add(quest);
                }
            }
        }
        else {
            // No follow-ups: the quest is finished, moved from open to the end of closed, and
            // shown in the journal if popUpFinish is set.
            remote.gameControl.SfxPlay(eUIsoundType.questFinish, eUIspeakerType.ambient);
            questList[(int)eQuestList.open].Remove(quest);
            questList[(int)eQuestList.closed].Add(quest);
            if (quest.popUpFinish) {
                EnableGUI(quest);
            }
        }
    }

    public void UpdateQuest(QuestClass oldQuest, QuestEditor quest) {
        // Overwrites an existing runtime quest in place, so the references held by questList,
        // guiQuestList and the editor asset stay valid; counter is not assigned and keeps its
        // value.
        if (!quest.hidden) {
            goButtonQuest.SetActive(true);
        }

        oldQuest.title = quest.title;
        oldQuest.popUpLoad = quest.popUpLoad;
        oldQuest.textOnLoad = quest.textOnLoad;
        // The description goes back to the load text for the new stage.
        oldQuest.questDescription = quest.textOnLoad;
        oldQuest.showQuickMessageLoad = quest.showQuickMessageLoad;
        oldQuest.quickMessageLoad = quest.quickMessageLoad;
        oldQuest.soundFXOnLoad = quest.soundFXOnLoad;
        oldQuest.popUpFinish = quest.popUpFinish;
        oldQuest.textOnFinish = quest.textOnFinish;
        oldQuest.showQuickMessageFinish = quest.showQuickMessageFinish;
        oldQuest.quickMessageFinish = quest.quickMessageFinish;
        oldQuest.soundFXOnFinish = quest.soundFXOnFinish;
        oldQuest.showPointer = quest.showPointer;

        oldQuest.hidden = quest.hidden;
        oldQuest.link = quest.link;
        oldQuest.triggerType = quest.triggerType;
        oldQuest.chestTCType = quest.chestTCType;
        oldQuest.levelAction = quest.levelAction;
        oldQuest.entityType = quest.entityType;
        oldQuest.entityIndex = quest.entityIndex;
        oldQuest.entityID = quest.entityID;
        oldQuest.entityName = quest.entityName;
        oldQuest.NPCIndex = quest.NPCIndex;
        oldQuest.NPCname = quest.NPCname;
        oldQuest.level = quest.level.thisLevelClass;
        oldQuest.enemyAction = quest.enemyAction;
        oldQuest.entityEnemyAction = quest.entityEnemyAction;
        oldQuest.monClass = quest.monClass;
        oldQuest.enemyQuality = quest.quality;
        oldQuest.actionCount = quest.actionCount;
        // Rebuilt only after the link fields above are copied, since CreateEvent reads them.
        oldQuest.questEvent = CreateEvent(oldQuest);

        // ToArray copies the editor's follow-up list into a new array.
        oldQuest.followUp = quest.followUp.ToArray();

        oldQuest.giveRewards = quest.giveRewards;
        oldQuest.showRewards = quest.showRewards;
        oldQuest.reward = quest.reward;
        // The editor asset now points at the runtime quest it configures.
        quest.thisQuestClass = oldQuest;

        if (oldQuest.showQuickMessageLoad) {
            List<string> logItem = new List<string>();
            logItem.Add(oldQuest.quickMessageLoad);
            remote.gameControl.InitOnScreenMessage(eMessageType.center, logItem, eMessagePos.up, 4);
        }
        // popUpLoad opens the journal on the updated quest.
        if (oldQuest.popUpLoad) {
            EnableGUI(oldQuest);
        }
    }

    //new quest
    public void CreateQuest(QuestEditor quest) {
        // A repeated ID makes the whole call a no-op, including the message and popup.
        if (questIDList.Contains(quest.questID)) {
            return;
        }

        if (!quest.hidden) {
            goButtonQuest.SetActive(true);
        }

        questIDList.Add(quest.questID);
        // The description starts as the load text; counter is left at its default.
        QuestClass temp = new QuestClass {
            questID = quest.questID,
            title = quest.title,
            popUpLoad = quest.popUpLoad,
            textOnLoad = quest.textOnLoad,
            questDescription = quest.textOnLoad,
            showQuickMessageLoad = quest.showQuickMessageLoad,
            quickMessageLoad = quest.quickMessageLoad,
            soundFXOnLoad = quest.soundFXOnLoad,
            popUpFinish = quest.popUpFinish,
            textOnFinish = quest.textOnFinish,
            showQuickMessageFinish = quest.showQuickMessageFinish,
            quickMessageFinish = quest.quickMessageFinish,
            soundFXOnFinish = quest.soundFXOnFinish,
            showPointer = quest.showPointer,
            isStoryQuest = quest.isStoryQuest,

            hidden = quest.hidden,
            link = quest.link,
            triggerType = quest.triggerType,
            chestTCType = quest.chestTCType,
            levelAction = quest.levelAction,
            entityType = quest.entityType,
            entityIndex = quest.entityIndex,
            entityID = quest.entityID,
            entityName = quest.entityName,
            NPCIndex = quest.NPCIndex,
            NPCname = quest.NPCname,
            level = quest.level.thisLevelClass,
            enemyAction = quest.enemyAction,
            entityEnemyAction = quest.entityEnemyAction,
            monClass = quest.monClass,
            enemyQuality = quest.quality,
            actionCount = quest.actionCount,

            followUp = quest.followUp.ToArray(),

            giveRewards = quest.giveRewards,
            showRewards = quest.showRewards,
            reward = quest.reward
        };
        // The event is built after every link field is set, since CreateEvent reads them.
        temp.questEvent = CreateEvent(temp);
        quest.thisQuestClass = temp;
        // Appended at the end, so a new quest becomes the default selection when the journal opens
        // without a quest.
        questList[(int)eQuestList.open].Add(temp);

        if (temp.showQuickMessageLoad) {
            List<string> logItem = new List<string>();
            logItem.Add(temp.quickMessageLoad);
            remote.gameControl.InitOnScreenMessage(eMessageType.center, logItem, eMessagePos.up, 4);
        }
        if (temp.popUpLoad) {
            EnableGUI(temp);
            // The new-quest sound plays only together with the popup.
            remote.gameControl.SfxPlay(eUIsoundType.questNew, eUIspeakerType.ambient);
        }
    }

    public void LoadQuests(List<string> listOpen, List<string> listClosed, List<string> listIDs, List<int> listActionCounter) {
        // Each saved list replaces its slot only when it is non-empty, so an empty saved list
        // leaves the current quests in that slot.
        if (listOpen.Count > 0) {
            questList[(int)eQuestList.open].Clear();
            for (int i = 0; i < listOpen.Count; i++) {
                // Linear search of allQuests by ID; IDs with no asset are logged and skipped.
                int questIndex = -1;
                for (int j = 0; j < allQuests.Length; j++) {
                    if (allQuests[j].questID == listOpen[i]) {
                        questIndex = j;
                        break;
                    }
                }
                if (questIndex >= 0) {
                    QuestEditor quest = allQuests[questIndex];
                    // Counter is restored from listActionCounter at the same index as listOpen, so
                    // that list must be at least as long as listOpen.
                    QuestClass temp = new QuestClass {
                        questID = quest.questID,
                        title = quest.title,
                        popUpLoad = quest.popUpLoad,
                        textOnLoad = quest.textOnLoad,
                        questDescription = quest.textOnLoad,
                        showQuickMessageLoad = quest.showQuickMessageLoad,
                        quickMessageLoad = quest.quickMessageLoad,
                        soundFXOnLoad = quest.soundFXOnLoad,
                        popUpFinish = quest.popUpFinish,
                        textOnFinish = quest.textOnFinish,
                        showQuickMessageFinish = quest.showQuickMessageFinish,
                        quickMessageFinish = quest.quickMessageFinish,
                        soundFXOnFinish = quest.soundFXOnFinish,
                        showPointer = quest.showPointer,
                        isStoryQuest = quest.isStoryQuest,

                        hidden = quest.hidden,
                        link = quest.link,
                        triggerType = quest.triggerType,
                        chestTCType = quest.chestTCType,
                        levelAction = quest.levelAction,
                        entityType = quest.entityType,
                        entityIndex = quest.entityIndex,
                        entityID = quest.entityID,
                        entityName = quest.entityName,
                        NPCIndex = quest.NPCIndex,
                        NPCname = quest.NPCname,
                        level = quest.level.thisLevelClass,
                        enemyAction = quest.enemyAction,
                        entityEnemyAction = quest.entityEnemyAction,
                        monClass = quest.monClass,
                        enemyQuality = quest.quality,
                        actionCount = quest.actionCount,
                        counter = listActionCounter[i],

                        followUp = quest.followUp.ToArray(),

                        giveRewards = quest.giveRewards,
                        showRewards = quest.showRewards,
                        reward = quest.reward,
                    };
                    temp.questEvent = CreateEvent(temp);
                    quest.thisQuestClass = temp;
                    questList[(int)eQuestList.open].Add(temp);

                    // Restored open quests show their load message again but never pop up the
                    // journal.
                    if (temp.showQuickMessageLoad) {
                        List<string> logItem = new List<string>();
                        logItem.Add(temp.quickMessageLoad);
                        remote.gameControl.InitOnScreenMessage(eMessageType.center, logItem, eMessagePos.up, 4);
                    }
                }
                else {
                    Debug.Log("openquest not found");
                }
            }
        }
        if (listClosed.Count > 0) {
            questList[(int)eQuestList.closed].Clear();
            foreach (string item in listClosed) {
                int questIndex = -1;
                for (int i = 0; i < allQuests.Length; i++) {
                    if (allQuests[i].questID == item) {
                        questIndex = i;
                        break;
                    }
                }
                if (questIndex >= 0) {
                    QuestEditor quest = allQuests[questIndex];
                    // Closed quests take the finish text as their description and get no event,
                    // since EventListener only scans the open list.
                    QuestClass temp = new QuestClass {
                        questID = quest.questID,
                        title = quest.title,
                        popUpLoad = quest.popUpLoad,
                        textOnLoad = quest.textOnLoad,
                        showQuickMessageLoad = quest.showQuickMessageLoad,
                        quickMessageLoad = quest.quickMessageLoad,
                        soundFXOnLoad = quest.soundFXOnLoad,
                        popUpFinish = quest.popUpFinish,
                        textOnFinish = quest.textOnFinish,
                        questDescription = quest.textOnFinish,
                        showQuickMessageFinish = quest.showQuickMessageFinish,
                        quickMessageFinish = quest.quickMessageFinish,
                        soundFXOnFinish = quest.soundFXOnFinish,
                        showPointer = quest.showPointer,
                        isStoryQuest = quest.isStoryQuest,

                        hidden = quest.hidden,
                        link = quest.link,
                        triggerType = quest.triggerType,
                        chestTCType = quest.chestTCType,
                        levelAction = quest.levelAction,
                        entityType = quest.entityType,
                        entityIndex = quest.entityIndex,
                        entityID = quest.entityID,
                        entityName = quest.entityName,
                        NPCIndex = quest.NPCIndex,
                        NPCname = quest.NPCname,
                        level = quest.level.thisLevelClass,
                        enemyAction = quest.enemyAction,
                        entityEnemyAction = quest.entityEnemyAction,
                        monClass = quest.monClass,
                        enemyQuality = quest.quality,
                        actionCount = quest.actionCount,

                        followUp = quest.followUp.ToArray(),

                        giveRewards = quest.giveRewards,
                        showRewards = quest.showRewards,
                        reward = quest.reward
                    };
                    quest.thisQuestClass = temp;
                    questList[(int)eQuestList.closed].Add(temp);
                }
            }
        }
        if (listIDs.Count > 0) {
            // The caller's list object itself becomes questIDList, so later Adds here also change
            // that list.
            questIDList = listIDs;
        }
    }

    /// <summary>
    /// Turns a quest's link type and action into the EventClass pattern EventListener compares
    /// against; level links carry the dungeon, enemy links carry class and quality, and trigger
    /// links carry type and chest TC.
    /// </summary>
    EventClass CreateEvent(QuestClass quest) {
        EventClass temp = new EventClass();

        switch (quest.link) {
            case eQuestLink.level:
                temp.dungeon = quest.level;
                switch (quest.levelAction) {
                    case eQuestLevelAction.loaded:
                        temp.eventID = eEventID.dungeonLoaded;
                        break;
                    case eQuestLevelAction.useExit:
                        temp.eventID = eEventID.dungeonExitUsed;
                        // With the exit's dungeon current and showPointer set, the first exit
                        // trigger found gets a marker.
                        if (remote.gameControl.dungeon == temp.dungeon && quest.showPointer) {
                            TriggerClass[] entityTrigger = FindObjectsOfType<TriggerClass>();
                            if (entityTrigger.Length > 0) {
                                foreach (TriggerClass item in entityTrigger) {
                                    if (item.type == eTriggerType.exit) {
                                        remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.showMarker, item);
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    case eQuestLevelAction.useEntry:
                        temp.eventID = eEventID.dungeonEntryUsed;
                        break;
                    case eQuestLevelAction.killAll:
                        temp.eventID = eEventID.dungeonKilledAllEnemies;
                        break;
                    case eQuestLevelAction.openAllChest:
                        temp.eventID = eEventID.dungeonOpenedAllChest;
                        break;
                    case eQuestLevelAction.lootAll:
                        temp.eventID = eEventID.dungeonFloorNoLootOnUnload;
                        break;
                    case eQuestLevelAction.exploreAll:
                        temp.eventID = eEventID.dungeonExploreAll;
                        break;
                    case eQuestLevelAction.entity:
                        // Entity goals are filled in only while the quest's dungeon is current;
                        // otherwise eventID and entityID stay at their defaults until
                        // UpdateDungeonLinkedQuests rebuilds the event.
                        if (remote.gameControl.dungeon == temp.dungeon) {
                            temp.entityID = quest.entityID;
                            switch (quest.entityType) {
                                case eEntityType.enemy:
                                    switch (quest.entityEnemyAction) {
                                        case eQuestEnemyAction.spawned:
                                            temp.eventID = eEventID.dungeonEntitySpawned;
                                            break;
                                        case eQuestEnemyAction.find:
                                            temp.eventID = eEventID.dungeonEntityFound;
                                            break;
                                        case eQuestEnemyAction.attack:
                                            temp.eventID = eEventID.dungeonEntityAttacked;
                                            break;
                                        case eQuestEnemyAction.kill:
                                            temp.eventID = eEventID.dungeonEntityKilled;
                                            break;
                                    }
                                    break;
                                // Chest and unique triggers both produce dungeonEntityTriggered;
                                // with showPointer, the first scene trigger flagged as an entity
                                // with a matching entityID gets a marker.
                                case eEntityType.triggerChest:
                                    if (remote.gameControl.dungeon == temp.dungeon && quest.showPointer) {
                                        TriggerClass[] entityTrigger = FindObjectsOfType<TriggerClass>();
                                        if (entityTrigger.Length > 0) {
                                            foreach (TriggerClass item in entityTrigger) {
                                                if (item.isEntity && item.entityID == quest.entityID) {
                                                    remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.showMarker, item);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    temp.eventID = eEventID.dungeonEntityTriggered;
                                    break;
                                case eEntityType.triggerUnique:
                                    if (remote.gameControl.dungeon == temp.dungeon && quest.showPointer) {
                                        TriggerClass[] entityTrigger = FindObjectsOfType<TriggerClass>();
                                        if (entityTrigger.Length > 0) {
                                            foreach (TriggerClass item in entityTrigger) {
                                                if (item.isEntity && item.entityID == quest.entityID) {
                                                    remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.showMarker, item);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    temp.eventID = eEventID.dungeonEntityTriggered;
                                    break;
                            }
                        }
                        break;
                    case eQuestLevelAction.npc:
                        // The event type is set in any dungeon, but the NPC is looked up by nameID
                        // only in the current one, and its quest marker is shown when showPointer
                        // is set and a marker exists.
                        temp.eventID = eEventID.dungeonNPCTriggered;
                        if (remote.gameControl.dungeon == temp.dungeon) {
                            NPC[] npcs = FindObjectsOfType<NPC>();
                            if (npcs.Length > 0) {
                                foreach (NPC item in npcs) {
                                    if (item.nameID == quest.NPCname) {
                                        temp.npc = item;
                                        if (quest.showPointer && item.questMarker != null) {
                                            item.questMarker.SetActive(true);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                }
                break;
            case eQuestLink.enemy:
                // Enemy links carry no dungeon, so they match the given class and quality
                // anywhere.
                temp.monClass = quest.monClass;
                temp.enemyQuality = quest.enemyQuality;
                switch (quest.enemyAction) {
                    case eQuestEnemyAction.spawned:
                        temp.eventID = eEventID.enemySpawned;
                        break;
                    case eQuestEnemyAction.find:
                        temp.eventID = eEventID.enemyFound;
                        break;
                    case eQuestEnemyAction.attack:
                        temp.eventID = eEventID.enemyAttacked;
                        break;
                    case eQuestEnemyAction.kill:
                        temp.eventID = eEventID.enemyKilled;
                        break;
                }
                break;
            case eQuestLink.trigger:
                // The chest TC is always copied, but EventListener only compares it for chest
                // triggers.
                temp.triggerType = quest.triggerType;
                temp.chestTC = quest.chestTCType;
                temp.eventID = eEventID.triggerTriggered;
                break;
        }

        return temp;
    }

    void DropLoot(TreasureClass TC, int lvl, Vector3 pos) {
        List<ItemClass> dropList = new List<ItemClass>();
        // The empty list made above is replaced by the one ItemDrop returns.
        dropList = remote.itemControl.ItemDrop(TC, lvl, false, false);

        if (dropList.Count > 0) {
            foreach (ItemClass item in dropList) {
                // Each item lands at a random offset from pos, 0.25 to 1 along x and -1 to -0.25
                // along z, at height 0.01; pos (10, 0, 5) gives x from 10.25 to 11 and z from 4 to
                // 4.75.
                remote.lootControl.addToFloor(item, new Vector3(Random.Range(0.25f, 1f) + pos.x, 0.01f, Random.Range(-1f, -0.25f) + pos.z));
            }
        }
    }

    /// <summary>
    /// Serializable struct, so remote holds the five controller references itself rather than
    /// pointing to a shared object.
    /// </summary>
    [System.Serializable]
    public struct RemoteScript {
        public Game_Control gameControl;
        public item_control itemControl;
        public floorLoot lootControl;
        public GUI_Inventory inventoryControl;
        public Trigger_Manager triggerControl;
    }
}
