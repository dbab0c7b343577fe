/*
 * Manages the non-zombie peds around the player on every game tick. It restores the saved
 * bodyguards once. It then spawns survivor bands and animals on timers and adds each untracked ped
 * to the static randomPeds list according to its relationship group. Each tick it runs the
 * behaviour for each type, despawns peds by distance, handles looting and keeps the map blips in
 * step. OnTick calls UpdateBodyguards, InitExisting, SpawnRandomSurvivors, SpawnRandomAnimals,
 * Looting and Blips in that order, and only once Init is set and both the zombie mode and the
 * player data are ready. Spawned peds are not added to the list directly; they get a relationship
 * group, and the next InitExisting pass classifies them. The bodyguards list is the saved
 * JsonDatas data itself, so each add or remove on it is followed by JsonDatas.SaveJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LemonUI;
using LemonUI.Menus;
using System.Windows.Forms;
using System.Drawing;
using System.Threading.Tasks;
using PedConfig = Z_Settings.PedConfig;
using Z_type = Z_Settings.Z_type;

public class RandomPeds : Script
{
    private float offX = 0.1f;
    private float offY = 0.1f;

    int off = 0;
    /// <summary>
    /// Survivors to be made hostile. The list is filled with a whole spawned band when
    /// survivorIsEnemyGroup comes up, or with the recorded band of a survivor the player hurt or
    /// fought. Before use it is pruned of peds that are gone, dead, or now in both the player's
    /// group and the player's relationship group.
    /// </summary>
    private List<Ped> AttackerPeds = new List<Ped>();
    /// <summary>
    /// Snapshots of survivor PedGroup members. A snapshot is taken when InitExisting first sees a
    /// grouped survivor whose ped is in no snapshot yet. They let a whole band turn hostile
    /// together, and a ped is taken out of its snapshot when it becomes a bodyguard.
    /// </summary>
    public static List<List<Ped>> survivorGroups { get; set; } = new List<List<Ped>>();
    /// <summary>
    /// Every tracked non-zombie ped, with its type, health and loot settings. InitExisting adds to
    /// it; the despawn pass, recruiting and adopting remove from it; Looting and Blips read it.
    /// </summary>
    static public List<PedConfig> randomPeds = new List<PedConfig>();
    /// <summary>
    /// Set once the saved bodyguards have been restored. Until then OnTick reruns the restore block
    /// and skips all per-tick work.
    /// </summary>
    static public bool Init = false;
    /// <summary>
    /// Both timers start when the script is created. They are held at the current time while the
    /// population is at its cap, so each spawn delay counts from the moment the cap stops being
    /// met.
    /// </summary>
    int LastSurvivorSpawnTime = Game.GameTime;
    int LastAnimalSpawnTime = Game.GameTime;
    /// <summary>
    /// Current step of the looting state machine, which Looting advances by one step per tick.
    /// </summary>
    public LootingState lootState = LootingState.None;

    public RandomPeds()
    {
        // Sets the player's group to the default formation with a separation range of 100. It also
        // removes leftover blips that use this script's sprites before the tick and abort handlers
        // are hooked.
        DracarysModHelper.player.PedGroup.Formation = Formation.Default;
        DracarysModHelper.player.PedGroup.SeparationRange = 100;
        DeleteModBlips();
        Tick += OnTick;
        Aborted += OnAborted;

    }

    private void OnKeyDown2(object sender, KeyEventArgs e)
    {

        switch (e.KeyCode)
        {
            case Keys.Left:
                off--;
                break;
            case Keys.Right:
                off++;
                break;
        }
    }
    /// <summary>
    /// On abort, deletes the ped of every tracked entry, so the persistent peds set up here do not
    /// stay in the world without the script.
    /// </summary>
    private void OnAborted(object sender, EventArgs e)
    {
        foreach (var pedConfig in randomPeds)
        {
            pedConfig.ped.Delete();
        }
    }
    /// <summary>
    /// Time reference for the bodyguard restore in OnTick. It starts at construction and is reset
    /// only when a saved bodyguard already has a ped.
    /// </summary>
    public int LastBodyguardSpawnTime = Game.GameTime;
    /// <summary>
    /// Returns the saved list itself, so Add and Remove on it change the data that
    /// JsonDatas.SaveJson writes.
    /// </summary>
    public static List<BodyguardConfig> bodyguards
    {
        get { return JsonDatas.ZombiModDatas.Bodyguards; }
    }
    public static bool SurvivorsEnabled
    {
        get { return JsonDatas.ZombiModDatas.Settings.EnableRandomSurvivors; }
    }

    public static bool AnimalsEnabled
    {
        get { return JsonDatas.ZombiModDatas.Settings.EnableRandomAnimals; }
    }
    /// <summary>
    /// Living human peds in randomPeds that are either in the survivor relationship group or
    /// classified as Survivor, so survivors turned hostile still count. SpawnRandomSurvivors holds
    /// back new bands while any of them remain.
    /// </summary>
    static public IEnumerable<PedConfig> survivors
    {
        get
        {
            return randomPeds.Where(ped => ped.ped.IsAlive &&
                                           (ped.ped.RelationshipGroup == RelationShips.SurvivorGroup ||
                                            ped.pedType == Z_type.Survivor) &&
                                           ped.ped.Exists() &&
                                           ped.ped != null &&
                                           !ped.ped.IsDead &&
                                           ped.ped.IsHuman);
        }
    }
    /// <summary>
    /// Fixed seed, so the sequence of enemy-band choices in SpawnRandomSurvivors is the same on
    /// each load of the script and does not depend on the shared DracarysModHelper.rand.
    /// </summary>
    private Random survivorGroupRandom = new Random(817816251);

    /// <summary>
    /// Deletes every blip in the world whose sprite is in this set. The set includes each sprite
    /// that Blips assigns (Standard, 141, 273, 274 and 364), so markers already on the map when the
    /// constructor runs are cleared rather than piling up.
    /// </summary>
    public static void DeleteModBlips()
    {
        foreach (Blip ablip in World.GetAllBlips())
        {
            if (ablip.Sprite == (BlipSprite)270
                || ablip.Sprite == (BlipSprite)726
                || ablip.Sprite == BlipSprite.Standard
                || ablip.Sprite == (BlipSprite)141
                || ablip.Sprite == (BlipSprite)274
                || ablip.Sprite == (BlipSprite)364
                || ablip.Sprite == (BlipSprite)273
                || ablip.Sprite == (BlipSprite)307
                || ablip.Sprite == (BlipSprite)478
                || ablip.Sprite == (BlipSprite)436
                || ablip.Sprite == (BlipSprite)473
                || ablip.Sprite == (BlipSprite)402
                || ablip.Sprite == (BlipSprite)567
                || ablip.Sprite == (BlipSprite)587
                || ablip.Sprite == (BlipSprite)647
                || ablip.Sprite == (BlipSprite)306
                || ablip.Sprite == (BlipSprite)225
                || ablip.Sprite == (BlipSprite)52)
            {
                ablip.Delete();
            }
        }

    }

    #region Tick
    void OnTick(object sender, EventArgs e)
    {



        if (!Init)
        {
            // The restore starts by deleting every ped in the player's relationship group, so
            // followers found in the world do not sit alongside the ones respawned from the saved
            // list.
            foreach (Ped ped in World.GetAllPeds().Where(p =>p.RelationshipGroup == DracarysModHelper.player.RelationshipGroup))
            {
                ped.Delete();
            }

            foreach (BodyguardConfig bodyguard in bodyguards)
            {
                // The restore waits until more than 200 ms have passed since
                // LastBodyguardSpawnTime. The return leaves Init false, so the whole block,
                // deletion pass included, runs again on the next tick. Entries with a null ped do
                // not reset the timer, so once 200 ms have passed they all spawn in the same tick.
                // An entry that already has a ped resets it, and the entries after it wait another
                // 200 ms.
                if (Game.GameTime - LastBodyguardSpawnTime > 200)
                {
                
                    if (bodyguard.ped == null)
                    {
                        bodyguard.ped = World.CreatePed(DracarysModHelper.StringToModel(bodyguard.ModelName),
                            DracarysModHelper.player.Position, 0);
                  
                        // A failed creation skips the entry, which keeps its null ped and is later
                        // dropped by UpdateBodyguards.
                        if (bodyguard.ped == null) continue;
                        // newbg is false because this config is already in the saved list; passing
                        // it as customConfig applies its FollowState and AllowFight.
                        ConfigureBodyguard(bodyguard.ped, newbg: false, customConfig: bodyguard);
                        if (!bodyguard.FollowState)
                        {
                            bodyguard.ped.Task.StandStill(-1);
                        }
                    }
                    else
                    {
                        LastBodyguardSpawnTime = Game.GameTime;
                        continue;
                    }
                }
                else
                {
                    return;
                }
                   
            }

            Init = true;
        }


        



      if (Zombies.IsZombiesEnabled)
        {
            if (!Init) return;
            if (!PlayerJson.ChangedSuccessfully) return;
            // UpdateBodyguards purges dead bodyguards before classification, and InitExisting
            // tracks new peds before the spawn checks count the living survivors and animals.
            // Blips runs last, so it sees the final list for the tick.
            UpdateBodyguards();
            InitExisting();
            SpawnRandomSurvivors();
            SpawnRandomAnimals();
            Looting();
            Blips();
        }

    }
    #endregion

    /// <summary>
    /// Number-pad shortcuts. 4 and 6 spawn a random ped 5 m ahead in the zombie or survivor group;
    /// 7 spawns one and makes it a bodyguard; 8 spawns a random listed animal 3 m ahead; 3 and 1
    /// mark every dead zombie or dead tracked ped as looted and delete it.
    /// </summary>
    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.KeyCode)
        {
            case Keys.NumPad4:
                var ped1 = World.CreateRandomPed(DracarysModHelper.player.Position + DracarysModHelper.player.ForwardVector * 5);
                ped1.RelationshipGroup = RelationShips.ZombieGroup;
                break;
            case Keys.NumPad6:
                var ped2 = World.CreateRandomPed(DracarysModHelper.player.Position + DracarysModHelper.player.ForwardVector * 5);
                ped2.RelationshipGroup = RelationShips.SurvivorGroup;
                break;

            case Keys.NumPad7:
                var b = World.CreateRandomPed(DracarysModHelper.player.Position + DracarysModHelper.player.ForwardVector * 5);
                ConfigureBodyguard(b, true);
                break;

            case Keys.NumPad8:
                // The Animals model string goes through StringToModel here, whereas
                // SpawnRandomAnimals parses the same field as hexadecimal.
                Model modelanimal = DracarysModHelper.StringToModel(DracarysModHelper.Animals[DracarysModHelper.rand.Next(0, DracarysModHelper.Animals.Count)].Model);
                
                
                Ped animal = World.CreatePed(modelanimal, DracarysModHelper.player.Position + DracarysModHelper.player.ForwardVector * 3);
                modelanimal.MarkAsNoLongerNeeded();
                break;

            case Keys.NumPad3:
                foreach (PedConfig lootable in Zombies.zombies)
                {
                    if (lootable.ped.IsDead)
                    {
                        lootable.isLooted = true;
                        lootable.ped.Delete();
                    }
                }
                break;
            case Keys.NumPad1:
                foreach (PedConfig lootable in RandomPeds.randomPeds)
                {
                    if (lootable.ped.IsDead)
                    {
                        lootable.isLooted = true;
                        lootable.ped.Delete();
                    }
                }


                break;
        }
    }
    private void SpawnRandomSurvivors()
    {

        if (SurvivorsEnabled)
        {
            // While any survivor is alive the timer is held at now, so the 120000 ms (two minute)
            // delay only starts after the last one is gone.
            if (survivors.Where(p=>p.ped.IsAlive).Count() > 0)
            {
                LastSurvivorSpawnTime = Game.GameTime;
                return;
            }
         
          
            if (Game.GameTime - LastSurvivorSpawnTime > 120000)
            {
                PedGroup attackerPedGroup = new PedGroup();
                // Next(0, 101) yields 0 to 100. So attack is true for 41 of the 101 values (about
                // 40.6%), and survivorIsEnemyGroup for 51 of 101 (about 50.5%).
                bool attack = DracarysModHelper.rand.Next(0, 101) <= 40;
                bool survivorIsEnemyGroup = survivorGroupRandom.Next(0, 101) <= 50;
                // Prunes the enemy list of peds that are gone, dead, or now in both the player's
                // PedGroup and the player's relationship group, that is, recruited.
                if (AttackerPeds != null) AttackerPeds.RemoveAll(p => p == null || !p.Exists() || p.IsDead || (p.IsInGroup && p.PedGroup == DracarysModHelper.player.PedGroup && p.RelationshipGroup == DracarysModHelper.player.RelationshipGroup));
                if (attackerPedGroup.Exists())
                {
                    attackerPedGroup.Formation = Formation.Default;
                    // The band spawns 250 to 300 m from the player on a road or the ground, and
                    // the position is then snapped to ground level. A zero vector means no spot
                    // was found.
                    Vector3 pos = DracarysModHelper.GetRandomSpawnPositionAroundPed(DracarysModHelper.player, 250, 300, DracarysModHelper.RandomPosType.RoadOrGround);
                    pos = DracarysModHelper.GetGroundOfPosition(pos);
                    var pedmodel = new Model((PedHash)1161072059);
                    pedmodel.Request();
                    // The spawn is abandoned without resetting the timer, so it is retried next
                    // tick when no ground position was found or the model has not finished
                    // loading; the group made for it is deleted, as a new one is made then.
                    if (pos == Vector3.Zero || !pedmodel.IsLoaded) { attackerPedGroup.Delete(); return; }
                    Ped leaderPed = World.CreatePed(pedmodel, pos);
                    pedmodel.MarkAsNoLongerNeeded();
                    if (leaderPed != null)
                    {
                        leaderPed.RelationshipGroup = RelationShips.SurvivorGroup;
                        // The first ped becomes the group leader, and up to seven followers are
                        // added after it, so a band holds at most eight peds. All of them go into
                        // the survivor relationship group, so InitExisting later tracks them as
                        // survivors.
                        attackerPedGroup.Add(leaderPed, true);
                        for (int i = 0; i < 7; i++)
                        {

                            Ped ped = null;
                            // Keeps creating random peds until a human one appears, deleting any
                            // non-human result so animals never join a survivor group; a failed
                            // creation (a full ped pool) ends the try and the follower is skipped.
                            while (ped == null || !ped.IsHuman)
                            {
                                if (ped != null) ped.Delete();
                                ped = World.CreateRandomPed(pos);
                                if (ped == null) break;
                            }
                            if (ped != null)
                            {
                                ped.RelationshipGroup = RelationShips.SurvivorGroup;
                                attackerPedGroup.Add(ped, false);
                                // NeverLeavesGroup keeps followers with the leader. In an
                                // attacking band each follower is moved to its own random spot 250
                                // to 300 m from the player, so the members start apart.
                                ped.NeverLeavesGroup = true;
                                if (attack)
                                {
                                    ped.Position = DracarysModHelper.GetRandomSpawnPositionAroundPed(DracarysModHelper.player, 250, 300, DracarysModHelper.RandomPosType.RoadOrGround);
                                }
                            }
                        }
                        // An enemy band replaces the enemy list with all its members, leader
                        // included, and InitExisting then moves them to the enemy group. An
                        // attacking band's PedGroup is deleted, which leaves its members on their
                        // own, so no snapshot is taken for them.
                        if (survivorIsEnemyGroup) AttackerPeds = attackerPedGroup.ToList(true);
                        if (attack) attackerPedGroup.Delete();

                    }
                    else
                    {
                        attackerPedGroup.Delete();
                        return;
                    }

                }

                // Reached after a spawn, or when the PedGroup could not be created; either way the
                // next band waits the full delay again.
                LastSurvivorSpawnTime = Game.GameTime;
            }
        }

    }
    private void SpawnRandomAnimals()
    {

        if (AnimalsEnabled)
        {

            // Three or more living non-human tracked peds hold the timer at now. Once fewer
            // remain, a new animal comes after 300000 ms (five minutes).
            if (randomPeds.Where(p => p.ped.IsAlive && !p.ped.IsHuman).Count() >= 3)
            {
                LastAnimalSpawnTime = Game.GameTime;
                return;
            }
            if (Game.GameTime - LastAnimalSpawnTime > 300000)
            {

                // Animals spawn closer than survivors, 90 to 120 m away. Without a ground position
                // the timer is left as it is, and the spawn is retried on the next tick.
                Vector3 pos = DracarysModHelper.GetRandomSpawnPositionAroundPed(DracarysModHelper.player, 90, 120, DracarysModHelper.RandomPosType.RoadOrGround);
                pos = DracarysModHelper.GetGroundOfPosition(pos);
                if (pos == Vector3.Zero) return;
                // A random index from 0 to Count minus 1 picks an Animals entry, and its Model
                // string is read as a hexadecimal hash. For example, Convert.ToUInt32("FF", 16) is
                // 255, and values above 7FFFFFFF become negative in the cast to int under the
                // default unchecked context.
                Model model = (int)Convert.ToUInt32(DracarysModHelper.Animals[DracarysModHelper.rand.Next(0, DracarysModHelper.Animals.Count)].Model, 16);
                Ped animal = World.CreatePed(model, pos);
                if (animal != null)
                {
                    // InitExisting later classifies the animal by its model and may move it to the
                    // hostile animal group.
                    animal.RelationshipGroup = RelationShips.AnimalGroup;
                    model.MarkAsNoLongerNeeded();
                }
                // The timer resets even when creation failed, so a failed spawn waits the full
                // delay before the next try.
                LastAnimalSpawnTime = Game.GameTime;
            }
        }

    }

    /// <summary>
    /// Turns any ped into a follower of the player. The ped leaves any survivor snapshot and its
    /// own group, joins the player's relationship group and PedGroup, becomes persistent, and gets
    /// fixed combat settings, 200 health and a pistol with five rounds. When newbg is set it is
    /// also recorded in the saved bodyguard list. Callers that track it in randomPeds remove it
    /// first, and the next InitExisting pass re-tracks it as a Bodyguard because of its new group.
    /// </summary>
    public static void ConfigureBodyguard(Ped ped, bool newbg = false, BodyguardConfig customConfig = null)
    {
        // Taking the ped out of its snapshot stops a later hostility check on its old band from
        // pulling the new bodyguard into the enemy list.
        foreach (var item in survivorGroups)
        {
            if (item.Contains(ped))
            {
                item.Remove(ped);
                break;
            }
        }
        ped.LeaveGroup();
        ped.NeverLeavesGroup = false;
        ped.RelationshipGroup = (string)null;
        ped.RelationshipGroup = DracarysModHelper.player.RelationshipGroup;
        DracarysModHelper.player.PedGroup.Add(ped, false);
        ped.IsPersistent = true;
        ped.CanWrithe = false;
        ped.SetFleeAttributes((FleeAttributes)512, true);
        ped.SetCombatAttribute((CombatAttributes)5, true);

        ped.SetCombatAttribute((CombatAttributes)17, false);

        ped.SetCombatAttribute((CombatAttributes)46, true);
        ped.SetCombatAttribute((CombatAttributes)58, true);

        Function.Call(Hash.SET_PED_CAN_TELEPORT_TO_GROUP_LEADER, ped, DracarysModHelper.player.PedGroup, false);
        ped.CombatRange = CombatRange.Medium;
        ped.CombatAbility = CombatAbility.Professional;
        ped.CombatMovement = CombatMovement.WillAdvance;
        ped.NeverLeavesGroup = true;
        // Only a living ped is given 200 health; a dead one keeps its state.
        if (ped.IsAlive) ped.Health = 200;
        ped.Money = 0;
        ped.DropsEquippedWeaponOnDeath = false;

        // Animals lose all their weapons. Humans always end up with a finite-ammo pistol holding
        // exactly 5 rounds, whether they already had one or are given one here.
        if (ped.Model.IsAnimalPed)
        {
            ped.Weapons.RemoveAll();
        }
        else if (ped.Weapons.HasWeapon(WeaponHash.Pistol))
        {
            ped.Weapons[WeaponHash.Pistol].InfiniteAmmo = false;
            ped.Weapons[WeaponHash.Pistol].InfiniteAmmoClip = false;
            ped.Weapons[WeaponHash.Pistol].Ammo = 5;
        }
        else
        {
            ped.Weapons.Give(WeaponHash.Pistol, 5, false, true);

            ped.Weapons[WeaponHash.Pistol].InfiniteAmmo = false;
            ped.Weapons[WeaponHash.Pistol].InfiniteAmmoClip = false;
            ped.Weapons[WeaponHash.Pistol].Ammo = 5;
        }

        ped.Task.ClearAll();
        ped.BlockPermanentEvents = false;

        // newbg registers the ped. A supplied config is reused with its ped updated; otherwise a
        // default entry named Bodyguard with the model's string form is made. The list is then
        // saved. The Init restore passes newbg false because its configs are already listed and
        // would otherwise be added twice.
        if (newbg)
        {
            if (customConfig != null)
            {
                customConfig.ped = ped;
                bodyguards.Add(customConfig);
            }
            else
            {
                var bdg = new BodyguardConfig
                {
                    Name = "Bodyguard",
                    ModelName = ped.Model.ToString(),
                    ped = ped
                };

                bodyguards.Add(bdg);
            }
            JsonDatas.SaveJson();
        }
        if (customConfig != null)
        {
            // Restoring or re-adding a saved bodyguard applies its stored behaviour: a non-following
            // one stands still indefinitely, and AllowFight decides whether it reacts to events.
            if (!customConfig.FollowState)
            {
                ped.Task.StandStill(-1);
            }
            ped.BlockPermanentEvents = !customConfig.AllowFight;
        }
    }

    /// <summary>
    /// Drops every saved bodyguard whose ped is null or dead. Its blip is deleted, the matching
    /// entries leave both lists, and the data is saved once per dropped entry. The loop runs over a
    /// copy because entries are removed from bodyguards inside it.
    /// </summary>
    public static void UpdateBodyguards()
    {
        foreach (var bodyguard in bodyguards.ToList())
        {
            if (bodyguard.ped == null || bodyguard.ped.IsDead)
            {
                if (bodyguard.ped?.AttachedBlip != null) bodyguard.ped.AttachedBlip.Delete();
                // Removal goes by ped, so for a null ped the entry removed is the first one with a
                // null ped.
                bodyguards.Remove(bodyguards.FirstOrDefault(randomped => randomped.ped == bodyguard.ped));
                randomPeds.Remove(randomPeds.FirstOrDefault(randomped => randomped.ped == bodyguard.ped));
                JsonDatas.SaveJson();
            }
        }
    }

    /// <summary>
    /// Stops tracking a ped and undoes a bodyguard registration if there is one. Its relationship
    /// group is reset to the survivor or animal group according to IsHuman. So unless it is still
    /// in the player's PedGroup, the next InitExisting pass picks it up again as a Survivor or an
    /// Animal.
    /// </summary>
    public static void RemoveFromRandomPeds(Ped ped)
    {
        if (randomPeds.Any(v => v.ped == ped))
        {
            if (ped.AttachedBlip != null) ped.AttachedBlip.Delete();
            if (bodyguards.Any(b => b.ped == ped))
            {
                bodyguards.Remove(bodyguards.FirstOrDefault(b => b.ped == ped));
                ped.LeaveGroup();
                JsonDatas.SaveJson();
            }
            ped.RelationshipGroup = ped.IsHuman ? RelationShips.SurvivorGroup : RelationShips.AnimalGroup;
            randomPeds.Remove(randomPeds.FirstOrDefault(v => v.ped == ped));
        }
    }

    /// <summary>
    /// Makes three passes each tick: classify and configure new peds, run the per-type behaviour of
    /// every tracked ped, then despawn by distance. Classification takes the first match in this
    /// order: the player's group or relationship group, the survivor or enemy-survivor group,
    /// dealer, cargobob driver, then an animal model.
    /// </summary>
    private void InitExisting()
    {



        // Every ped in the world that is neither the player, a zombie nor already tracked is
        // classified once and added to randomPeds, unless it is of no known kind (deleted if
        // alive, released if dead).
        var peds = World.GetAllPeds();
        for (int p = 0; p < peds.Length; p++)
        {
            Ped ped = peds[p];
            // A ped already tracked is skipped, so its settings are applied only on the first tick
            // it is seen.
            if (ped.IsPlayer || (ped.RelationshipGroup == RelationShips.ZombieGroup)) continue;
            if (randomPeds.Any(rp => rp.ped == ped)) continue;


            PedConfig pedConfig = new PedConfig();
            pedConfig.ped = ped;

            if (ped.PedGroup == DracarysModHelper.player.PedGroup || ped.RelationshipGroup == DracarysModHelper.player.RelationshipGroup)
            {
                pedConfig.pedType = Z_type.Bodyguard;
            }
            else if (ped.RelationshipGroup == RelationShips.SurvivorGroup || ped.RelationshipGroup == RelationShips.EnemySurvivorGroup)
            {
                pedConfig.pedType = Z_type.Survivor;
            }
            else if (ped.RelationshipGroup == RelationShips.DealerGroup)
            {
                pedConfig.pedType = Z_type.Dealer;
            }
            else if (ped.RelationshipGroup == RelationShips.CargobobDriverGroup)
            {
                pedConfig.pedType = Z_type.CargobobDriver;
            }
            else if (ped.Model.IsAnimalPed)
            {

                ped.RelationshipGroup = RelationShips.AnimalGroup;
                pedConfig.pedType = Z_type.Animal;
            }
            else if( ped.IsAlive)
            {
                ped.Delete();
                continue;
            }
            else
            {
                ped.IsPersistent = false;
                ped.Money = 0;
                ped.Weapons.RemoveAll();
                continue;
            }
            // HEALTH and LOOTING
            var DefaultPedConfig = JsonDatas.ZombiModDatas.Settings.PedsConfig.FirstOrDefault(x => x.pedType == pedConfig.pedType);
            // Dealers and cargobob drivers take the Survivor entry's health and loot instead of an
            // entry for their own type.
            if ( pedConfig.pedType == Z_type.Dealer)
            {
                DefaultPedConfig = JsonDatas.ZombiModDatas.Settings.PedsConfig.FirstOrDefault(x => x.pedType == Z_type.Survivor);
            }
            if (pedConfig.pedType == Z_type.CargobobDriver)
            {
                DefaultPedConfig = JsonDatas.ZombiModDatas.Settings.PedsConfig.FirstOrDefault(x => x.pedType == Z_type.Survivor);
            }
            pedConfig.Health = DefaultPedConfig.Health;
            pedConfig.LootableItems = DefaultPedConfig.LootableItems;
            pedConfig.isLooted = false;
            Function.Call(unchecked((Hash)0xD30C50DF888D58B5), ped, false);

            // COMMON SETTINGS FOR PEDS OTHER THAN PLAYER AND ZOMBIES
            switch (pedConfig.pedType)
            {
                case Z_type.Survivor:
                    ped.IsPersistent = true;
                    ped.CanWrithe = false;
                    // Each survivor has a 21 in 101 chance (about 21%) to drop its weapon on
                    // death.
                    ped.DropsEquippedWeaponOnDeath = (DracarysModHelper.rand.Next(0, 101) <= 20);
                    ped.SetFleeAttributes((FleeAttributes)512, true);
                    ped.SetCombatAttribute((CombatAttributes)5, true);

                    ped.SetCombatAttribute((CombatAttributes)17, false);

                    ped.SetCombatAttribute((CombatAttributes)46, true);
                    ped.SetCombatAttribute((CombatAttributes)58, true);
                    ped.SetCombatAttribute((CombatAttributes)63, false);
                    ped.SetCombatAttribute((CombatAttributes)38, true);

                    ped.SetConfigFlag((PedConfigFlagToggles)243, true);
                    ped.SetConfigFlag((PedConfigFlagToggles)242, true);
                    ped.SetConfigFlag((PedConfigFlagToggles)140, true);

                    ped.Money = 0;
                    ped.CombatRange = CombatRange.VeryFar;
                    ped.CombatAbility = CombatAbility.Professional;
                    ped.CombatMovement = CombatMovement.WillAdvance;
                    ped.IsEnemy = false;
                    // pedConfig.Health comes from the PedsConfig defaults chosen above, and only
                    // living peds are given it.
                    if (ped.IsAlive) ped.Health = pedConfig.Health;
                    // A survivor carrying at most one weapon is rearmed with an equipped pistol
                    // and 25 rounds; one with two or more keeps its own weapons.
                    if (ped.Weapons.Count <= 1)
                    {
                        ped.Weapons.RemoveAll();
                        ped.Weapons.Give(WeaponHash.Pistol, 25, true, true);
                    }
                    Function.Call(unchecked((Hash)0xD75ACCF5E0FB5367), ped, true, -1, 0);
                    ped.Task.ClearAll();
                    ped.BlockPermanentEvents = false;
                    // A grouped survivor's band is recorded once as a snapshot in survivorGroups,
                    // so later hostility spreads to every member. The leader is set wandering, and
                    // members may teleport back to it.
                    if (pedConfig.ped.IsInGroup)
                    {
                        bool survivorin = false;
                        foreach (var item in survivorGroups)
                        {
                            if (item.Contains(ped))
                            {
                                survivorin = true;
                                break;
                            }
                        }
                        if (!survivorin)
                        {
                            survivorGroups.Add(ped.PedGroup.ToList(true));
                        }
                        Function.Call(Hash.SET_PED_CAN_TELEPORT_TO_GROUP_LEADER, ped, ped.PedGroup, true);
                        ped.PedGroup.Leader.Task.Wander();
                    }
                    // Both calls make the survivor run: the minimum blend ratio is raised to 3 and
                    // the desired one is set to Run.
                    DracarysModHelper.SetMinMovementBlendRatio(ped, 3.0F);
                    Function.Call(Hash.SET_PED_DESIRED_MOVE_BLEND_RATIO, pedConfig.ped, PedMoveBlendRatio.Run);
                    break;

                case Z_type.Dealer:
                    ped.IsPersistent = true;
                    ped.DropsEquippedWeaponOnDeath = false;
                    ped.SetFleeAttributes((FleeAttributes)512, true);
                    ped.SetCombatAttribute((CombatAttributes)5, true);

                    ped.SetCombatAttribute((CombatAttributes)17, false);

                    ped.SetCombatAttribute((CombatAttributes)46, true);
                    ped.SetCombatAttribute((CombatAttributes)58, true);
                    ped.SetCombatAttribute((CombatAttributes)63, false);
                    ped.SetCombatAttribute((CombatAttributes)38, true);

                    ped.SetConfigFlag((PedConfigFlagToggles)394, false);
                    ped.SetConfigFlag((PedConfigFlagToggles)140, true);

                    ped.Money = 0;
                    ped.CombatRange = CombatRange.VeryFar;
                    ped.CombatAbility = CombatAbility.Professional;
                    ped.CombatMovement = CombatMovement.WillAdvance;
                    ped.IsEnemy = false;
                    if (ped.IsAlive) ped.Health = pedConfig.Health;
                    if (ped.Weapons.Count <= 1)
                    {
                        ped.Weapons.RemoveAll();
                        // A dealer with at most one weapon gets a carbine rifle with 99 rounds and
                        // holds it.
                        var wpn = ped.Weapons.Give(WeaponHash.CarbineRifle, 99, true, true);
                        DracarysModHelper.SetCurrentWeapon(ped, wpn.Hash, true);
                    }

                    ped.BlockPermanentEvents = false;

                    break;

                case Z_type.CargobobDriver:
                    ped.IsPersistent = true;
                    ped.DropsEquippedWeaponOnDeath = false;
                    ped.SetFleeAttributes((FleeAttributes)512, true);
                    ped.SetCombatAttribute((CombatAttributes)5, true);

                    ped.SetCombatAttribute((CombatAttributes)17, false);

                    ped.SetCombatAttribute((CombatAttributes)46, true);
                    ped.SetCombatAttribute((CombatAttributes)58, true);
                    ped.SetCombatAttribute((CombatAttributes)63, false);
                    ped.SetCombatAttribute((CombatAttributes)38, true);

                    ped.SetConfigFlag((PedConfigFlagToggles)394, false);


                    ped.Money = 0;
                    ped.CombatRange = CombatRange.VeryFar;
                    ped.CombatAbility = CombatAbility.Professional;
                    ped.CombatMovement = CombatMovement.WillAdvance;
                    ped.IsEnemy = false;
                    if (ped.IsAlive) ped.Health = pedConfig.Health;
                    ped.BlockPermanentEvents = false;

                    break;

                case Z_type.Animal:
                    // An animal leaves any group, and its behaviour depends on the Animals entry
                    // matching its model string; a model with no entry is deleted.
                    ped.LeaveGroup();
                    ped.IsPersistent = true;
                    ped.IsEnemy = false;
                    pedConfig.Animal = DracarysModHelper.Animals.FirstOrDefault(a => a.Model == ped.Model.ToString());
                    if (pedConfig.Animal != null)
                    {
                        pedConfig.Type = pedConfig.Animal.Name;
                        // Loot comes from the PedsConfig entry whose Type is the animal's name,
                        // replacing the generic Animal loot set above. Health stays at the generic
                        // Animal entry's value.
                        pedConfig.LootableItems = JsonDatas.ZombiModDatas.Settings.PedsConfig.FirstOrDefault(v => v.Type == pedConfig.Animal.Name).LootableItems;
                        // Flee animals get the opposite settings to fighting ones: flee flag 512
                        // and combat attributes 5, 46 and 58 follow !IsFleePed, while 17 and 63
                        // follow IsFleePed. BlockPermanentEvents is then set on every non-bird.
                        ped.SetFleeAttributes((FleeAttributes)512, !pedConfig.Animal.IsFleePed);
                        ped.SetCombatAttribute((CombatAttributes)5, !pedConfig.Animal.IsFleePed);

                        ped.SetCombatAttribute((CombatAttributes)17, pedConfig.Animal.IsFleePed);

                        ped.SetCombatAttribute((CombatAttributes)46, !pedConfig.Animal.IsFleePed);
                        ped.SetCombatAttribute((CombatAttributes)58, !pedConfig.Animal.IsFleePed);
                        ped.SetCombatAttribute((CombatAttributes)63, pedConfig.Animal.IsFleePed);

                        ped.SetConfigFlag((PedConfigFlagToggles)140, true);
                        ped.BlockPermanentEvents = !pedConfig.Animal.IsBird;

                        if (ped.IsAlive) ped.Health = pedConfig.Health;
                        // An IsHostile animal starts in the hostile animal group.
                        ped.RelationshipGroup = pedConfig.Animal.IsHostile ? RelationShips.HostileAnimalGroup : RelationShips.AnimalGroup;
                    }
                    else
                    {
                        ped.Delete();
                    }
                    pedConfig.ped.Task.Wander();
                    break;
            }
            randomPeds.Add(pedConfig);


        }

        // Behaviour pass over a copy of the list, because recruiting and adopting remove entries
        // while it runs. Bodyguards need nothing here.
        foreach (var pedConfig in randomPeds.ToList())
        {
            switch (pedConfig.pedType)
            {
                case Z_type.Bodyguard:

                    break;
                case Z_type.Survivor:
                    DracarysModHelper.SetDesiredMoveBlendRatio(pedConfig.ped, PedMoveBlendRatio.Run);
                    if (AttackerPeds != null) AttackerPeds.RemoveAll(p => p == null || !p.Exists() || p.IsDead || (p.IsInGroup && p.PedGroup == DracarysModHelper.player.PedGroup && p.RelationshipGroup == DracarysModHelper.player.RelationshipGroup));

                    // A survivor turns its band hostile when it was killed by a ped in the
                    // player's PedGroup, was damaged by the player, or is fighting the player. &&
                    // binds tighter than ||, so the killer test also requires the ped to be dead.
                    // Its snapshot in survivorGroups is used, and a survivor without one is added
                    // alone.
                    if ((pedConfig.ped.IsDead && DracarysModHelper.player.PedGroup.Cast<Entity>().Contains(pedConfig.ped.Killer) || pedConfig.ped.HasBeenDamagedBy(DracarysModHelper.player)) || pedConfig.ped.IsInCombatAgainst(DracarysModHelper.player))
                    {
                        bool sg = false;
                        List<Ped> myPedGroup = new List<Ped>();
                        foreach (var item in survivorGroups)
                        {
                            if (sg) break;
                            foreach (var item1 in item)
                            {
                                if (item1 == pedConfig.ped)
                                {
                                    sg = true;
                                    myPedGroup = item;
                                    break;
                                }
                            }
                        }
                        if (sg == false) myPedGroup.Add(pedConfig.ped);
                        foreach (var item in myPedGroup)
                        {
                            if (!item.IsDead && !AttackerPeds.Contains(item))
                            {
                                AttackerPeds.Add(item);
                            }
                        }
                    }
                    // Every living attacker is switched to the enemy group once and ordered to
                    // fight hated targets within 200 m; the group record of an attacker is then
                    // dropped so it is never reused as friendly.
                    if (AttackerPeds != null && AttackerPeds.Count > 0)
                    {
                        foreach (Ped item in AttackerPeds)
                        {
                            if (item.IsDead) continue;
                            if (item.RelationshipGroup != RelationShips.EnemySurvivorGroup)
                            {
                                item.Task.ClearAll();
                                item.RelationshipGroup = RelationShips.EnemySurvivorGroup;
                                item.Task.CombatHatedTargetsAroundPed(200, 0);
                            }
                        }
                        if (AttackerPeds.Contains(pedConfig.ped)) survivorGroups.Remove(survivorGroups.FirstOrDefault(grp => grp.Contains(pedConfig.ped)));
                    }
                    // An enemy survivor stops here: it is left to its combat task and is never
                    // offered for recruiting.
                    if (pedConfig.ped.RelationshipGroup == RelationShips.EnemySurvivorGroup)
                    {

                        break;
                    }
                    else
                    {


                        // Out of combat, a grouped survivor restarts its leader's Wander and a
                        // lone one restarts its own. Each happens only when the script task status
                        // checked here is not Performing.
                        if (pedConfig.ped.IsInGroup)
                        {
                            if (!pedConfig.ped.IsInCombat && pedConfig.ped.PedGroup.Leader.GetScriptTaskStatus(unchecked((ScriptTaskNameHash)(-1146898486))) != ScriptTaskStatus.Performing)
                            {
                                pedConfig.ped.PedGroup.Leader.Task.Wander();
                            }
                        }
                        else if( !pedConfig.ped.IsInCombat && pedConfig.ped.GetScriptTaskStatus(unchecked((ScriptTaskNameHash)(-1146898486))) != ScriptTaskStatus.Performing)
                        {
                            pedConfig.ped.Task.Wander();
                        }
                    }

                    if (!pedConfig.ped.IsInCombatAgainst(DracarysModHelper.player))
                    {
                        // Recruiting works within 2 m of the player, on a living survivor that is
                        // not fighting the player. Pressing Context removes it from tracking and
                        // the enemy list and makes it a new saved bodyguard; the next tick
                        // re-tracks it as a Bodyguard.
                        if (DracarysModHelper.Dist(DracarysModHelper.player, pedConfig.ped) < 2 && pedConfig.ped.IsAlive)
                        {
                            DracarysModHelper.HelpTextThisFrame(pedConfig.ped.Position, "Press  ~INPUT_CONTEXT~to recruit survivor");
                            if (Game.IsControlJustPressed(GTA.Control.Context))
                            {
                                randomPeds.Remove(pedConfig);
                                if (AttackerPeds != null && AttackerPeds.Contains(pedConfig.ped))
                                {
                                    AttackerPeds.Remove(pedConfig.ped);
                                }
                                ConfigureBodyguard(pedConfig.ped, true);
                            }
                        }
                    }

                    break;
                case Z_type.Dealer:
                    // A dealer hurt by the player becomes an enemy survivor; one hurt by anything
                    // else becomes an ordinary survivor. Both follow the Survivor branch on later
                    // ticks, where a hit by the player also pulls them into the enemy list, while
                    // the dealer settings from classification stay.
                    if (pedConfig.ped.HasBeenDamagedBy(DracarysModHelper.player))
                    {

                        pedConfig.ped.BlockPermanentEvents = false;
                        if (pedConfig.ped.RelationshipGroup != RelationShips.EnemySurvivorGroup)
                        {
                            pedConfig.ped.RelationshipGroup = RelationShips.EnemySurvivorGroup;
                            pedConfig.pedType = Z_type.Survivor;
                            pedConfig.ped.BlockPermanentEvents = false;
                        }


                    }
                    else if (pedConfig.ped.HasBeenDamagedByAnyWeapon())
                    {
                        pedConfig.ped.RelationshipGroup = RelationShips.SurvivorGroup;
                        pedConfig.pedType = Z_type.Survivor;
                        pedConfig.ped.BlockPermanentEvents = false;
                    }

                    break;

                case Z_type.Animal:
                    // Animals react within 10 m of a player in stealth mode and 20 m otherwise.
                    // Non-bird flee animals run from the player for 30000 ms. Birds drop the
                    // checked task and join the hostile group. Any other animal attacks unless it
                    // is a dog that is neither hostile nor hurt by the player; for example, an
                    // entry with IsFleePed, IsBird and IsDog all false attacks even when IsHostile
                    // is false.
                    if (DracarysModHelper.Dist(DracarysModHelper.player, pedConfig.ped) < (DracarysModHelper.player.IsInStealthMode ? 10 : 20))
                    {
                        if (pedConfig.Animal.IsFleePed && !pedConfig.Animal.IsBird)
                        {
                            if (!pedConfig.ped.IsFleeing)
                            {
                                pedConfig.ped.Task.FleeFrom(DracarysModHelper.player, 30000);
                            }
                        }
                        else if (pedConfig.Animal.IsBird)
                        {
                            if (pedConfig.ped.GetScriptTaskStatus(unchecked((ScriptTaskNameHash)(-1146898486))) == ScriptTaskStatus.Performing)
                            {
                                pedConfig.ped.Task.ClearAll();
                            }
                            if (pedConfig.ped.RelationshipGroup != RelationShips.HostileAnimalGroup)
                            {
                                pedConfig.ped.RelationshipGroup = RelationShips.HostileAnimalGroup;
                            }
                        }
                        else if ((pedConfig.Animal.IsHostile || pedConfig.ped.HasBeenDamagedBy(DracarysModHelper.player)) || !pedConfig.Animal.IsDog)
                        {
                            if (!pedConfig.ped.IsInCombatAgainst(DracarysModHelper.player))
                            {
                                pedConfig.ped.RelationshipGroup = RelationShips.HostileAnimalGroup;
                                pedConfig.ped.Task.Combat(DracarysModHelper.player, (TaskCombatFlags)67108864, (TaskThreatResponseFlags)16);
                            }
                        }
                    }
                    else if (pedConfig.ped.GetScriptTaskStatus(unchecked((ScriptTaskNameHash)(-1146898486))) != ScriptTaskStatus.Performing)
                    {
                        if (!pedConfig.ped.IsFleeing && !pedConfig.ped.IsInCombat)
                        {
                            if (pedConfig.Animal != null)
                            {
                                if (!pedConfig.Animal.IsBird)
                                {
                                    pedConfig.ped.Task.Wander();
                                }
                            }
                        }
                    }

                    if (!pedConfig.ped.IsInCombatAgainst(DracarysModHelper.player))
                    {
                        // Adopting works within 2 m on a living dog, or an animal named Cat, that
                        // is not fighting the player. It is refused only for a hostile kind that
                        // is already in the hostile animal group; Context makes the animal a new
                        // saved bodyguard.
                        if (DracarysModHelper.Dist(DracarysModHelper.player, pedConfig.ped) < 2 && pedConfig.ped.IsAlive)
                            if ((pedConfig.Animal.IsDog || pedConfig.Animal.Name == "Cat") &&
                                (!pedConfig.Animal.IsHostile || pedConfig.ped.RelationshipGroup != RelationShips.HostileAnimalGroup))
                            {
                                DracarysModHelper.HelpTextThisFrame(pedConfig.ped.Position, $"Press  ~INPUT_CONTEXT~to adopt this {pedConfig.Animal.Name.ToLower()}");
                                if (Game.IsControlJustPressed(GTA.Control.Context))
                                {
                                    randomPeds.Remove(pedConfig);
                                    ConfigureBodyguard(pedConfig.ped, true);
                                }
                            }
                    }


                    break;
            }
        }



        // Despawn pass: each type has its own range from the player, and any type not listed uses
        // 150 m.
        foreach (PedConfig pedConfig in randomPeds.ToList())
        {
            float maxDist = 150;
            switch (pedConfig.pedType)
            {
                case Z_type.Bodyguard:
                    maxDist = 3000;
                    break;
                case Z_type.Survivor:
                    maxDist = 600;
                    break;
                case Z_type.Dealer:
                case Z_type.CargobobDriver:
                    maxDist = 6000;
                    break;

                case Z_type.Animal:
                    maxDist = 500;
                    break;
            }

            // A dead entry is deleted here only when it is typed Zombie and more than ten tracked
            // peds are dead. Any entry beyond its range is deleted whatever its state. Other dead
            // peds within range stay tracked, so they can still be looted and keep a blip.
            if (pedConfig.ped.IsDead && !(randomPeds.Where(p => p.ped.IsDead).Count() <= 10 || pedConfig.pedType != Z_type.Zombie) || DracarysModHelper.Dist(DracarysModHelper.player, pedConfig.ped) > maxDist)
            {
                pedConfig.ped.IsPersistent = false;
                pedConfig.ped.Delete();
            }
            // An entry leaves randomPeds once its ped is gone, including one deleted just above,
            // or once it is out of range.
            if (pedConfig.ped == null || !pedConfig.ped.Exists() || DracarysModHelper.Dist(DracarysModHelper.player, pedConfig.ped) > maxDist)
            {
                pedConfig.ped.Delete();
                randomPeds.Remove(pedConfig);
            }

        }
    }

    /// <summary>
    /// A four-step state machine advanced once per tick. None finds a dead, unlooted body within 2
    /// m and waits for Context; Start plays the pickup animation; Loop waits for it to end; End
    /// rolls and awards the loot. The early return below, taken when no ped is within 3 m of the
    /// player, also pauses a loot already under way.
    /// </summary>
    private void Looting()
    {

        if (World.GetClosestPed(DracarysModHelper.player.Position, 3) == null) return;

        string msg = "";
        switch (lootState)
        {

            case LootingState.None:
                foreach (PedConfig lootable in randomPeds.Concat(Zombies.zombies))
                {

                    // Only dead bodies can be looted, never from inside a vehicle; zombies from
                    // Zombies.zombies are included.
                    if (lootable.ped.IsAlive || DracarysModHelper.player.IsInVehicle()) continue;

                    if (!lootable.isLooted)
                    {
                        if (DracarysModHelper.Dist(DracarysModHelper.player, lootable.ped) < 2)
                        {
                            bool r = true;
                            switch (lootable.pedType)
                            {
                                // Humans and zombies always show a loot prompt. An animal needs at
                                // least one lootable item; otherwise r is false and Context does
                                // nothing for it.
                                case Z_type.Bodyguard:
                                case Z_type.Survivor:
                                case Z_type.Zombie:
                                case Z_type.Dealer:
                                    DracarysModHelper.HelpTextThisFrame(lootable.ped.Position, "Press  ~INPUT_CONTEXT~to loot");
                                    break;
                                case Z_type.Animal:
                                    if (lootable.LootableItems.Count > 0)
                                    {
                                        DracarysModHelper.HelpTextThisFrame(lootable.ped.Position, "Press  ~INPUT_CONTEXT~to skin the animal");
                                    }
                                    else
                                    {
                                        r = false;
                                    }
                                    break;
                            }
                            if (Game.IsControlJustPressed(GTA.Control.Context) & r)
                            {
                                // Skinning needs the knife in hand and takes 5 durability from the
                                // saved Knife entry when durabilities are on. Without a knife the
                                // body stays unlooted and only a hint is shown. Setting isLooted
                                // when looting starts stops the same body being looted twice.
                                if (lootable.pedType == Z_type.Animal)
                                {
                                    if (DracarysModHelper.player.Weapons.Current.Hash == WeaponHash.Knife)
                                    {
                                        lootState = LootingState.Start;
                                        lootable.isLooted = true;
                                        CurrentLootable = lootable;
                                        if (JsonDatas.ZombiModDatas.Weapons.Melee.ContainsKey("Knife") && WeaponManager.WeaponsDurabilitiesEnabled)
                                        {
                                            JsonDatas.ZombiModDatas.Weapons.Melee["Knife"].Durability -= 5;
                                        }
                                    }
                                    else
                                    {
                                        DracarysModHelper.ShowSubtitle("Take a knife to skin animal");
                                    }
                                }
                                else
                                {

                                    lootState = LootingState.Start;
                                    lootable.isLooted = true;
                                    CurrentLootable = lootable;
                                }

                                // Only one body is looted per press, because break leaves the
                                // foreach.
                                break;


                            }
                        }


                    }
                }
                break;
            case LootingState.Start:

                DracarysModHelper.player.Task.ClearAll();
                // The pickup clip plays on the upper body for 800 ms and lets the player turn.
                DracarysModHelper.player.Task.PlayAnimation("pickup_object", "pickup_low", 2, -2, 800, AnimationFlags.UpperBodyOnly | AnimationFlags.AllowRotation, 0);
                lootState = LootingState.Loop;
                break;
            case LootingState.Loop:
                // Loop holds until the clip stops playing, and End then runs on the next tick.
                if (!DracarysModHelper.player.IsPlayingAnimation(new CrClipAsset("pickup_object", "pickup_low")))
                {
                    lootState = LootingState.End;
                }

                break;
            case LootingState.End:

                msg = "";
                Random random = new Random();
                var foundLoot = new Dictionary<string, int>();
                // Each item gets Count rolls, and a roll succeeds when Next(0, 101) is at most
                // Chance, so Chance 50 wins 51 of 101 values and Chance 100 always wins. Each
                // success adds a random 1 to Count to the found total and to the saved loot. For
                // example, Count 2 with Chance 50 gives two rolls, each adding 1 or 2, so 0 to 4
                // in all.
                foreach (var t in CurrentLootable.LootableItems)
                {
                    for (int i = 0; i < t.Count; i++)
                    {
                        if (random.Next(0, 101) <= t.Chance)
                        {
                            if (!foundLoot.ContainsKey(t.ressourceType)) foundLoot[t.ressourceType] = 0;
                            var rnd = DracarysModHelper.rand.Next(1, t.Count + 1);
                            foundLoot[t.ressourceType] += rnd;
                            JsonDatas.AddRemoveLoot(t.ressourceType, rnd, true);
                        }
                    }
                }

                foreach (var loot in foundLoot)
                {
                    // One line per resource type in the form "type : amount"; an empty message
                    // means every roll failed.
                    msg += $"" + loot.Key + " : " + loot.Value + "\n";
                }

                if (msg != "") DracarysModHelper.Notify(msg);
                else DracarysModHelper.Notify("Nothing found.");
                lootState = LootingState.None;

                break;
        }
    }

    /// <summary>
    /// Steps of Looting. None is idle, and End goes back to None once the loot is given.
    /// </summary>
    public enum LootingState
    {
        None,
        Start,
        Loop,
        End
    }

    /// <summary>
    /// The body being looted, set when looting starts and read in End. It starts as an empty
    /// PedConfig rather than null.
    /// </summary>
    PedConfig CurrentLootable = new PedConfig();
    /// <summary>
    /// Keeps one blip per tracked ped, styled by type and state. A living ped gets a blip when it
    /// is first seen and updates after that; an unlooted body gets a dead marker; a looted body
    /// loses its blip.
    /// </summary>
    private void Blips()
    {
        if (randomPeds.Count == 0) return;
        foreach (PedConfig pedConfig in randomPeds)
        {
            if (pedConfig.ped.IsPlayer || (pedConfig.ped == null)) continue;

            if (pedConfig.ped.IsAlive)
            {
                if (pedConfig.ped.AttachedBlip == null)
                {


                    var blip = pedConfig.ped.AddBlip();
                    switch (pedConfig.pedType)
                    {
                        case Z_type.Bodyguard:
                            blip.Sprite = BlipSprite.Standard;
                            blip.Color = BlipColor.Blue;
                            blip.Scale = 0.7f;
                            // A bodyguard's blip takes the Name of its saved config.
                            if (bodyguards.Count > 0 && blip != null)
                            {
                                foreach (var bg in bodyguards)
                                {
                                    if (bg.ped != null)
                                    {
                                        if (bg.ped.IsAlive && bg.ped == pedConfig.ped)
                                        {
                                            blip.Name = bg.Name;
                                        }
                                    }
                                }
                            }


                            break;
                        case Z_type.Survivor:
                            blip.Sprite = BlipSprite.Standard;
                            blip.Color = BlipColor.White;
                            blip.Scale = 0.7f;
                            blip.Name = "Survivor";
                            break;
                        case Z_type.Dealer:
                            blip.Sprite = BlipSprite.Standard;
                            blip.Color = BlipColor.Green;
                            blip.Scale = 0.7f;
                            blip.Name = "Dealer";
                            break;

                        // Cargobob drivers get no lasting marker: the new blip is deleted at once,
                        // and again on later ticks.
                        case Z_type.CargobobDriver:
                            blip.Delete();
                            break;

                        case Z_type.Animal:
                            // Dogs and other animals get different sprites, and IsSmall animals
                            // get scale 0.7 instead of 1.
                            blip.Sprite = pedConfig.Animal.IsDog ? (BlipSprite)273 : (BlipSprite)141;
                            blip.Color = BlipColor.White;
                            blip.Scale = pedConfig.Animal.IsSmall ? 0.7f : 1;
                            blip.Name = "Animal";
                            break;
                    }
                }
                else
                {

                    var blip = pedConfig.ped.AttachedBlip;
                    // A ped carrying more than one blip loses all of them, and the next tick adds
                    // a single fresh one.
                    if (pedConfig.ped.AttachedBlips.Count() > 1)
                    {
                        foreach (Blip dblip in pedConfig.ped.AttachedBlips)
                        {
                            dblip.Delete();
                        }
                    }

                    switch (pedConfig.pedType)
                    {
                        case Z_type.Bodyguard:
                            // Restyling runs only when the colour is not blue yet. This covers a
                            // recruited survivor or adopted animal that still carries its earlier
                            // white blip.
                            if (blip != null && blip.Color != BlipColor.Blue)
                            {
                                blip.Sprite = BlipSprite.Standard;
                                blip.Color = BlipColor.Blue;
                                blip.Scale = 0.7f;
                                if (bodyguards.Count > 0 && blip != null)
                                {
                                    foreach (var bg in bodyguards)
                                    {
                                        if (bg.ped != null)
                                        {
                                            if (bg.ped.IsAlive && bg.ped == pedConfig.ped)
                                            {
                                                blip.Name = bg.Name;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case Z_type.Survivor:
                            if (pedConfig.ped.IsInGroup)
                            {
                                // The band leader gets the leader sprite once, and any survivor
                                // fighting the player is recoloured once to colour 83.
                                if (pedConfig.ped.AttachedBlip != null && pedConfig.ped.PedGroup.Leader == pedConfig.ped && pedConfig.ped.AttachedBlip.Sprite != (BlipSprite)364)
                                {
                                    pedConfig.ped.AttachedBlip.Sprite = (BlipSprite)364;
                                    pedConfig.ped.AttachedBlip.Color = BlipColor.White;
                                    pedConfig.ped.AttachedBlip.Name = "Survivor leader";
                                }
                            }
                            if (pedConfig.ped != null && pedConfig.ped.AttachedBlip != null)
                            {
                                if (pedConfig.ped.IsInCombatAgainst(DracarysModHelper.player))
                                {
                                    if (pedConfig.ped.AttachedBlip.Color != (BlipColor)83)
                                    {
                                        pedConfig.ped.AttachedBlip.Color = (BlipColor)83;
                                    }
                                }
                            }

                            break;

                        case Z_type.CargobobDriver:

                            blip.Delete();

                            break;

                        case Z_type.Animal:
                            if (pedConfig.ped.IsInCombatAgainst(DracarysModHelper.player))
                            {
                                if (pedConfig.ped.AttachedBlip.Color != BlipColor.Red)
                                {
                                    pedConfig.ped.AttachedBlip.Color = BlipColor.Red;
                                }
                            }
                            break;
                    }
                }
            }
            else
            {
                // An unlooted body gets a blip if it has none, then switches once to the body
                // sprite at scale 1; the sprite check stops this from repeating each tick.
                // Bodyguard, survivor and animal bodies get a type name, and other types keep
                // whatever name the blip already had.
                if (!pedConfig.isLooted)
                {
                    if (pedConfig.ped.AttachedBlip == null && pedConfig.ped.AttachedBlips.Count() == 0)
                    {
                        Blip myBlip = pedConfig.ped.AddBlip();
                        myBlip.Name = "Dead";
                    }
                    if (pedConfig.ped.AttachedBlip != null && pedConfig.ped.AttachedBlip.Sprite != (BlipSprite)274)
                    {
                        pedConfig.ped.AttachedBlip.Scale = 1;
                        pedConfig.ped.AttachedBlip.Sprite = (BlipSprite)274;
                        switch (pedConfig.pedType)
                        {
                            case Z_type.Bodyguard:
                                pedConfig.ped.AttachedBlip.Name = "Dead Bodyguard";
                                break;
                            case Z_type.Survivor:
                                pedConfig.ped.AttachedBlip.Name = "Dead Survivor";
                                break;
                            case Z_type.Animal:
                                pedConfig.ped.AttachedBlip.Name = "Dead Animal";
                                break;
                            default:
                                break;
                        }


                    }
                }
                else
                {
                    // Once the body is looted, its marker is removed.
                    if (pedConfig.ped.AttachedBlip != null)
                    {
                        pedConfig.ped.AttachedBlip.Delete();

                    }
                }

            }
        }
    }
}
