using System;
using System.Drawing;
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Hunger, thirst and stamina (Abilities), the player's saved weapons (WeaponManager) and the drone
/// (Quadcopter: following, battery, light, weapon, its menu and its camera control).
/// </summary>
public class AbilitiesAndDroneTests
{
    static Ped Player => DracarysModHelper.player;
    static Z_Settings.Settings Settings => JsonDatas.ZombiModDatas.Settings;
    static JObject SavedFile => JObject.Parse(File.ReadAllText(JsonDatas.jsonPath));

    public AbilitiesAndDroneTests() => TestGame.Reset();

    /// <summary>A drone put in the save as the quadcopter table makes it, with full battery unless said.</summary>
    static Quadcopter PutDroneInSave(float battery = 100)
    {
        var drone = new Quadcopter { Battery = battery };
        JsonDatas.ZombiModDatas.Quadcopter = drone;
        JsonDatas.SaveJson();
        return drone;
    }

    /// <summary>Removes every ped but the player near it, so only the test's peds are around.</summary>
    static void ClearPedsAroundPlayer()
    {
        foreach (Ped ped in World.GetNearbyPeds(Player, 40f)) ped.Delete();
    }

    // ---- Abilities ----

    [Fact]
    public void HungerAndThirstFallOverTimeAndTheSavedLevelsFollow()
    {
        Abilities.Hunger.Value = 50;
        Abilities.Thirst.Value = 50;

        // Hunger falls every 46 s and thirst every 30 s; the levels are saved every 20 s.
        TestGame.Do("wait 70000");

        Assert.InRange(Abilities.Hunger.Value, 48, 49);
        Assert.InRange(Abilities.Thirst.Value, 47, 48);
        var saved = SavedFile["Player"];
        Assert.InRange((int)saved["Hunger"], 48, 49);
        Assert.InRange((int)saved["Thirst"], 47, 48);
    }

    [Theory]
    [InlineData(50f, 50f, 106, 61, 21)]   // half width, halfway between a quarter of the colour and the colour
    [InlineData(150f, 100f, 171, 98, 34)] // above 100: clamped, full width, full colour
    [InlineData(-20f, 0f, 42, 24, 8)]     // below 0: clamped, no width, a quarter of the colour
    public void TheHungerBarWidthAndColourFollowItsValue(float value, float shown, int r, int g, int b)
    {
        // Hunger and thirst stay still while off; the bars are still laid out every tick.
        Settings.EnableHungerThirst = false;
        Abilities.Hunger.Value = value;

        TestGame.Do("");

        var bar = Abilities.Hunger;
        Assert.Equal(shown, bar.Value);
        Assert.Equal(bar.MainRectBack.Size.Width * shown / 100, bar.MainRect.Size.Width, 3);
        Assert.Equal(Color.FromArgb(r, g, b), bar.MainRect.Color);
    }

    [Fact]
    public void EmptyStaminaBlocksJumpingUntilItIsBackAt30()
    {
        // A jump costs 5 stamina once.
        Abilities.Stamina.Value = 4;
        Player.IsJumping = true;
        TestGame.Do("hold Jump 100");
        Assert.Equal(0, Abilities.Stamina.Value);
        Assert.False(Game.IsControlPressed(GTA.Control.Jump));

        Player.IsJumping = false;
        Abilities.Stamina.Value = 29;
        TestGame.Do("hold Jump 100");
        Assert.False(Game.IsControlPressed(GTA.Control.Jump));

        Abilities.Stamina.Value = 30;
        TestGame.Do("");
        TestGame.Do("hold Jump 100");
        Assert.True(Game.IsControlPressed(GTA.Control.Jump));
    }

    [Fact]
    public void SprintingDrainsStaminaFasterWhenHungerAndThirstAreLow()
    {
        Player.IsSprinting = true;
        Player.Velocity = new Vector3(0, 6, 0);

        Abilities.Hunger.Value = Abilities.Thirst.Value = 100;
        Abilities.Stamina.Value = 100;
        TestGame.Do("wait 3000");
        float wellFedLoss = 100 - Abilities.Stamina.Value;

        Abilities.Hunger.Value = Abilities.Thirst.Value = 10;
        Abilities.Stamina.Value = 100;
        TestGame.Do("wait 3000");
        float hungryLoss = 100 - Abilities.Stamina.Value;

        // One point every 600 ms when full, every 150 ms at 20 of 200.
        Assert.InRange(wellFedLoss, 4, 6);
        Assert.InRange(hungryLoss, 16, 20);
    }

