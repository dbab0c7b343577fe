/*
 * Drives the player script through the test game: each test resets it, writes a known outfit list
 * into the saved player data, then opens menus and presses keys through TestGame and checks both
 * the live ped and the save. Outfit edits go through the same PlayerJson save object the script
 * reads, so a test can prepare state by assigning to it directly. Outfit switches and model
 * changes run over several frames, which is why the helpers and tests advance game time before
 * asserting.
 */
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using Newtonsoft.Json.Linq;
using Xunit;
using Zombimod;
using static DracarysModHelper;

public class PlayerTests
{
    /// <summary>
    /// Model identifiers in the text form that player.Model.ToString() returns; tests compare them
    /// as strings against the ped's model and the saved outfits.
    /// </summary>
    const string PlayerOne = "0x9B22DBAF", FreemodeMale = "0x705E61F2";
    /// <summary>
    /// Read through PlayerJson each time, so after TestGame.Reset it points at the current save
    /// object, and every assignment below changes the data the script itself reads.
    /// </summary>
    static PlayerDatas Saved => PlayerJson.playerDatas;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from a reset game.
    /// </summary>
    public PlayerTests() => TestGame.Reset();

    /// <summary>The save holds "Worn" (the player's present model, current) and the given outfits.</summary>
    static void SetOutfits(params (string Name, string Model)[] others)
    {
        // Clearing first makes the listed outfits the whole save, and insertion order makes "Worn"
        // the first key, which the delete test relies on when it compares Keys as a sequence. A
        // repeated name in others would make Add throw.
        Saved.Outfits.Clear();
        // Taking the ped's present model means wearing "Worn" needs no model change.
        Saved.Outfits.Add("Worn", new Outfit { Model = player.Model.ToString() });
        foreach (var (name, model) in others) Saved.Outfits.Add(name, new Outfit { Model = model });
        Saved.CurrentOutfitName = "Worn";
        // The menus are rebuilt on the new outfit, as after any outfit change.
        PlayerJson.ChangeState = PlayerJson.ChangeModelState.Changing;
        // 300 ms of game time lets the Changing state run to its end before the test touches a
        // menu.
        TestGame.Do("wait 300");
    }

    /// <summary>Presses left or right on the list row with that title.</summary>
    static void Change(string title, string direction)
    {
        // Selecting first puts the highlight on that row, so the direction press changes that
        // row's value and no other.
        TestGame.Select(title);
        TestGame.Do(direction);
    }

    /// <summary>
    /// Every path starts from the top "Player appearance" menu, so callers give only the submenus
    /// under it.
    /// </summary>
    static void OpenPlayerMenu(params string[] path) => TestGame.OpenMenu(path.Prepend("Player appearance").ToArray());

    /// <summary>Wears the outfit through the Outfits menu and lets the change finish.</summary>
    static void SwitchTo(string outfit)
    {
        OpenPlayerMenu("Outfits", outfit);
        // The wait lets the model swap finish, and closing the menus makes the next OpenPlayerMenu
        // start from the top.
        TestGame.Do("wait 300");
        TestGame.CloseMenus();
    }

    [Fact]
    public void AtStartThePlayerIsPutBackAsSavedAndTheStateIsAutosaved()
    {
        SetOutfits(("Camp", FreemodeMale));
        Saved.CurrentOutfitName = "Camp";
        Saved.CurrentVehicle = "";
        Saved.Position = new PlayerDatas.PlayerPos { X = 100, Y = 200, Z = 31 };
        Saved.Heading = 90;
        Saved.Health = 150;
        Saved.Armor = 40;
        // A saved pistol with 30 rounds while the ped's weapons are emptied next, so HasWeapon
        // later passes only if the start restored them.
        JsonDatas.ZombiModDatas.Weapons.Pistol["Pistol"] = new WeaponData { Ammo = 30 };
        player.Weapons.RemoveAll();

        // The script runtime starts the PlayerJson script again.
        int index = TestGame.Host.Scripts.FindIndex(script => script is PlayerJson);
        // Replacing the instance in the host list, not adding another, keeps a single PlayerJson,
        // so the start-up restore runs once on the saved values above.
        TestGame.Host.Scripts[index] = new PlayerJson();
        TestGame.Do("wait 300");

        // The saved Z of 31 comes back as 30: the test holds the restored height one unit below
        // the saved value.
        Assert.Equal(new Vector3(100, 200, 30), player.Position);
        Assert.Equal(90, player.Heading);
        Assert.Equal(FreemodeMale, player.Model.ToString());
        Assert.Equal((150, 40), (player.Health, player.Armor));
        Assert.True(player.Weapons.HasWeapon(WeaponHash.Pistol));

        player.Position = new Vector3(7, 8, 0);
        // 30100 ms is just over thirty seconds, enough for one autosave to write the moved
        // position to the JSON file under its "Player" object.
        TestGame.Do("wait 30100");
        var file = JObject.Parse(File.ReadAllText(JsonDatas.jsonPath))["Player"];
        Assert.Equal(7f, (float)file["Position"]["X"]);
        Assert.Equal(8f, (float)file["Position"]["Y"]);
    }

