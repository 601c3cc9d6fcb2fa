/*
 * Drives a level's interactive objects, each a TriggerClass component whose direct children are
 * sorted by tag or layer into parts such as outlines, markers, colliders and animated pieces.
 * SwitchTriggerComponent changes how those parts look. ExecTrigger first calls it with
 * getTriggered, then runs the effect for the trigger's type: shrine buffs, loot from chests and
 * breakables, quest events, menus or stage messages. Triggers opened through
 * SwitchTriggerComponent go into a list that Update closes again once five seconds have passed and
 * the player no longer stands on them. Start must run before any of this, since it fills the
 * cached controllers, audio source and list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Trigger_Manager : MonoBehaviour
{
    private Spawn_Control spawnControl;
    private Game_Control gameControl;
    private item_control itemControl;
    private floorLoot lootControl;
    private Quest_Manager questManager;
    /// <summary>
    /// The single trigger whose outline is on; showOutline sets it and hideOutline clears it.
    /// Showing a second outline replaces this reference without hiding the first, so a later
    /// hideOutline only reaches the newer trigger.
    /// </summary>
    public TriggerClass outlineTrigger;
    /// <summary>
    /// Triggers opened by the open function and waiting for Update to close them; an entry is added
    /// only when the trigger was not already open.
    /// </summary>
    private List<TriggerClass> openedTriggers;
    /// <summary>
    /// Shared by shrines, breakables, chests and the stash, each of which sets its clip before
    /// playing, so one sound replaces another.
    /// </summary>
    private AudioSource thisAudio;
    /// <summary>
    /// Not set in Start; SwitchTriggerComponent, ExecShrine and ExecTrigger look it up again on
    /// each call.
    /// </summary>
    private Player_Control playerControl;
    private GUI_Inventory inventoryControl;
    private GUI_merchant merchantControl;
    private Dungeon_Control dungeonControl;
    /// <summary>
    /// Reused for every quest event raised in ExecTrigger; each raise builds a fresh EventClass
    /// into it before handing it to Quest_Manager.
    /// </summary>
    private EventClass newEvent;

    private void Start()
    {
        questManager = InstanceFinder.Find<Quest_Manager>();
        dungeonControl = InstanceFinder.Find<Dungeon_Control>();
        this.spawnControl = InstanceFinder.Find<Spawn_Control>();
        this.gameControl = InstanceFinder.Find<Game_Control>();
        this.itemControl = InstanceFinder.Find<item_control>();
        this.lootControl = InstanceFinder.Find<floorLoot>();
        this.inventoryControl = InstanceFinder.Find<GUI_Inventory>();
        // AddComponent attaches a new AudioSource to this object, and its output goes to the game
        // mixer group, so Game_Control must be found first.
        this.thisAudio = this.gameObject.AddComponent<AudioSource>();
        this.thisAudio.outputAudioMixerGroup = this.gameControl.mixerGame;
        this.merchantControl = InstanceFinder.Find<GUI_merchant>();
        // Update reads this list every frame; Unity runs Start before the first Update, so it
        // exists by then.
        this.openedTriggers = new List<TriggerClass>();
    }

    private void Update()
    {
        //Close opened triggers that have not been stepped on for a while.
        if (this.openedTriggers.Count > 0)
        {
            //Iterate backwards, to ensure the order of indices while entries inside are removed
            for (int i = this.openedTriggers.Count - 1; i >= 0; i--)
            {
                // Example: opened with lastTimeTriggered 10, the trigger closes on the first frame
                // after 15 on which the player's last stepped-on trigger is another one; while the
                // player stands on it, it stays open however long. Nothing here refreshes
                // lastTimeTriggered after opening, so leaving after the five seconds closes it on
                // the next frame. playerControl is set by then, because entries only reach the
                // list through SwitchTriggerComponent, which assigns it first.
                if (Time.time - this.openedTriggers[i].lastTimeTriggered > 5 && playerControl.movement.lastStepOnTrigger != this.openedTriggers[i])
                {
                    // Close clears the open flag but leaves the list alone, so this removal is
                    // what stops the trigger from being closed again next frame.
                    this.SwitchTriggerComponent(eTriggerFunction.close, this.openedTriggers[i]);
                    this.openedTriggers.RemoveAt(i);
                }
            }
        }
    }

    //A function to switch moveable components of a trigger object, basically to display the trigger, activate/unlock it through other means.
    public void SwitchTriggerComponent(eTriggerFunction triggerFunction, TriggerClass trigger = null)
    {
        // Assigned on every call, which is what gives Update a player reference once a trigger has
        // been opened.
        this.playerControl = InstanceFinder.Find<Player_Control>();

        // hideOutline ignores the trigger argument and acts on outlineTrigger. With no outline
        // shown it falls through: a null trigger returns below, and a non-null one reaches the
        // final else, where no case matches, so nothing changes.
        if (triggerFunction == eTriggerFunction.hideOutline && this.outlineTrigger != null)
        {
            // Only direct children are visited. triggerVis children are deactivated, while
            // triggerOpenCloseOutline children only lose their renderer and stay active.
            foreach (Transform key in this.outlineTrigger.transform)
            {
                if (key.tag == "triggerVis")
                {
                    key.gameObject.SetActive(false);
                }
                else if (key.tag == "triggerOpenCloseOutline")
                {
                    key.GetComponent<Renderer>().enabled = false;
                }
            }
            this.outlineTrigger = null;

            return;
        }

        // Every function below needs a trigger, so with null all of them except hideOutline end
        // here.
        if (trigger == null)
        {
            return;
        }

        // Deactivates each direct child on the TriggerCol layer; NameToLayer returns -1 for an
        // unknown layer name, and then no child matches.
        if (trigger != null && triggerFunction == eTriggerFunction.inactive)
        {
            foreach (Transform key in trigger.transform)
            {
                if (key.gameObject.layer == LayerMask.NameToLayer("TriggerCol"))
                {
                    key.gameObject.SetActive(false);
                }
            }
        }
        else if (trigger != null && triggerFunction == eTriggerFunction.showOutline)
        {
            // The mirror of hideOutline for the given trigger; it also records the trigger as
            // outlineTrigger.
            foreach (Transform key in trigger.transform)
            {
                if (key.tag == "triggerVis")
                {
                    key.gameObject.SetActive(true);
                }
                else if (key.tag == "triggerOpenCloseOutline")
                {
                    key.GetComponent<Renderer>().enabled = true;
                }
            }

            this.outlineTrigger = trigger;
        }
        else if (trigger != null && triggerFunction == eTriggerFunction.showMarker)
        {
            // Markers are switched on and off alone here; getTriggered and activatedState also
            // turn them off.
            foreach (Transform key in trigger.transform)
            {
                if (key.tag == "triggerMarker")
                {
                    key.gameObject.SetActive(true);
                }
            }
        }
        else if (trigger != null && triggerFunction == eTriggerFunction.hideMarker)
        {
            foreach (Transform key in trigger.transform)
            {
                if (key.tag == "triggerMarker")
                {
                    key.gameObject.SetActive(false);
                }
            }
        }
        else if (trigger != null && trigger.open == false && triggerFunction == eTriggerFunction.open)
        {
            // Reached only when the trigger is closed. Calling open on an open trigger fails this
            // test and the close test, lands in the final else and changes nothing, so it neither
            // replays effects nor restarts the five-second timer.
            trigger.open = true;
            trigger.lastTimeTriggered = Time.time;
            // Registers the trigger for the automatic close in Update.
            this.openedTriggers.Add(trigger);

            foreach (Transform key in trigger.transform)
            {
                if (key.tag == "triggerOpenClose" || key.tag == "triggerOpenCloseOutline")
                {
                    // matSysCond starts as the showHints setting and is cleared by any Animation,
                    // ParticleSystem or AudioSource on the child, so the child is switched on only
                    // when it has none of these and hints are shown. Example: a child with only a
                    // mesh and hints on becomes active; a child with an Animation plays it
                    // instead.
                    bool matSysCond = this.gameControl.gameSettings.showHints;

                    //Check for animations
                    Animation anim = key.GetComponent<Animation>();

                    if (anim != null)
                    {
                        matSysCond = false;

                        // Speed 1 plays forward, resetting the -1 that a previous close leaves on
                        // each state.
                        foreach (AnimationState state in anim)
                        {
                            state.speed = 1;
                        }

                        // Plays the default clip by name, so the Animation needs a default clip
                        // assigned.
                        anim.Play(anim.clip.name);
                    }

                    //Check for particle systems
                    ParticleSystem ps = key.GetComponent<ParticleSystem>();

                    if (ps != null)
                    {
                        matSysCond = false;
                        ps.Play();
                    }

                    //Check for audio source
                    AudioSource audio = key.GetComponent<AudioSource>();

                    if (audio != null)
                    {
                        matSysCond = false;
                        audio.Play();
                    }

                    if (matSysCond)
                    {
                        key.gameObject.SetActive(true);
                    }
                }
            }
        }
        else if (trigger != null && triggerFunction == eTriggerFunction.close)
        {
            // Runs for close whether or not the trigger was open. It clears the flag but does not
            // touch openedTriggers; Update removes the entry itself after calling this.
            trigger.open = false;

            foreach (Transform key in trigger.transform)
            {
                if (key.tag == "triggerOpenClose" || key.tag == "triggerOpenCloseOutline")
                {
                    bool matSysCond = this.gameControl.gameSettings.showHints;

                    //Check for animations
                    Animation anim = key.GetComponent<Animation>();

                    if (anim != null)
                    {
                        matSysCond = false;

                        // Each state runs backward from its last frame, replaying the opening in
                        // reverse. Example: a 1.5 second clip starts at time 1.5 with speed -1 and
                        // ends at its first frame.
                        foreach (AnimationState state in anim)
                        {
                            state.speed = -1;
                            state.time = state.length;
                        }

                        anim.Play(anim.clip.name);
                    }

                    //Check for particle systems
                    ParticleSystem ps = key.GetComponent<ParticleSystem>();

                    if (ps != null)
                    {
                        matSysCond = false;
                        ps.Stop();
                    }

                    //Check for audio source
                    AudioSource audio = key.GetComponent<AudioSource>();

                    if (audio != null)
                    {
                        matSysCond = false;
                        // The same AudioSource plays on close as on open; there is no separate
                        // closing sound.
                        audio.Play();
                    }

                    if (matSysCond)
                    {
                        // Plain children are hidden again, undoing what the open branch showed.
                        key.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            //Declare all different lists for every trigger components.
            List<GameObject>[] componentList = new List<GameObject>[Enum.GetNames(typeof(eTriggerComponent)).Length];
            // Only getTriggered and activatedState do work after the sorting; any other function
            // that reaches this else, such as a repeated open, builds the lists and changes
            // nothing. There is one list per eTriggerComponent name, indexed by casting the enum,
            // so its values must run from 0 to the count minus one.
            for (int i = 0; i < componentList.Length; i++)
            {
                componentList[i] = new List<GameObject>();
            }

            //Sort all objects to the chosen list.
            foreach (Transform key in trigger.transform)
            {
                // A child goes into at most one tag list, and separately into the TriggerCol list
                // if it sits on that layer; tags not named here are ignored.
                switch (key.tag)
                {
                    case "triggerVis":
                        componentList[(int)eTriggerComponent.triggerVis].Add(key.gameObject);
                        break;
                    case "triggerMarker":
                        componentList[(int)eTriggerComponent.triggerMarker].Add(key.gameObject);
                        break;
                    case "triggerAnim":
                        componentList[(int)eTriggerComponent.triggerAnim].Add(key.gameObject);
                        break;
                    case "triggerAnimEnd":
                        componentList[(int)eTriggerComponent.triggerAnimEnd].Add(key.gameObject);
                        break;
                    case "triggerStartObject":
                        componentList[(int)eTriggerComponent.triggerStartObject].Add(key.gameObject);
                        break;
                    case "triggerEndObject":
                        componentList[(int)eTriggerComponent.triggerEndObject].Add(key.gameObject);
                        break;
                    case "removableCol":
                        componentList[(int)eTriggerComponent.removableCol].Add(key.gameObject);
                        break;
                    case "triggerOpenClose":
                        componentList[(int)eTriggerComponent.triggerOpenClose].Add(key.gameObject);
                        break;
                }

                if (key.gameObject.layer == LayerMask.NameToLayer("TriggerCol"))
                {
                    componentList[(int)eTriggerComponent.TriggerCol].Add(key.gameObject);
                }
            }

            switch (triggerFunction)
            {
                case eTriggerFunction.getTriggered:
                {
                    //Play the effects of all open/close objects
                    foreach (GameObject key in componentList[(int)eTriggerComponent.triggerOpenClose])
                    {
                        // Unlike the open branch, a child with no Animation, ParticleSystem or
                        // AudioSource is switched off when hints are shown. Only triggerOpenClose
                        // children are handled here, since triggerOpenCloseOutline is not sorted
                        // into any list.
                        bool matSysCond = this.gameControl.gameSettings.showHints;

                        //Check for animations
                        Animation anim = key.GetComponent<Animation>();

                        if (anim != null)
                        {
                            matSysCond = false;

                            foreach (AnimationState state in anim)
                            {
                                state.speed = 1;
                            }

                            anim.Play(anim.clip.name);
                        }

                        //Check for particle systems
                        ParticleSystem ps = key.GetComponent<ParticleSystem>();

                        if (ps != null)
                        {
                            matSysCond = false;
                            ps.Play();
                        }

                        //Check for audio source
                        AudioSource audio = key.GetComponent<AudioSource>();

                        if (audio != null)
                        {
                            matSysCond = false;
                            audio.Play();
                        }

                        if (matSysCond)
                        {
                            key.gameObject.SetActive(false);
                        }
                    }

                    //Check for all remove col triggers and remove them
                    foreach (GameObject key in componentList[(int)eTriggerComponent.removableCol])
                    {
                        // Converts the world position to tile indices and marks that tile empty
                        // before hiding the object, so the tile map changes along with the scene.
                        Vector2Int coord = Dungeon_Control.Pos2Tile(key.transform.position);
                        dungeonControl.tileMap[coord.x, coord.y].type = eTileType.empty;

                        key.SetActive(false);
                    }

                    //Check for all start animation objects and play them
                    foreach (GameObject key in componentList[(int)eTriggerComponent.triggerAnim])
                    {
                        // The object is switched on first. An Animator takes precedence and
                        // receives the open trigger; the legacy Animation is used only when no
                        // Animator exists.
                        key.SetActive(true);

                        if (key.GetComponent<Animator>() != null)
                        {
                            key.GetComponent<Animator>().SetTrigger("open");
                        }
                        else if (key.GetComponent<Animation>() != null)
                        {
                            Animation useAnim = key.GetComponent<Animation>();

                            foreach (AnimationState state in useAnim)
                            {
                                state.speed = 1;
                            }

                            useAnim.Play(useAnim.clip.name);
                        }

                        // A particle system that is already playing is left running rather than
                        // restarted.
                        if (key.GetComponent<ParticleSystem>() != null)
                        {
                            if (!key.GetComponent<ParticleSystem>().isPlaying)
                            {
                                key.GetComponent<ParticleSystem>().Play();
                            }
                        }
                    }

                    //Check for all end objects and switch them on
                    foreach (GameObject key in componentList[(int)eTriggerComponent.triggerEndObject])
                    {
                        key.SetActive(true);

                        if (key.GetComponent<ParticleSystem>() != null)
                        {
                            if (!key.GetComponent<ParticleSystem>().isPlaying)
                            {
                                key.GetComponent<ParticleSystem>().Play();
                            }
                        }
                    }

                    //Check for all start objects and switch them off
                    foreach (GameObject key in componentList[(int)eTriggerComponent.triggerStartObject])
                    {
                        key.SetActive(false);
                    }

                    //Check for all markers and switch them off
                    foreach (GameObject key in componentList[(int)eTriggerComponent.triggerMarker])
                    {
                        key.SetActive(false);
                    }

                    //Check for all trigger col and switch them on for certain triggers
                    foreach (GameObject key in componentList[(int)eTriggerComponent.TriggerCol])
                    {
                        // These nine types keep their TriggerCol children active after being
                        // triggered; every other type has them switched off.
                        if (trigger.type == eTriggerType.checkpoint || trigger.type == eTriggerType.entry ||
                            trigger.type == eTriggerType.exit || trigger.type == eTriggerType.arcadeEntry ||
                            trigger.type == eTriggerType.arcadeExit || trigger.type == eTriggerType.exitToD2 ||
                            trigger.type == eTriggerType.exitToD3 || trigger.type == eTriggerType.hellgate ||
                            trigger.type == eTriggerType.stash)
                        {
                            key.SetActive(true);
                        }
                        else
                        {
                            key.SetActive(false);
                        }
                    }

                    //Check for all always visible outlines and set them off
                    foreach (GameObject key in componentList[(int)eTriggerComponent.triggerVis])
                    {
                        // triggerVis children are hidden directly rather than through hideOutline,
                        // so outlineTrigger may still refer to this trigger.
                        key.SetActive(false);
                    }
                    break;
                }
                // Restores the finished look of an already activated trigger without playing
                // effects. Removable colliders are hidden but the tile map is left alone, and
                // triggerAnimEnd objects, which getTriggered never touches, are switched on.
                case eTriggerFunction.activatedState:
                {
                    //Setup for an already activated trigger
                    trigger.activated = true;

                    //Check for all removeable Col triggers and remove them
                    foreach (GameObject key in componentList[(int)eTriggerComponent.removableCol])
                    {
                        key.SetActive(false);
                    }

                    //Check for all start animation objects and stop playing them
                    foreach (GameObject key in componentList[(int)eTriggerComponent.triggerAnim])
                    {
                        // For the nine types that keep their colliders, animation objects stay
                        // visible with any particles stopped; for the rest they are hidden.
                        if (trigger.type == eTriggerType.checkpoint || trigger.type == eTriggerType.entry ||
                            trigger.type == eTriggerType.exit || trigger.type == eTriggerType.arcadeEntry ||
                            trigger.type == eTriggerType.arcadeExit || trigger.type == eTriggerType.exitToD2 ||
                            trigger.type == eTriggerType.exitToD3 || trigger.type == eTriggerType.hellgate ||
                            trigger.type == eTriggerType.stash)
                        {
                            key.SetActive(true);

                            if (key.GetComponent<ParticleSystem>() != null)
                            {
                                if (!key.GetComponent<ParticleSystem>().isStopped)
                                {
                                    key.GetComponent<ParticleSystem>().Stop();
                                }
                            }
                        }
                        else
                        {
                            key.SetActive(false);
                        }
                    }

                    //Check for all end animation objects and switch them on
                    foreach (GameObject key in componentList[(int)eTriggerComponent.triggerAnimEnd])
                    {
                        key.SetActive(true);
                    }

                    //Check for all end objects and switch them on
                    foreach (GameObject key in componentList[(int)eTriggerComponent.triggerEndObject])
                    {
                        key.SetActive(true);
                    }

                    //Check for all start objects and switch them off
                    foreach (GameObject key in componentList[(int)eTriggerComponent.triggerStartObject])
                    {
                        key.SetActive(false);
                    }

                    //Check for all markers and switch them off
                    foreach (GameObject key in componentList[(int)eTriggerComponent.triggerMarker])
                    {
                        key.SetActive(false);
                    }

                    //Check for all trigger col and switch them on for certain triggers
                    foreach (GameObject key in componentList[(int)eTriggerComponent.TriggerCol])
                    {
                        if (trigger.type == eTriggerType.checkpoint || trigger.type == eTriggerType.entry ||
                            trigger.type == eTriggerType.exit || trigger.type == eTriggerType.arcadeEntry ||
                            trigger.type == eTriggerType.arcadeExit || trigger.type == eTriggerType.exitToD2 ||
                            trigger.type == eTriggerType.exitToD3 || trigger.type == eTriggerType.hellgate ||
                            trigger.type == eTriggerType.stash)
                        {
                            key.SetActive(true);
                        }
                        else
                        {
                            key.SetActive(false);
                        }
                    }

                    //Check for all always visible outlines and set them off
                    foreach (GameObject key in componentList[(int)eTriggerComponent.triggerVis])
                    {
                        key.SetActive(false);
                    }
                    break;
                }
            }
        }
    }

    //A function to process special shrines.
    private void ExecShrine(eShrineType type, Vector3 pos)
    {
        // Each shrine type adds one message line; a type with no case leaves the list empty, and
        // then no message is shown.
        this.playerControl = InstanceFinder.Find<Player_Control>();

        List<string> text = new List<string>();

        switch (type)
        {
            case eShrineType.heal:
                text.Add("Prevention is better than cure");
                // Refills potion and life to their maxima, then refreshes the potion bar and death
                // screen that display them.
                playerControl.potion.life = playerControl.potion.lifeMax;
                playerControl.updatePotionBar();
                playerControl.life = playerControl.lifeMax;
                playerControl.UpdateDeathScreen();
                break;
            case eShrineType.attack:
                text.Add("Clouds gather before a storm");
                // Every timed buff in this method passes the same last argument, 60; UpdateStats
                // follows so the totals include the new components.
                playerControl.AddComponentOverTime(eCompType.aSpeedTotal, 30, 60);
                playerControl.AddComponentOverTime(eCompType.damageTotal, 100, 60);
                playerControl.AddComponentOverTime(eCompType.attackTotal, 300, 60);
                playerControl.UpdateStats();
                break;
            case eShrineType.defend:
                text.Add("When the going gets tough, the tough get going");
                playerControl.AddComponentOverTime(eCompType.defense, 200, 60);
                playerControl.AddComponentOverTime(eCompType.tarAttDecTotal, 50, 60);
                playerControl.AddComponentOverTime(eCompType.tarDamDecTotal, 50, 60);
                playerControl.AddComponentOverTime(eCompType.blockChance, 30, 60);
                playerControl.AddComponentOverTime(eCompType.blockRate, 50, 60);
                playerControl.UpdateStats();
                break;
            case eShrineType.repair:
                text.Add("Celebrate endings, for they precede new beginnings");
                List<ItemClass> repairs = new List<ItemClass>();
                // Collects the seven equipment slots; a null slot is skipped below, and each item
                // found has its durability reset to maxDurability.
                repairs.Add(inventoryControl.body[(int)eInvBodyItem.melee]);
                repairs.Add(inventoryControl.body[(int)eInvBodyItem.ranged]);
                repairs.Add(inventoryControl.body[(int)eInvBodyItem.boots]);
                repairs.Add(inventoryControl.body[(int)eInvBodyItem.gloves]);
                repairs.Add(inventoryControl.body[(int)eInvBodyItem.helm]);
                repairs.Add(inventoryControl.body[(int)eInvBodyItem.shield]);
                repairs.Add(inventoryControl.body[(int)eInvBodyItem.armor]);

                for (int j = 0; j < repairs.Count; j++)
                {
                    if (repairs[j] != null)
                    {
                        repairs[j].durability = repairs[j].maxDurability;
                    }
                }
                break;
            case eShrineType.identify:
                text.Add("Wisdom of Kwasir");
                merchantControl.IdentifyAll(true);
                break;
            case eShrineType.mastery:
                text.Add("Sin makes its own hell, and goodness its own heaven");
                playerControl.AddComponentOverTime(eCompType.statStrength, 30, 60);
                playerControl.AddComponentOverTime(eCompType.statDexterity, 30, 60);
                playerControl.AddComponentOverTime(eCompType.statVitality, 30, 60);
                playerControl.UpdateStats();
                break;
            case eShrineType.monster:
                text.Add("Don't go looking for trouble");

                // Starts the fog effect at the shrine before the enemies spawn there.
                gameControl.StartParticleFX(pos, eParticleFX.evilShrineFog, 0);

                // Enemies spawn five levels above the dungeon's spawn level; for example, spawnLvl
                // 12 gives level 17.
                int spawnLvl = gameControl.dungeon.spawnLvl + 5;
                MonsterClass spawnClass = spawnControl.monClassStandard[UnityEngine.Random.Range(0, spawnControl.monClassStandard.Length)];
                eEnemyQualityType spawnQualityType = eEnemyQualityType.champion;

                // The int Range excludes its upper bound and is re-rolled at every loop check, so
                // the loop always runs at least three times and runs a fourth only if the roll at
                // i == 3 gives 4. That yields three or four champions, all of one randomly picked
                // class, each with a last argument between 0.8 and 1.2.
                for (int i = 0; i < UnityEngine.Random.Range(3, 5); i++)
                {
                    spawnControl.InitSpawnNewEnemy(pos, spawnClass, spawnLvl, spawnQualityType, 5f, UnityEngine.Random.Range(0.8f, 1.2f));
                }

                // One rare follows, from a class picked anew that may match the champions' class,
                // with a fixed last argument of 1.3.
                spawnClass = spawnControl.monClassStandard[UnityEngine.Random.Range(0, spawnControl.monClassStandard.Length)];
                spawnQualityType = eEnemyQualityType.rare;
                spawnControl.InitSpawnNewEnemy(pos, spawnClass, spawnLvl, spawnQualityType, 5f, 1.3f);
                break;
            case eShrineType.resistance:
                text.Add("It is part of the cure to wish to be cured");
                playerControl.AddComponentOverTime(eCompType.poisonCure, 200, 60);
                playerControl.AddComponentOverTime(eCompType.resistFire, 200, 60);
                playerControl.AddComponentOverTime(eCompType.resistIce, 200, 60);
                playerControl.UpdateStats();
                break;
            case eShrineType.walkspeed:
                text.Add("He who flees at the right time can fight again");
                playerControl.AddComponentOverTime(eCompType.walkSpeed, 20, 60);
                playerControl.UpdateStats();
                break;
        }

        if (text.Count > 0)
        {
            gameControl.InitOnScreenMessage(eMessageType.center, text, eMessagePos.up, 2f);
        }
    }

    //A function that will play a trigger.
    public void ExecTrigger(TriggerClass trigger)
    {
        // The visual change comes first for every type. The switch below adds the type's effect,
        // and types without a case, such as checkpoint or entry, get only that visual change.
        this.SwitchTriggerComponent(eTriggerFunction.getTriggered, trigger);

        playerControl = InstanceFinder.Find<Player_Control>();

        switch (trigger.type)
        {
            case eTriggerType.shrine:
            {
                // Each touch counts in usedShrines and reruns the shrine's effect until countTouch
                // reaches maxTouch.
                this.gameControl.dungeon.stats.usedShrines++;
                this.ExecShrine(trigger.shrineType, trigger.transform.position);

                thisAudio.clip = trigger.clip;
                thisAudio.Play();
                trigger.countTouch += 1;

                //Remove outline object if shrine can't be touched anymore.
                if (trigger.maxTouch == trigger.countTouch)
                {
                    // The test uses ==, so with maxTouch 2 the symbol hides on the second touch; a
                    // maxTouch of 0, or touches past it, never match. Find expects a child named
                    // shrine_symbol.
                    trigger.transform.Find("shrine_symbol").GetComponent<Renderer>().enabled = false;
                    trigger.activated = true;
                }
                break;
            }
            case eTriggerType.breakable:
            {
                // Loot is chosen here only when no treasure class is preset. The quest event and
                // the sound also happen only on this path, so a preset TC drops loot with neither.
                if (trigger.TC == null || trigger.TC.Length == 0 || trigger.TC[0] == null)
                {
                    newEvent = new EventClass();
                    newEvent.dungeon = gameControl.dungeon;
                    newEvent.entityID = trigger.entityID;
                    newEvent.eventID = eEventID.triggerTriggered;

                    if (trigger.isEntity)
                    {
                        newEvent.eventID = eEventID.dungeonEntityTriggered;
                    }

                    newEvent.triggerType = eTriggerType.breakable;

                    trigger.TC = new TreasureClass[1];
                    // Stays monStandard only for arcade, which has no case for breakables; chestTC
                    // is then left at its default.
                    eLootType lootType = eLootType.monStandard;

                    thisAudio.clip = trigger.clip;

                    switch (trigger.TCChestQuality)
                    {
                        case eChestTC.normal:
                            newEvent.chestTC = eChestTC.normal;
                            lootType = eLootType.chestStandard;
                            break;
                        case eChestTC.treasure:
                            newEvent.chestTC = eChestTC.treasure;
                            lootType = eLootType.chestGood;
                            break;
                        case eChestTC.unique:
                            newEvent.chestTC = eChestTC.unique;
                            lootType = eLootType.chestUnique;
                            break;
                        case eChestTC.barrel:
                            newEvent.chestTC = eChestTC.barrel;
                            lootType = eLootType.chestStandard;
                            break;
                    }

                    thisAudio.Play();

                    TreasureClass[] useTC = itemControl.treasureType[(int) lootType];
                    // Spawn level scales into the table: index = floor(spawnLvl / 40 * length),
                    // clamped to the table's range. Example with 8 entries: spawnLvl 20 gives 4,
                    // and 60 gives 12, clamped to 7, so level 40 and above always take the last
                    // entry. The table must not be empty.
                    int TCPick = Mathf.Clamp(
                        Mathf.FloorToInt(trigger.spawnLvl / 40f * useTC.Length), 0,
                        useTC.Length - 1);
                    // Storing the pick means a later trigger of the same object skips this block
                    // and drops from the same class.
                    trigger.TC[0] = useTC[TCPick];

                    questManager.EventListener(newEvent);
                }

                // One drop per stored treasure class, at the trigger's level and position.
                foreach (TreasureClass key in trigger.TC)
                {
                    this.DropLoot(key, trigger.spawnLvl, trigger.transform.position);
                }

                trigger.activated = true;
                break;
            }
            case eTriggerType.trigger:
            {
                // Plain triggers only mark themselves activated and report to Quest_Manager; the
                // event id tells an entity from a plain trigger.
                trigger.activated = true;

                newEvent = new EventClass();
                newEvent.dungeon = gameControl.dungeon;
                newEvent.entityID = trigger.entityID;
                newEvent.eventID = eEventID.triggerTriggered;

                if (trigger.isEntity)
                {
                    newEvent.eventID = eEventID.dungeonEntityTriggered;
                }

                newEvent.triggerType = eTriggerType.trigger;
                questManager.EventListener(newEvent);
                break;
            }
            case eTriggerType.chest:
            {
                // Same selection as for breakables, except that arcade maps to chestGood and
                // barrel has no case, so a barrel chest keeps monStandard.
                if (trigger.TC == null || trigger.TC.Length == 0 || trigger.TC[0] == null)
                {
                    newEvent = new EventClass();
                    newEvent.dungeon = gameControl.dungeon;
                    newEvent.entityID = trigger.entityID;
                    newEvent.eventID = eEventID.triggerTriggered;

                    if (trigger.isEntity)
                    {
                        newEvent.eventID = eEventID.dungeonEntityTriggered;
                    }

                    newEvent.triggerType = eTriggerType.chest;

                    trigger.TC = new TreasureClass[1];
                    eLootType lootType = eLootType.monStandard;

                    thisAudio.clip = trigger.clip;

                    switch (trigger.TCChestQuality)
                    {
                        case eChestTC.normal:
                            newEvent.chestTC = eChestTC.normal;
                            lootType = eLootType.chestStandard;
                            break;
                        case eChestTC.treasure:
                            newEvent.chestTC = eChestTC.treasure;
                            lootType = eLootType.chestGood;
                            break;
                        case eChestTC.unique:
                            newEvent.chestTC = eChestTC.unique;
                            lootType = eLootType.chestUnique;
                            break;
                        case eChestTC.arcade:
                            newEvent.chestTC = eChestTC.arcade;
                            lootType = eLootType.chestGood;
                            break;
                    }

                    thisAudio.Play();

                    TreasureClass[] useTC = itemControl.treasureType[(int) lootType];
                    int TCPick = Mathf.Clamp(
                        Mathf.FloorToInt(trigger.spawnLvl / 40f * useTC.Length), 0,
                        useTC.Length - 1);
                    trigger.TC[0] = useTC[TCPick];

                    questManager.EventListener(newEvent);
                }

                foreach (TreasureClass key in trigger.TC)
                {
                    this.DropLoot(key, trigger.spawnLvl, trigger.transform.position);
                }

                trigger.activated = true;
                // Counted on each call for a chest; this method does not check activated first.
                this.gameControl.dungeon.stats.openedChests++;
                break;
            }
            case eTriggerType.stash:
            {
                thisAudio.clip = trigger.clip;
                thisAudio.Play();
                // The stash plays its clip and opens the stash screen; the merchant below opens
                // its screen with no sound.
                gameControl.setGUI(eGuiMode.stash, true);
                break;
            }
            case eTriggerType.merchant:
            {
                gameControl.setGUI(eGuiMode.merchant, true);
                break;
            }
            case eTriggerType.arcadeExit:
            {
                //Display respective entry messages
                if (this.gameControl.dungeon.type == eLevelType.standard)
                {
                    // The message depends on the current level type: standard, hub and hell each
                    // get one, any other type gets none.
                    this.gameControl.InitOnScreenMessage(eMessageType.finishStage, null, eMessagePos.up, 2f);
                }
                else if (this.gameControl.dungeon.type == eLevelType.hub)
                {
                    this.gameControl.InitOnScreenMessage(eMessageType.enterStage, null, eMessagePos.up, 2f);
                }
                else if (this.gameControl.dungeon.type == eLevelType.hell)
                {
                    this.gameControl.InitOnScreenMessage(eMessageType.backToHub, null, eMessagePos.up, 2f);
                }
                break;
            }
            case eTriggerType.hellgate:
            {
                this.gameControl.InitOnScreenMessage(eMessageType.gotoHell, null, eMessagePos.up, 2f);
                break;
            }
        }
    }

    //A function to drop loot to the floor. Used by breakables and chests.
    private void DropLoot(TreasureClass TC, int lvl, Vector3 pos)
    {
        // Asks item_control for the items rolled from TC at the given level.
        List<ItemClass> dropList = this.itemControl.ItemDrop(TC, lvl, false, false);

        if (dropList.Count > 0)
        {
            for (int i = 0; i < dropList.Count; i++)
            {
                if (dropList[i].type == eItemType.gold)
                {
                    // Gold drops add their sell price to the dungeon's gold statistic.
                    gameControl.dungeon.stats.totalGold += dropList[i].priceSell;
                }

                // Each item lands at a random point offset +0.25 to +1 in x and -1 to -0.25 in z
                // from pos, with y fixed at 0.01 whatever pos.y is. Example: pos (10, 3, 5) places
                // items between x 10.25 and 11 and between z 4 and 4.75, at height 0.01.
                lootControl.addToFloor(dropList[i],
                    new Vector3(UnityEngine.Random.Range(0.25f, 1f) + pos.x, 0.01f, UnityEngine.Random.Range(-1f,
                                    -0.25f) + pos.z), true);
            }
        }
    }
}

//A class that stores a trigger and its script.
public class TriggerClass : MonoBehaviour
{
    public string nameID; //A name which can be displayed.
    /// <summary>
    /// Chooses the ExecTrigger branch and whether TriggerCol children stay active after triggering.
    /// </summary>
    public eTriggerType type; //The trigger type.
    /// <summary>
    /// Also indexes the loot table pick, where level 40 and above takes the table's last entry.
    /// </summary>
    public int spawnLvl; //The spawn lvl of loot inside.
    public int triggerID; //A unique ID for the trigger to identify it independently, done where necessary.

    public eShrineType shrineType; //When the trigger type is a shrine, this is the eShrineType.
    /// <summary>
    /// ExecTrigger compares this to countTouch with ==, so only an exact match marks a shrine used
    /// up.
    /// </summary>
    public int maxTouch; //How often can a trigger can be touched at most? Differs for each trigger type
    public int countTouch; //How often has a trigger been touched

    public eChestTC TCChestQuality; //When the trigger type is a chest, this specifies the type of TC used.
    /// <summary>
    /// When null, empty or with a null first entry, ExecTrigger replaces it with one pick from the
    /// loot tables on the first touch of a chest or breakable.
    /// </summary>
    public TreasureClass[] TC; //Either loot dropped on the ground, or a pick from a TC array.

    /// <summary>
    /// Set by ExecTrigger for shrines at their touch limit, chests, breakables and plain triggers,
    /// and by the activatedState function.
    /// </summary>
    public bool activated; //Has a trigger been activated? Differs for each trigger type
    /// <summary>
    /// Set by the open and close functions; open does nothing while this is true.
    /// </summary>
    public bool open; //Is a trigger currently open?
    public bool locked; //Used for closest trigger functions, in case it may not be used.
    public Vector2Int bestPos; //Used for closest trigger functions
    public List<Vector2Int> tiles; //Used for closest trigger functions
    /// <summary>
    /// Decides whether quest events carry dungeonEntityTriggered or triggerTriggered.
    /// </summary>
    public bool isEntity; //Is this trigger an entity or just a trigger inside the interaction layer?
    public string entityID; //A name ID of a dungeon entity.

    public AudioClip clip; //An audio clip to play when touching the trigger.
    public string questLinked; //If the trigger is part of a quest

    /// <summary>
    /// Set only when the trigger opens; Update closes it once more than five seconds have passed
    /// and the player has stepped elsewhere.
    /// </summary>
    public float lastTimeTriggered; //Timer for openable colliders
}
