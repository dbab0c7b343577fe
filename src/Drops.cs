using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using static DracarysModHelper;


public class Drops : Script
{
    public Drop drop = new Drop();
    public Prop LastDropProp = null;
    public Vector3 currentFlarePos = Vector3.Zero;
    public int LastDropTime = 0;
    public int LastExplosionCheckTime = Game.GameTime;

    //[Loot (name), % to have 1 static iteration]
    private readonly Dictionary<string, int> dropLoots = new Dictionary<string, int>()
    {
        {"Electronic", 20 },
        {"Paint", 20 },
        {"Water", 40 },
        {"Armor", 30 },
        {"Bandage", 35 },
        {"Battery", 15 },
        {"Vehicle repair kit", 15 },
        {"Silencer", 10 },
        {"Wall", 10 },
        {"Door", 10 },
        {"Floor", 10 },
        {"Tent", 5 },
        {"Workbench", 5 }
    };

    public Drops()
    {

        // Find existing cargobobs in the world, and remove them.
        // This is because a player can load the game while a cargobob mission is running
        // This is for when this script is reseted by the Reset Mod in F9
        foreach (Vehicle veh in World.GetAllVehicles())
        {
            if (veh == null)
                continue;

            if (veh.Model == (int)VehicleHash.Cargobob)
            {
                veh.GetPedOnSeat(VehicleSeat.Driver)?.Delete();
                veh.Delete();
            }
        }

        Tick += OnTick;
    }