    [Fact]
    public void SavingAnOutfitUnderATakenNameAddsACounterAndChoosingAnOutfitChangesTheModel()
    {
        SetOutfits(("Camp", FreemodeMale));
        string worn = player.Model.ToString();

        OpenPlayerMenu("Outfits");
        // The first save under the taken name "Camp" becomes "Camp_0" and the second "Camp_1": the
        // counter starts at 0 and steps past names already used, while the original "Camp" keeps
        // its model.
        TestGame.Choose("Save current");
        TestGame.Do("type Camp", "");
        TestGame.Choose("Save current");
        TestGame.Do("type Camp", "");

        Assert.Equal(FreemodeMale, Saved.Outfits["Camp"].Model);
        Assert.Equal(worn, Saved.Outfits["Camp_0"].Model);
        Assert.Equal(worn, Saved.Outfits["Camp_1"].Model);
        // The saved copy is a separate object from the worn outfit, so later edits to one don't
        // reach the other.
        Assert.NotSame(PlayerJson.CurrentOutfit, Saved.Outfits["Camp_0"]);
        // Menu rows are shown with two leading spaces; the new name appearing means the Outfits
        // menu was rebuilt after the save.
        Assert.Contains("  Camp_1", TestGame.Shown);

        // While the player can't take the new model, the change waits and the outfit keeps its model.
        Game.Player.CanControlCharacter = false;
        TestGame.Choose("Camp");
        TestGame.Do("wait 300");
        Game.Player.CanControlCharacter = true;
        Assert.Equal(FreemodeMale, Saved.Outfits["Camp"].Model);
        // Once control is back, a second 300 ms lets the waiting change complete.
        TestGame.Do("wait 300");
        Assert.Equal("Camp", Saved.CurrentOutfitName);
        Assert.Equal(FreemodeMale, player.Model.ToString());
    }

    [Theory]
    [InlineData("Nowhere", "[subtitle] Please enter a valid outfit name")]
    [InlineData("Worn", "[subtitle] You can't delete current outfit")]
    [InlineData("Camp", null)]
    public void DeletingAnOutfitRefusesUnknownNamesAndTheCurrentOutfit(string name, string refusal)
    {
        SetOutfits(("Camp", FreemodeMale));
        TestGame.Shown.Clear();

        OpenPlayerMenu("Outfits");
        TestGame.Choose("Delete Outfit");
        TestGame.Do("type " + name, "");

        if (refusal != null) Assert.Contains(refusal, TestGame.Shown);
        // Keys are compared in order, so a refused delete must leave "Worn" then "Camp", while
        // deleting "Camp" leaves only "Worn".
        Assert.Equal(refusal != null ? new[] { "Worn", "Camp" } : new[] { "Worn" }, Saved.Outfits.Keys);
    }

    [Fact]
    public void DeletingTheOnlyOutfitIsRefused()
    {
        // With only "Worn" saved, the refusal comes straight from the menu item and the keyboard
        // for a name never opens.
        SetOutfits();
        OpenPlayerMenu("Outfits");
        TestGame.Choose("Delete Outfit");

        Assert.Contains("[subtitle] You must have at least one outfit", TestGame.Shown);
        Assert.False(Menu.showKeyboard);
    }

