/*
 * Turns engine-dead cars into map-marked broken vehicles that the player can repair with a kit or
 * dismantle for loot, and from time to time spawns new ones out of view. Each tick, OnTick first
 * waits for a loaded, living player and seeds RandomBrokenVehicles once. After that it rescans
 * every world vehicle to keep the static list and blips in step, calls SpawnRandomCars, and
 * advances one step of the RepairSteps state machine. Spawned cars are not added to the list
 * directly; the next scan picks them up because their engine health is zero. A repair walks the
 * player to the hood, turns them, and restores the engine only after a timed animation.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Font = GTA.UI.Font;

public class RandomVehicles : Script
{
    /// <summary>
    /// Overwritten with the player's position each time a spawn goes through.
    /// </summary>
    Vector3 LastPlayerPos;
    /// <summary>
    /// Game time in milliseconds of the last spawn. SpawnRandomCars waits until this is more than
    /// 180000 ms old, so the first spawn comes three minutes after the script is built.
    /// </summary>
    public int LastVehicleSpawnTime = Game.GameTime;
    /// <summary>
    /// Set when the repair animation starts; the Repairing step compares elapsed game time against
    /// RepairTimeOut.
    /// </summary>
    public int RepairStartTime = Game.GameTime;

    Random rng = new Random();

    /// <summary>
    /// Static list of tracked broken cars, shared by the scan, the repair prompt and the spawner;
    /// its size gates the three-car spawn cap.
    /// </summary>
    public static List<Vehicle> RandomBrokenVehicles = new List<Vehicle>();
    public static List<Vehicle> vehiclesToDelete = new List<Vehicle>();

    private float RandomVehSpawnMinDistance = 80f; // Distance min pour faire apparaître un véhicule aléatoire depuis le joueur
    private float RandomVehSpawnMaxDistance = 90f; // Distance max
    public Vehicle VehicleToRepair = null; // Véhicule en cours de réparation
    /// <summary>
    /// Point half a unit in front of the hood's hit point. The player is slid here and must stay
    /// within 0.5 units of it while turning.
    /// </summary>
    private Vector3 positionToRepair;

    /// <summary>
    /// True when the backpack holds at least one repair kit; checked both for the prompt text and
    /// before starting the walk.
    /// </summary>
    private bool haveKit => JsonDatas.ZombiModDatas.Player.Backpack.Items["Vehicle repair kit"].Count > 0;

    /// <summary>
    /// Steps mostly advance in declaration order, one transition per tick. None and CanRepair share
    /// the proximity check, and each abort returns to None.
    /// </summary>
    private enum RepairSteps
    {
        None,
        CanRepair,
        StartGotTo,
        GoingTo,
        StartTurningToVeh,
        TurningToVeh,
        StartRepairing,
        Repairing,
        Finished,
    }

    private RepairSteps RepairingSteps = RepairSteps.None;
    public static Vector3 v0 = Vector3.Zero;
    public static Vector3 v1 = new Vector3(1, 1, 1);
    WeaponHash SavedWeapon;
    /// <summary>
    /// Length of the repair in milliseconds, used both as the animation duration and as the time
    /// after which the repair counts as done.
    /// </summary>
    int RepairTimeOut = 5000;

    /// <summary>
    /// Set once the player ped is usable, so InitVehicles runs a single time.
    /// </summary>
    bool Initialised = false;
    public RandomVehicles()
    {
        Tick += OnTick;
    }

    private void OnTick(object sender, EventArgs e)
    {
        if(!Initialised)
        {
            // Seeding waits until the player ped exists, is alive, and its model is valid and
            // loaded; until then each tick does nothing else.
            if(Game.Player.Character.Exists() && Game.Player.Character.IsAlive && Game.Player.Character.Model.IsValid && Game.Player.Character.Model.IsLoaded)
            {
                InitVehicles();
                Initialised = true;
            }
        }
        else
        {
            // With zombies disabled nothing is scanned, spawned or advanced, and a repair in
            // progress stays on its current step.
            if (!Zombies.IsZombiesEnabled) return;

            foreach (Vehicle v in World.GetAllVehicles())
            {
                // A vehicle counts as broken when its engine health is in (-3999, 0] and it is not
                // wrecked. Dismantled cars are set to -4000, so they fall outside this range and
                // are never re-added.
                if (v.EngineHealth <= 0 && v.EngineHealth > -3999 && !v.IsConsideredDestroyed)
                {
                    if (!RandomBrokenVehicles.Contains(v))
                    {
                        // An existing blip is reused and restyled the same way, so no second blip
                        // is added.
                        if(v.AttachedBlip == null)
                        {
                            Blip blip = v.AddBlip();
                            blip.Sprite = (BlipSprite)641;
                            blip.Name = "Broken vehicle";
                            blip.Color = BlipColor.White;
                            blip.SecondaryColor = System.Drawing.Color.White;
                        }
                        else
                        {
                            v.AttachedBlip.Sprite = (BlipSprite)641;
                            v.AttachedBlip.Name = "Broken vehicle";
                            v.AttachedBlip.Color = BlipColor.White;
                            v.AttachedBlip.SecondaryColor = System.Drawing.Color.White;
                        }
                        // Newly broken cars are made persistent and forced to health 0, with the
                        // hood open and full dirt as the broken look.
                        v.IsPersistent = true;
                        v.Doors[VehicleDoorIndex.Hood].Open(false, false);
                        v.EngineHealth = 0;
                        v.DirtLevel = 15;
                        RandomBrokenVehicles.Add(v);
                    }
                }
                else
                {
                    // A tracked car whose engine has recovered, or that is wrecked or below -3999,
                    // loses its blip and leaves the list.
                    if (RandomBrokenVehicles.Contains(v))
                    {
                        if (v.AttachedBlip != null)
                        {
                            v.AttachedBlip?.Delete();
                        }

                        RandomBrokenVehicles.Remove(v);
                    }
                }
            }

            // Drops at most one stale entry per tick: null, wrecked, or at -4000 or below. When
            // none matches, FirstOrDefault returns null and nothing is removed.
            RandomBrokenVehicles.Remove(RandomBrokenVehicles.FirstOrDefault((v) => (v == null || v.IsConsideredDestroyed) || v.EngineHealth <= -4000));
            SpawnRandomCars();

            switch (RepairingSteps)
            {
                case RepairSteps.None:
                case RepairSteps.CanRepair:
                    // VEHI Reparation rule 
                    foreach (Vehicle vehicle in RandomBrokenVehicles)
                    {
                        // Casts from 3 units ahead of the car back to its centre, so the hit point
                        // lies on the front of the body.
                        RaycastResult raycast = World.Raycast(vehicle.Position + (vehicle.ForwardVector * 3), vehicle.Position, IntersectFlags.MissionEntities);
                        if (raycast.HitEntity == vehicle)
                        {
                            // The interaction point is 0.5 units past the front surface, and the
                            // player must be within 1.25 units of it horizontally.
                            Vector3 posCapotte = raycast.HitPosition + (vehicle.ForwardVector * 0.5f);
                            bool close = DracarysModHelper.player.Position.DistanceTo2D(posCapotte) < 1.25f;
                            // Each car whose ray hits resets the step, and the loop stops at the
                            // first close one, so that car becomes VehicleToRepair.
                            RepairingSteps = close ? RepairSteps.CanRepair : RepairSteps.None;
                            if (close)
                            {
                                VehicleToRepair = vehicle;
                                positionToRepair = posCapotte;
                                string repText = haveKit ? "Press  ~INPUT_CONTEXT~to repair vehicle engine" : "Vehicle repair kit required";
                                string dismText = $"Press  ~INPUT_SPECIAL_ABILITY_SECONDARY~to dismantle the vehicle";
                                DracarysModHelper.HelpTextThisFrame(posCapotte, repText + "\n" + dismText);
                                // Context starts the walk only with a kit; without one the prompt
                                // still shows but the key does nothing.
                                if (Game.IsControlJustPressed(GTA.Control.Context) && RepairingSteps == RepairSteps.CanRepair && haveKit)
                                {
                                    RepairingSteps = RepairSteps.StartGotTo;
                                }
                                else if (Game.IsControlJustPressed(GTA.Control.SpecialAbilitySecondary) && RepairingSteps == RepairSteps.CanRepair)
                                {
                                    // Dismantling drops the blip and the list entry and sets
                                    // health to -4000, so both the scan and the prune treat the
                                    // car as finished.
                                    vehicle.AttachedBlip?.Delete();
                                    RandomBrokenVehicles.Remove(vehicle);
                                    vehicle.EngineHealth = -4000;
                                    RepairingSteps = RepairSteps.None;
                                    string text = "";
                                    foreach (var kvp in JsonDatas.ZombiModDatas.Player.Backpack.Items)
                                    {
                                        if (!kvp.Value.Description.Contains("broken vehicles")) continue;
                                        // Next(0, 2) returns 0 or 1, so each item whose
                                        // description mentions broken vehicles is given with a
                                        // one-in-two chance. For example, three such items yield
                                        // between zero and three units.
                                        if (rng.Next(0, 2) == 1)
                                        {
                                            JsonDatas.AddRemoveLoot(kvp.Key, 1, true);
                                            text += kvp.Key + " : 1\n";
                                        }
                                    }
                                    // The notice appears only when at least one item was given.
                                    if(text != "") DracarysModHelper.Notify(text, false);
                                }
                                // Leaving the loop here matters after the Remove in the dismantle
                                // branch, because continuing to enumerate a modified List throws
                                // InvalidOperationException.
                                break;
                            }
                        }

                        // Far cars lose persistence so the game may clear them; they stay in the
                        // list until the scan or the prune drops them.
                        if (vehicle.Position.DistanceTo(DracarysModHelper.player.Position) > 200)
                        {
                            vehicle.IsPersistent = false;
                        }

                        // Cars that no longer exist are collected in the static vehiclesToDelete
                        // list.
                        if (!vehicle.Exists())
                        {
                            vehiclesToDelete.Add(vehicle);
                        }
                    }
                    break;

                case RepairSteps.StartGotTo:
                    // SlideTo moves the ped toward the interaction point; the next step polls the
                    // distance each tick.
                    DracarysModHelper.player.Task.SlideTo(positionToRepair, 0);
                    RepairingSteps = RepairSteps.GoingTo;
                    break;
                case RepairSteps.GoingTo:
                    // Any movement input cancels the walk and returns to None without using the
                    // kit.
                    if (Game.IsControlPressed(GTA.Control.MoveUpOnly) || Game.IsControlPressed(GTA.Control.MoveDownOnly) || Game.IsControlPressed(GTA.Control.MoveLeftOnly) || Game.IsControlPressed(GTA.Control.MoveRightOnly))
                    {
                        Game.Player.Character.Task.ClearAll();
                        RepairingSteps = RepairSteps.None;
                    }
                    else if (DracarysModHelper.player.Position.DistanceTo2D(positionToRepair) <= 0.5f)
                    {
                        RepairingSteps = RepairSteps.StartTurningToVeh;
                    }
                    break;

                case RepairSteps.StartTurningToVeh:
                    DracarysModHelper.player.Task.TurnTo(VehicleToRepair);
                    RepairingSteps = RepairSteps.TurningToVeh;
                    break;

                case RepairSteps.TurningToVeh:
                    // If the player drifts more than 0.5 away while turning, the walk starts
                    // again, and the angle is not tested this tick.
                    if (DracarysModHelper.player.Position.DistanceTo2D(positionToRepair) > 0.5f)
                    {
                        RepairingSteps = RepairSteps.StartGotTo;
                        break;
                    }
                    // Direction from the player to the car's centre, in the horizontal plane only.
                    Vector2 directionToCapot = (Vector2)(VehicleToRepair.Position - DracarysModHelper.player.Position);
                    directionToCapot.Normalize();

                    Vector3 forwardDirection = DracarysModHelper.player.ForwardVector;
                    forwardDirection.Normalize();

                    float cosAngle = Vector2.Dot((Vector2)forwardDirection, directionToCapot);
                    // Math.Min clamps rounding that could push the dot above 1 and make Acos
                    // return NaN. The result is in degrees: a dot of 0.99 gives about 8.1° and
                    // keeps turning, while 0.995 gives about 5.7° and passes.
                    float angle = (float)(Math.Acos(Math.Min(1f, cosAngle)) * (180.0 / Math.PI));

                    if (angle <= 8)
                    {
                        DracarysModHelper.player.Task.ClearAll();
                        // The ped is frozen for the animation; both the abort in Repairing and the
                        // Finished step unfreeze it.
                        DracarysModHelper.player.IsPositionFrozen = true;
                        RepairingSteps = RepairSteps.StartRepairing;
                    }
                    break;

                case RepairSteps.StartRepairing:
                    Function.Call(Hash.REQUEST_ANIM_DICT, "mini@repair");
                    // The current weapon is saved and the ped disarmed for the animation; both
                    // later exits re-equip SavedWeapon.
                    SavedWeapon = (WeaponHash)DracarysModHelper.player.Weapons.Current;
                    Function.Call(Hash.SET_CURRENT_PED_WEAPON, DracarysModHelper.player, WeaponHash.Unarmed, true);

                    // The animation runs for RepairTimeOut ms and can be cancelled by movement,
                    // which the next step detects.
                    DracarysModHelper.player.Task.PlayAnimation("mini@repair", "fixing_a_player", 3.0f, -3.0f, RepairTimeOut, AnimationFlags.CancelableWithMovement, 0);
                    RepairStartTime = Game.GameTime;
                    RepairingSteps = RepairSteps.Repairing;
                    break;

                case RepairSteps.Repairing:
                    // Finishing needs more than 5000 ms since the animation started; for example,
                    // a start at 10000 moves to Finished on the tick at 15001.
                    if (Game.GameTime - RepairStartTime > RepairTimeOut)
                    {
                        RepairingSteps = RepairSteps.Finished;
                    }
                    else
                    {
                        // If the animation stops before the time is up, the repair is abandoned:
                        // no kit is taken and the engine stays broken.
                        if (!DracarysModHelper.IsPlayingAnim(DracarysModHelper.player, "mini@repair", "fixing_a_player"))
                        {
                            DracarysModHelper.player.IsPositionFrozen = false;
                            RepairingSteps = RepairSteps.None;
                            Function.Call(Hash.SET_CURRENT_PED_WEAPON, DracarysModHelper.player, SavedWeapon, true);
                        }
                    }

                    break;

                case RepairSteps.Finished:
                    // Full engine health keeps the next scan from treating the car as broken, and
                    // it is also removed from the list directly here.
                    VehicleToRepair.EngineHealth = 1000.0f;
                    VehicleToRepair.Doors[VehicleDoorIndex.Hood].Close(false);
                    // AddRemoveLoot is called for one kit with false, the opposite flag to the one
                    // used for dismantle loot.
                    JsonDatas.AddRemoveLoot("Vehicle repair kit", 1, false);
                    VehicleToRepair.AttachedBlip?.Delete();
                    RandomBrokenVehicles.Remove(VehicleToRepair);
                    RepairingSteps = RepairSteps.None;
                    DracarysModHelper.player.IsPositionFrozen = false;
                    Function.Call(Hash.SET_CURRENT_PED_WEAPON, DracarysModHelper.player, SavedWeapon, true);
                    break;
            }

        }
    }

    /// <summary>
    /// Spawns at most one broken car per call, only when the last spawn is over three minutes old
    /// and fewer than three cars are tracked.
    /// </summary>
    private void SpawnRandomCars()
    {
        if (Game.GameTime - LastVehicleSpawnTime > 180000 && Zombies.IsZombiesEnabled && RandomBrokenVehicles.Count < 3)
        {
            // Calculer un point aléatoire autour du joueur
            double angle = rng.NextDouble() * Math.PI * 2;
            // Example: a random value of 0.5 gives 80 + 0.5 × 10 = 85 units.
            // GetNextPositionOnStreet then moves the ring point onto a street, so the final spot
            // may be nearer or farther.
            float distance = RandomVehSpawnMinDistance + (float)rng.NextDouble() * (RandomVehSpawnMaxDistance - RandomVehSpawnMinDistance);
            Vector3 offset = new Vector3((float)Math.Cos(angle) * distance, (float)Math.Sin(angle) * distance, 0);
            Vector3 targetPosition = DracarysModHelper.player.Position + offset;
            Vector3 randomSpawnPoint = World.GetNextPositionOnStreet(targetPosition);

            // The dot of the camera direction with the unit vector to the spot is the cosine of
            // the angle between them; below 0.5 means more than 60° off the view axis.
            Vector3 vectorToSpawnPoint = (randomSpawnPoint - GameplayCamera.Position).Normalized;
            float dotProduct = Vector3.Dot(GameplayCamera.Direction, vectorToSpawnPoint);

            // A rejected spot does not reset the timer, so the next tick tries a new random point
            // right away.
            if (dotProduct < 0.5f)
            {
                LastVehicleSpawnTime = Game.GameTime;
                LastPlayerPos = DracarysModHelper.player.Position;
                Vehicle[] nearbyVehicles = World.GetNearbyVehicles(randomSpawnPoint, 5f);
                if (nearbyVehicles.Length != 0)
                {
                    foreach (Vehicle item in nearbyVehicles)
                    {
                        // Only tracked broken cars within 5 units are deleted (and dropped from
                        // the list), so the new car does not overlap them; other persistent cars,
                        // such as the player's saved ones, are left alone.
                        if (item.IsPersistent && RandomBrokenVehicles.Remove(item))
                        {
                            item.Delete();
                        }
                    }
                }
                // The car is not added to RandomBrokenVehicles here; with engine health 0 it is
                // picked up, blip and all, by the next tick's scan.
                Vehicle vehicle = World.CreateVehicle(RandomVehicleModel(), randomSpawnPoint);
                if (vehicle != null)
                {
                    // Random heading from -180 up to 179 degrees.
                    vehicle.Rotation = new Vector3(0, 0, new Random().Next(-180, 180));
                    vehicle.IsPersistent = true;
                    vehicle.Doors[VehicleDoorIndex.Hood].Open(false, false);
                    vehicle.EngineHealth = 0;
                    vehicle.DirtLevel = 15;
                }
            }
        }
    }

    /// <summary>
    /// Seeds the list with every existing vehicle whose engine health is 0 or below, adding no
    /// blips. Because they are already tracked, the scan does not restyle them, though it removes
    /// any outside its range.
    /// </summary>
    void InitVehicles()
    {
        foreach(Vehicle veh in World.GetAllVehicles())
        {
            if (veh.EngineHealth > 0) continue;
            RandomBrokenVehicles.Add(veh);
        }
    }

    /// <summary>
    /// Picks a model uniformly by index; entries listed twice, such as PCJ and Asterope, are twice
    /// as likely.
    /// </summary>
    VehicleHash RandomVehicleModel()
    {
        List<VehicleHash> hashList = new List<VehicleHash>
        {
            VehicleHash.Asbo,
            VehicleHash.Blista,
            VehicleHash.Club,
            VehicleHash.Dilettante,
            VehicleHash.Issi2,
            VehicleHash.Prairie,
            VehicleHash.CogCabrio,
            VehicleHash.F620,
            VehicleHash.Felon,
            VehicleHash.Felon2,
            VehicleHash.Jackal,
            VehicleHash.Oracle,
            VehicleHash.Oracle2,
            VehicleHash.Sentinel,
            VehicleHash.Previon,
            VehicleHash.Zion,
            VehicleHash.Akuma,
            VehicleHash.Bagger,
            VehicleHash.Esskey,
            VehicleHash.FCR2,
            VehicleHash.Nemesis,
            VehicleHash.PCJ,
            VehicleHash.Buccaneer,
            VehicleHash.Gauntlet,
            VehicleHash.Tampa,
            VehicleHash.Vigero,
            VehicleHash.Baller,
            VehicleHash.Baller2,
            VehicleHash.Cavalcade,
            VehicleHash.Cavalcade2,
            (VehicleHash)0xC29F8F4E,
            VehicleHash.Dubsta,
            VehicleHash.FQ2,
            VehicleHash.Gresley,
            VehicleHash.Habanero,
            VehicleHash.Landstalker,
            VehicleHash.Mesa,
            VehicleHash.Radi,
            VehicleHash.Rocoto,
            VehicleHash.Seminole,
            VehicleHash.Serrano,
            VehicleHash.Asea,
            VehicleHash.Asterope,
            VehicleHash.Fugitive,
            VehicleHash.Intruder,
            VehicleHash.Premier,
            VehicleHash.Regina,
            VehicleHash.Surge,
            VehicleHash.Washington,
            VehicleHash.Alpha,
            VehicleHash.Feltzer2,
            VehicleHash.Fusilade,
            VehicleHash.Kuruma,
            VehicleHash.Massacro,
            VehicleHash.Penumbra,
            VehicleHash.Penumbra2,
            VehicleHash.Schafter2,
            VehicleHash.Sultan,
            VehicleHash.Sultan2,
            VehicleHash.Sultan3,
            VehicleHash.SultanRS,
            VehicleHash.Voltic,
            VehicleHash.Burrito,
            VehicleHash.Burrito2,
            VehicleHash.Burrito3,
            VehicleHash.Burrito4,
            VehicleHash.Minivan2,
            VehicleHash.Boxville2,
            VehicleHash.Boxville3,
            VehicleHash.Boxville4,
            VehicleHash.Boxville,
            VehicleHash.Tornado,
            (VehicleHash)0xE80F67EE,
            VehicleHash.Dominator,
            VehicleHash.Speedo,
            (VehicleHash)0x76BC2267,
            VehicleHash.Mesa3,
            VehicleHash.Komoda,
            VehicleHash.Asterope,
            (VehicleHash)0xD3D366B1,
            VehicleHash.Buffalo,
            VehicleHash.Kalahari,
            (VehicleHash)0xC600F136,
            VehicleHash.Dubsta2,
            (VehicleHash)0xF55D2F7A,
            VehicleHash.Journey,
            VehicleHash.FCR,
            VehicleHash.Buffalo2,
            VehicleHash.BF400,
            VehicleHash.Brioso,
            VehicleHash.Gauntlet4,
            VehicleHash.Manchez2,
            VehicleHash.Tornado4,
            VehicleHash.Deathbike,
            VehicleHash.PCJ,
            VehicleHash.Bati2,
            VehicleHash.Double,
            VehicleHash.Tornado3,
            VehicleHash.Faggio,
            VehicleHash.Avarus,
            VehicleHash.Sanchez,
            VehicleHash.Vortex,
            (VehicleHash)0xA42FC3A5,
            VehicleHash.Enduro
        };

        // The upper bound of Next is exclusive, so every index from 0 to Count - 1 can be chosen.
        int RandomIndex = new Random().Next(0, hashList.Count);
        return hashList[RandomIndex];    
    }
}