    private void OnTick(object sender, EventArgs e)
    {
        // Check if an area needs to spawn a cargobob
        if (Game.GameTime - LastExplosionCheckTime > 200)
        {
            if (Zombies.IsZombiesEnabled && DracarysModHelper.IsExplosionInSphere(DracarysModHelper.player.Position, 50f))
            {
                currentFlarePos = FindExplosionInSphere(DracarysModHelper.player.Position, 22, 50f, 1.5f, false);
                // Vector3.Zero means no matching explosion was found, so a flare exactly at the
                // world origin would be ignored.
                if (currentFlarePos != Vector3.Zero)
                {
                    // A new drop needs either five minutes (300000 ms) since the last helicopter
                    // left, or a flare more than 50 m from the previous drop point; this stops one
                    // flare from calling helicopters over and over.
                    if (Game.GameTime - LastDropTime > 300000 || currentFlarePos.DistanceTo(drop.AreaToNotCheck) > 50f)
                    {
                        // Only one helicopter at a time: a flare seen while a drop is running is
                        // ignored, not queued.
                        if (drop.phase == DropPhase.None)
                        {
                            drop.phase = DropPhase.Start;
                            drop.destinationPosition = currentFlarePos;
                            drop.AreaToNotCheck = currentFlarePos;
                        }

                    }
                }
            }
            LastExplosionCheckTime = Game.GameTime;
        }

        // Managing the drop
        switch (drop.phase)
        {
            // Anything left over from an earlier drop is deleted before a new helicopter and crate
            // are made.
            case DropPhase.Start: //spawn
                if (drop.vehicle != null)
                    drop.vehicle.Delete();

                if (drop.driver != null)
                    drop.driver.Delete();

                if (drop.prop != null)
                    drop.prop.Delete();


                // Create a vehicle at a random position around the player away.
                drop.spawnPosition = GetRandomSpawnPositionAroundPed(player, 80f, 90f, RandomPosType.Ground, false) + player.UpVector * 50;
                drop.vehicle = World.CreateVehicle(VehicleHash.Cargobob, drop.spawnPosition, rand.Next(-180, 180));
                drop.vehicle.HeliBladesSpeed = 60;
                drop.vehicle.DropCargobobHook(CargobobHook.Hook);
                drop.vehicle.IsPersistent = true;
                // Create a ped that will be the pilot the make that flying vehicle fly in the sky to destination.
                drop.driver = World.CreateRandomPed(drop.spawnPosition);
                drop.driver.BlockPermanentEvents = true;
                drop.driver.SetIntoVehicle(drop.vehicle, VehicleSeat.Driver);
                SimpleDriveTo(drop.driver, drop.vehicle, drop.destinationPosition, 20f);
                drop.driver.RelationshipGroup = RelationShips.CargobobDriverGroup;
                drop.phase = DropPhase.GoToDestination;

                // Create the crate for the cargobob to grab, and attach it to the cargobob's hook
                drop.prop = World.CreateProp("imp_prop_impexp_boxwood_01", drop.spawnPosition - player.UpVector * 2, true, true);
                drop.prop.IsPersistent = true;
                CargobobHookGrabEntity(drop.vehicle, drop.prop);
                break;


            // While the helicopter is still moving or more than 20 m (flat distance) from the
            // target, the grab is repeated every tick so the crate stays hooked during the flight.
            case DropPhase.GoToDestination: //attach
                // It counts as arrived only once it has slowed to 1.5 or less and is within 20 m,
                // so the crate is released at a hover and not dropped while flying. A helicopter
                // destroyed or a pilot killed on the way ends the drop, so a later flare is heard;
                // the next Start deletes what is left of it.
                if (drop.vehicle.IsDead || drop.driver.IsDead)
                {
                    drop.phase = DropPhase.None;
                }
                else if (drop.vehicle.Speed <= 1.5f && drop.vehicle.Position.DistanceTo2D(drop.destinationPosition) < 20f)
                {
                    CargobobHookReleaseEntity(drop.vehicle, drop.prop);
                    // After release the pilot is sent 300 m ahead at a higher speed so it leaves
                    // the area.
                    SimpleDriveTo(drop.driver, drop.vehicle, drop.vehicle.Position + drop.driver.ForwardVector * 300f, 60f);
                    drop.phase = DropPhase.Exit;

                }
                else
                {
                    CargobobHookGrabEntity(drop.vehicle, drop.prop);
                }

                break;

            case DropPhase.Exit: //release
                // The distance check reads drop.vehicle first, so the null tests after it do not
                // guard that access.
                if (drop.vehicle.Position.DistanceTo(player.Position) > 270f || drop.vehicle == null || drop.driver == null)
                {

                    if (drop.driver != null)
                        drop.driver.Delete();

                    if (drop.vehicle != null)
                        drop.vehicle.Delete();
                    // The five-minute cooldown starts when the helicopter is removed, not when it
                    // was called.
                    LastDropTime = Game.GameTime;
                    drop.phase = DropPhase.None;
                }
                else
                {

                    // This is to prevent the driver in the cargobob
                    // to leave that vehicle
                    // I dont want it but I'm not finding a method to blockpermantentevents
                    // and also without that, the driver won't leave the vehicle
                    // I also try to put blockpermantentevents at true
                    // but this is the only method I find working.
                    if (drop.driver.GetScriptTaskStatus(ScriptTaskNameHash.ExitVehicle) == ScriptTaskStatus.FinishedTask)
                        SimpleDriveTo(drop.driver, drop.vehicle, drop.vehicle.Position + drop.driver.ForwardVector * 300f, 60f);
                }

                break;
        }


        // Looting needs the player within 2 m and the crate not yet opened.
        if (drop.prop != null && !drop.isLooted)
        {
            if (player.Position.DistanceTo(drop.prop.Position) < 2)
            {
                HelpTextThisFrame(drop.prop.Position, "Press  ~INPUT_CONTEXT~to loot drop");
                if (Game.IsControlJustPressed(GTA.Control.Context))
                {
                    LastDropProp = drop.prop;
                    drop.isLooted = true;
                    // One random dealer weapon with 15 rounds is always given; the item rolls
                    // below come on top of it.
                    WeaponHash weapon = Events.DealerWeapons[rand.Next(0, Events.DealerWeapons.Count)];
                    player.Weapons.Give(weapon, 15, false, true);
                    string loot = Events.ConvertedToDisplay[weapon.ToString()] + "\n";

                    foreach (KeyValuePair<string, int> item in dropLoots)
                    {
                        // rand.Next(0, 101) gives 0 to 100, so a value of 20 succeeds on 20 of 101
                        // results, just under 20%.
                        if (rand.Next(0, 101) < item.Value)
                        {
                            // Each item that succeeds gives 1 to 3 units; the upper bound 4 is
                            // exclusive.
                            int amount = rand.Next(1, 4);
                            JsonDatas.AddRemoveLoot(item.Key, amount, true);
                            loot += item.Key + " : " + amount.ToString() + "\n";
                        }
                    }

                    Notify(loot, false);

                    // The crate is no longer persistent after looting, so the game can clean it
                    // up.
                    drop.prop.IsPersistent = false;
                }
            }
        }
        else
        {
            // Once the phase cycle spawns a new crate, drop.prop no longer equals LastDropProp, so
            // the looted flag clears and the new crate can be opened; the old crate stays looted
            // because it still matches.
            if (drop.isLooted && LastDropProp != drop.prop)
                drop.isLooted = false;
        }
    }

    public class Drop
    {
        public Vehicle vehicle { get; set; }
        public Ped driver { get; set; }
        public Prop prop { get; set; }
        public Vector3 spawnPosition { get; set; }
        public Vector3 destinationPosition { get; set; }
        public Vector3 AreaToNotCheck { get; set; }
        public DropPhase phase { get; set; } = DropPhase.None;
        public bool isLooted { get; set; } = false;
    }

    public enum DropPhase
    {
        None, Start, GoToDestination, Exit, Reset
    }


}