    [Fact]
    public void EmptyHungerTakesOneHealthEveryThreeSeconds()
    {
        Player.Health = 150;
        Abilities.Hunger.Value = 0;

        // The first point goes at once.
        TestGame.Do("");
        Assert.Equal(149, Player.Health);
        TestGame.Do("wait 2900");
        Assert.Equal(149, Player.Health);
        TestGame.Do("wait 200");
        Assert.Equal(148, Player.Health);

        Player.IsInvincible = true;
        TestGame.Do("wait 3100");
        Player.IsInvincible = false;
        Assert.Equal(148, Player.Health);
    }

    [Fact]
    public void TurningHungerAndThirstOffInModSettingsStopsThemAndMovesStaminaToTheBottom()
    {
        PointF bottomSlot = Abilities.Hunger.BackgroundRec.Position;
        Abilities.Hunger.Value = 50;

        TestGame.OpenMenu("Mod Settings", "Enable hunger and thirst");
        TestGame.Do("wait 50000");

        Assert.False(Settings.EnableHungerThirst);
        Assert.False((bool)SavedFile["Settings"]["EnableHungerThirst"]);
        Assert.Equal(50, Abilities.Hunger.Value);
        Assert.Equal(bottomSlot, Abilities.Stamina.BackgroundRec.Position);
    }

    [Fact]
    public void TurningStaminaOffInModSettingsLiftsTheJumpBlock()
    {
        Abilities.Stamina.Value = 0;
        TestGame.Do("");
        Assert.True(Abilities.BlockJump);

        TestGame.OpenMenu("Mod Settings", "Enable stamina");

        Assert.False(Settings.EnableStamina);
        Assert.False(Abilities.BlockJump);
        TestGame.Do("hold Jump 100");
        Assert.True(Game.IsControlPressed(GTA.Control.Jump));
    }

    // ---- Weapons ----

    [Fact]
    public void WeaponsAreSavedByCategoryAndGivenBackAfterAModelChange()
    {
        Player.Weapons.Give(WeaponHash.Pistol, 40, true, true);
        TestGame.Do("");

        Assert.Equal(40, JsonDatas.ZombiModDatas.Weapons.Pistol["Pistol"].Ammo);
        Assert.NotNull(SavedFile["Weapons"]["Pistol"]["Pistol"]);

        // Player appearance > Outfits > another outfit with another model.
        PlayerJson.playerDatas.Outfits["Weapons test"] = new DracarysModHelper.Outfit { Model = new Model("player_two").ToString() };
        TestGame.OpenMenu("Player appearance", "Outfits", "Weapons test");
        TestGame.Do("wait 500");

        Assert.Equal(new Model("player_two"), Player.Model);
        Assert.True(Player.Weapons.HasWeapon(WeaponHash.Pistol));
        Assert.Equal(40, Player.Weapons[WeaponHash.Pistol].Ammo);
    }