    [Fact]
    public void FaceChangesGoOnThePedAndIntoTheOutfitAndComeBackOnTheNextModel()
    {
        SetOutfits(("MP", FreemodeMale), ("Other", PlayerOne));
        SwitchTo("MP");

        // Each row gets a single press; the expected values below are what those presses give:
        // Variation 9 and Main color 1 for facial hair, eye color 1, shape mix 0.51 and tone mix
        // 0.49.
        OpenPlayerMenu("Facial (MP only)", "Overlay", "Facial Hair");
        Change("Variation", "FrontendLeft");
        Change("Main color", "FrontendRight");
        TestGame.CloseMenus();
        OpenPlayerMenu("Facial (MP only)");
        Change("Eye color", "FrontendRight");
        TestGame.CloseMenus();
        OpenPlayerMenu("Facial (MP only)", "Blend data");
        Change("Shape mix", "FrontendRight");
        Change("Tone mix", "FrontendLeft");

        var face = Saved.Outfits["MP"].FacialMpProp;
        Assert.Equal((9, 1), (face.Overlay.FacialHair.Variation, face.Overlay.FacialHair.MainColor));
        Assert.Equal(1, face.EyeColor);
        Assert.Equal((0.51f, 0.49f), (face.blendData.ShapeMix, face.blendData.ToneMix));
        // The ped's overlay 1 must read the tuple (9, 1f, 1, 0), so the change reached the ped and
        // not only the save.
        Assert.Equal((9, 1f, 1, 0), Host.HeadOverlayOf(player, 1));

        // Switching to another model and back forces the face to be rebuilt from the saved outfit;
        // both the ped and the reopened menus must then show the saved values.
        SwitchTo("Other");
        SwitchTo("MP");
        Assert.Equal((9, 1f, 1, 0), Host.HeadOverlayOf(player, 1));
        OpenPlayerMenu("Facial (MP only)", "Blend data");
        Assert.Contains("  Shape mix < 0.51 >", TestGame.Shown);
        TestGame.CloseMenus();
        OpenPlayerMenu("Facial (MP only)");
        Assert.Contains("  Eye color < 1 >", TestGame.Shown);
    }

    [Fact]
    public void TogglingAHeadTattooPutsItOnAndTakesItOff()
    {
        SetOutfits(("MP", FreemodeMale));
        SwitchTo("MP");
        // A torso tattoo written straight into the save, not through the menu, checks that
        // toggling a head tattoo reapplies the outfit's whole tattoo list.
        Saved.Outfits["MP"].decalOverlays.Tattoos.Torso.Add(new Outfit.DecalEntry { Name = "torso", Collection = "c", Caption = "T" });

        OpenPlayerMenu("Decal Overlays", "Tattoos", "Head");
        // The first row of the deepest visible menu is the one FrontendAccept toggles, and its
        // title becomes the saved caption.
        var row = Menu.pool.Last(m => m.Visible).Items[0];
        TestGame.Do("FrontendAccept");

        var head = Saved.Outfits["MP"].decalOverlays.Tattoos.Head.Single();
        Assert.Equal(row.Title, head.Caption);
        // Decorations on the ped are compared as the pair of hashes of collection and name.
        var worn = (Game.GenerateHash(head.Collection), Game.GenerateHash(head.Name));
        Assert.Contains(worn, Host.DecorationsOf(player));
        Assert.Contains((Game.GenerateHash("c"), Game.GenerateHash("torso")), Host.DecorationsOf(player));

        // A second accept on the same row takes the tattoo out of the save and off the ped.
        TestGame.Do("FrontendAccept");
        Assert.Empty(Saved.Outfits["MP"].decalOverlays.Tattoos.Head);
        Assert.DoesNotContain(worn, Host.DecorationsOf(player));
    }

    [Fact]
    public void AccessoryAndComponentChangesAreSavedInTheOutfit()
    {
        // Only "Worn" exists, so every change lands in that outfit.
        SetOutfits();
        OpenPlayerMenu("Accessories", "Glasses");
        Change("Type", "FrontendRight");
        Change("Texture", "FrontendRight");
        TestGame.CloseMenus();
        OpenPlayerMenu("Components", "Top");
        Change("Type", "FrontendRight");
        Change("Texture", "FrontendRight");

        var outfit = Saved.Outfits["Worn"];
        // One right press on each row: glasses go to type 0 and texture 1, the top to type 1 and
        // texture 1.
        Assert.Equal((0, 1), (outfit.AccessoriesProp.Glasses.Type, outfit.AccessoriesProp.Glasses.Texture));
        Assert.Equal((1, 1), (outfit.Top.Type, outfit.Top.Texture));
    }

    [Fact]
    public void ASavedAccessoryTextureComesBackWithTheOutfit()
    {
        SetOutfits(("Hatted", player.Model.ToString()));
        // Written before the switch, so the hat comes back from the save when the outfit is worn.
        Saved.Outfits["Hatted"].AccessoriesProp.Hat = new Outfit.AccessoryEntry { Type = 3, Texture = 2 };
        SwitchTo("Hatted");

        OpenPlayerMenu("Accessories", "Hat");
        // Opening the Hat menu shows the saved texture 2 and leaves it unchanged in the save.
        Assert.Contains("  Texture < 2 >", TestGame.Shown);
        Assert.Equal(2, Saved.Outfits["Hatted"].AccessoriesProp.Hat.Texture);
    }

    [Fact]
    public void AnOutfitChangeKeepsHealthArmourAndBodyguards()
    {
        SetOutfits(("Camp", FreemodeMale));
        player.Health = 150;
        player.Armor = 80;
        Ped guard = World.CreatePed(new Model("a_m_y_stbla_01"), player.Position + new Vector3(2, 0, 0));
        RandomPeds.ConfigureBodyguard(guard, true);
        // The chained assignment sets both AllowFight and FollowState to false.
        RandomPeds.bodyguards.Last().FollowState = RandomPeds.bodyguards.Last().AllowFight = false;

        SwitchTo("Camp");
        // Three more seconds let the group be rebuilt on the new ped before the checks.
        TestGame.Do("wait 3000");

        Assert.Equal(FreemodeMale, player.Model.ToString());
        Assert.Equal((150, 80), (player.Health, player.Armor));
        Assert.Contains(guard, player.PedGroup);
        // Exactly one entry for the guard: the change must not register the bodyguard twice.
        Assert.Single(RandomPeds.bodyguards, bodyguard => bodyguard.ped == guard);
        // A bodyguard saved with Follow Off and Allow Fight off keeps both.
        Assert.Equal(ScriptTaskStatus.Performing, guard.GetScriptTaskStatus(ScriptTaskNameHash.StandStill));
        Assert.True(guard.BlockPermanentEvents);
    }

    [Fact]
    public void AfterARespawnTheNeedsAreRaisedAndTheSavedWeaponsGivenBack()
    {
        SetOutfits();
        player.Weapons.Give(WeaponHash.Pistol, 30, false, true);
        // One frame after the gift lets the script see the pistol before the death.
        TestGame.Do("");
        // The needs stay still while their settings are off: only the respawn changes them.
        JsonDatas.ZombiModDatas.Settings.EnableStamina = JsonDatas.ZombiModDatas.Settings.EnableHungerThirst = false;
        Abilities.Thirst.Value = 20;
        Abilities.Hunger.Value = 45;

        // Health 0 is taken as death on the next frame, which raises RespawnAfterDeath.
        player.Health = 0;
        TestGame.Do("");
        Assert.True(PlayerJson.RespawnAfterDeath);
        // The game brings the player back, without the weapons.
        player.Health = 200;
        player.Weapons.RemoveAll();
        TestGame.Do("wait 300");

        Assert.False(PlayerJson.RespawnAfterDeath);
        // After the respawn Stamina is 50, Thirst has risen from 20 to 60 and Hunger stays at 45,
        // each compared to zero decimal places.
        Assert.Equal(50, Abilities.Stamina.Value, 0);
        Assert.Equal(60, Abilities.Thirst.Value, 0);
        Assert.Equal(45, Abilities.Hunger.Value, 0);
        Assert.True(player.Weapons.HasWeapon(WeaponHash.Pistol));
    }
}