    [Fact]
    public void ReloadFromJsonGivesTheSavedWeaponsBack()
    {
        Player.Weapons.Give(WeaponHash.Pistol, 40, true, true);
        TestGame.Do("");
        JObject file = SavedFile;
        file["Weapons"]["Pistol"]["Pistol"]["Ammo"] = 77;
        File.WriteAllText(JsonDatas.jsonPath, file.ToString());

        TestGame.OpenMenu("Mod Settings", "Reload from json");

        Assert.Equal(77, Player.Weapons[WeaponHash.Pistol].Ammo);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RoundsFiredWearTheWeaponInHandUntilItBreaksOnlyWithDurabilitiesOn(bool on)
    {
        Settings.EnableWeaponsDurabilities = on;
        Player.Weapons.Give(WeaponHash.Pistol, 40, true, true);
        Player.Weapons.Give(WeaponHash.CombatPistol, 40, false, true);
        TestGame.Do("");
        var pistol = JsonDatas.ZombiModDatas.Weapons.Pistol["Pistol"];
        pistol.Durability = 50;
        JsonDatas.SaveJson();

        // Three rounds fired, 5 each; the combat pistol shares the ammo. Then a pickup.
        Player.Weapons[WeaponHash.Pistol].Ammo -= 3;
        Player.Weapons[WeaponHash.CombatPistol].Ammo -= 3;
        TestGame.Do("");
        Player.Weapons[WeaponHash.Pistol].Ammo += 20;
        TestGame.Do("");
        Assert.Equal(on ? 35 : 50, (float)SavedFile["Weapons"]["Pistol"]["Pistol"]["Durability"]);
        Assert.Equal(100, JsonDatas.ZombiModDatas.Weapons.Pistol["CombatPistol"].Durability);

        pistol.Durability = 3;
        Player.Weapons[WeaponHash.Pistol].Ammo -= 2;
        TestGame.Do("");
        Assert.Equal(!on, Player.Weapons.HasWeapon(WeaponHash.Pistol));
        Assert.Equal(!on, SavedFile.SelectToken("Weapons.Pistol.Pistol") != null);
    }

    [Fact]
    public void AWornOutSuppressorOrFlashlightComesOffTheWeapon()
    {
        Player.Weapons.Give(WeaponHash.Pistol, 40, true, true);
        var components = Player.Weapons[WeaponHash.Pistol].Components;
        // The pistol's suppressor and flashlight in the gunsmith catalogue.
        components[(WeaponComponentHash)1709866683].Active = components[(WeaponComponentHash)899381934].Active = true;
        TestGame.Do("");
        var pistol = JsonDatas.ZombiModDatas.Weapons.Pistol["Pistol"];
        pistol.Silencer = 7;
        pistol.Flashlight = 0.06f;

        // 5 per round, the lit flashlight 0.05 per second.
        GTA.Host.FlashLightOn = true;
        Player.Weapons[WeaponHash.Pistol].Ammo -= 1;
        TestGame.Do("wait 1000");
        Assert.Equal(2, components.Count(c => c.Active));
        Player.Weapons[WeaponHash.Pistol].Ammo -= 1;
        TestGame.Do("wait 500");
        GTA.Host.FlashLightOn = false;

        Assert.Equal(0, components.Count(c => c.Active));
        Assert.Empty(SavedFile["Weapons"]["Pistol"]["Pistol"]["Components"]);
    }

    // ---- Drone ----

    [Fact]
    public void AnEquippedDroneFollowsThePlayerAtItsOffsetAndDrainsItsBattery()
    {
        var drone = PutDroneInSave();

        TestGame.Do("wait 10000");

        Assert.NotNull(drone.Prop);
        Assert.True(drone.Prop.Position.DistanceTo(Player.GetOffsetPosition(drone.Offset)) < 0.1f);
        // 0.03 per second.
        Assert.InRange(drone.Battery, 99.65f, 99.75f);
        Assert.Equal(drone.BatteryPB.MainRectBack.Size.Width * drone.Battery / 100, drone.BatteryPB.MainRect.Size.Width, 2);
    }

    [Fact]
    public void AnEmptyBatteryStaysAtZeroAndIsSavedSo()
    {
        var drone = PutDroneInSave(0.01f);

        // The levels are saved every 20 s.
        TestGame.Do("wait 21000");

        Assert.Equal(0, drone.Battery);
        Assert.Null(drone.Prop);
        Assert.Equal(0, (float)SavedFile["Quadcopter"]["Battery"]);
    }

    [Theory]
    [InlineData("ZOMBIES", "a_m_y_stbla_01", true)]
    [InlineData("ENEMY_SURVIVORS", "a_m_y_stbla_01", true)]
    [InlineData("INFECTED_ANIMALS", "a_c_mtlion", true)]
    [InlineData("SURVIVORS", "a_m_y_stbla_01", false)]
    [InlineData("ANIMALS", "a_c_deer", false)]
    public void TheDroneShootsOnlyHostilePedsWithinRange(string group, string model, bool shot)
    {
        var drone = PutDroneInSave();
        drone.Weapon = new Quadcopter.QT_Weapon { ShootingEnabled = true, ShootingRange = 7 };
        TestGame.Do("wait 1000");
        ClearPedsAroundPlayer();
        var ped = World.CreatePed(new Model(model), Player.Position + new Vector3(0, 3, 0));
        ped.RelationshipGroup = group;
        var farZombie = World.CreatePed(new Model("a_m_y_stbla_01"), Player.Position + new Vector3(0, -10, 0));
        farZombie.RelationshipGroup = RelationShips.ZombieGroup;

        // The stun gun hits for 10 every 2 s and wears 0.05 per shot.
        TestGame.Do("wait 4500");

        Assert.Equal(shot ? 180 : 200, ped.Health);
        Assert.Equal(200, farZombie.Health);
        Assert.Equal(shot ? 99.9f : 100f, drone.Weapon.Durability, 3);
    }

    [Fact]
    public void TheDroneLightWearsWhileOn()
    {
        var drone = PutDroneInSave();
        drone.Light = new Quadcopter.QT_Light();

        TestGame.Do("wait 10000");
        drone.Light.Enabled = false;
        float afterOn = drone.Light.Durability;
        TestGame.Do("wait 5000");

        // 0.05 per second while on.
        Assert.InRange(afterOn, 99.5f, 99.6f);
        Assert.Equal(afterOn, drone.Light.Durability);
    }

    // ---- Drone menu ----

    [Fact]
    public void RechargeInTheQuadcopterMenuSpendsABatteryAndRefillsTo100()
    {
        var drone = PutDroneInSave(20);
        var batteries = JsonDatas.ZombiModDatas.Player.Backpack.Items["Battery"];
        batteries.Count = 2;

        TestGame.OpenMenu("Quadcopter", "Recharge");

        Assert.Equal(100, drone.Battery);
        Assert.Equal(1, batteries.Count);
        Assert.Equal(100, (float)SavedFile["Quadcopter"]["Battery"]);

        batteries.Count = 0;
        drone.Battery = 20;
        TestGame.Do("FrontendAccept");
        Assert.Equal(20, drone.Battery);
    }

    [Fact]
    public void UnequippingTheDroneInTheMenuPutsItAway()
    {
        var drone = PutDroneInSave();
        TestGame.Do("wait 500");
        Assert.NotNull(drone.Prop);

        TestGame.OpenMenu("Quadcopter", "Equip");
        TestGame.Do("");

        Assert.False(drone.Equiped);
        Assert.False((bool)SavedFile["Quadcopter"]["Equiped"]);
        Assert.Null(drone.Prop);
    }

    [Fact]
    public void AnEmptyDroneCannotBeEquipped()
    {
        var drone = PutDroneInSave(0);
        drone.Equiped = false;

        TestGame.OpenMenu("Quadcopter", "Equip");
        TestGame.Do("");

        Assert.False(Menu.EquipedQuadcopter.Checked);
        Assert.False(drone.Equiped);
    }

    [Theory]
    [InlineData("Light Settings", "Brightness", "Light", "Brightness", 1.5f)]
    [InlineData("Light Settings", "Radius", "Light", "Radius", 16f)]
    [InlineData("Weapon Settings", "Shooting range", "Weapon", "ShootingRange", 8f)]
    [InlineData("Offset", "Position X", "Offset", "X", 11f)]
    public void TheDroneSettingsMenusChangeTheSavedDrone(string submenu, string row, string part, string key, float expected)
    {
        var drone = PutDroneInSave();
        drone.Light = new Quadcopter.QT_Light { Brightness = 1, Radius = 15 };
        drone.Weapon = new Quadcopter.QT_Weapon { ShootingRange = 7 };

        TestGame.OpenMenu("Quadcopter", submenu);
        TestGame.Select(row);
        TestGame.Do("FrontendRight");

        Assert.Equal(expected, (float)SavedFile["Quadcopter"][part][key]);
    }

    // ---- Drone control ----

    [Fact]
    public void ControllingTheDroneFliesItWithTheMoveControlsThroughItsCamera()
    {
        var drone = PutDroneInSave();
        TestGame.Do("wait 500");

        TestGame.OpenMenu("Quadcopter", "Control");
        Assert.True(DroneCameraPhysics.droneActive);
        Assert.Equal(DroneCameraPhysics.droneCam, World.RenderingCamera);
        Assert.False(Game.Player.CanControlCharacter);

        TestGame.CloseMenus();
        Vector3 start = drone.Prop.Position;
        Vector3 forward = DroneCameraPhysics.droneCam.Direction;
        Vector3 playerAt = Player.Position;
        TestGame.Do("hold MoveUpOnly 2000");

        Assert.True(Vector3.Dot(drone.Prop.Position - start, forward) > 2);
        Assert.Equal(playerAt, Player.Position);
        Assert.True(DroneCameraPhysics.droneCam.Position.DistanceTo(drone.Prop.Position) < 0.2f);

        TestGame.OpenMenu("Quadcopter", "Control");
        Assert.False(DroneCameraPhysics.droneActive);
        Assert.Null(World.RenderingCamera);
        Assert.True(Game.Player.CanControlCharacter);
        Assert.False(Player.IsPositionFrozen);
    }
}
