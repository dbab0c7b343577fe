/*
 * Builds and runs the script's LemonUI menu tree. A root menu holds submenus for player data, a
 * quadcopter, vehicles, bodyguards, a backpack with resources, items and builds, placed builds,
 * and mod settings, and all of them are registered in one shared ObjectPool. Most submenus rebuild
 * their items in Opening handlers from JsonDatas.ZombiModDatas, and each edit writes back through
 * JsonDatas.SaveJson. OnTick runs every frame: it draws markers and side panels, finishes
 * on-screen keyboard input started by CallScreen, uses items on the Context control, and drives
 * the PlacingStep state machine that previews, places and cleans up build props. OnKeyDown opens
 * or hides the menus from the configured key combination.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

using LemonUI;
using LemonUI.Menus;
using LemonUI.Scaleform;

using static DracarysModHelper;
using static JsonDatas;
using static RandomPeds;

using Control = GTA.Control;
using Screen = GTA.UI.Screen;
using WeaponComponent = GTA.WeaponComponent;
using System.Windows.Forms;
using static Z_Settings;

/// <summary>
/// Derives from Script, so the scripting host creates it and raises its Tick and KeyDown events.
/// Almost all of its state is static, so the event lambdas below and other classes can read and
/// change the same menus and flags.
/// </summary>
public class Menu : Script
{
    /// <summary>
    /// Sets the number of decimals used for two things: formatting the multiplier list entries and
    /// rounding offsets and rotations. With 2, the multipliers read "10.00", "1.00", "0.10" and
    /// "0.01", and the ItemChanged handlers turn them back into steps with float.Parse.
    /// </summary>
    static public int multPrecision = 2;
    /// <summary>
    /// Chooses how OnTick's Placing step orients the preview. When true it follows the surface
    /// normal the ray hit; otherwise it stays upright. The Duck control flips it.
    /// </summary>
    static public bool AlignRotToGround = false;
    /// <summary>
    /// This one instance is shared by CraftMenu's buttons and OnTick. OnTick removes it, relabels
    /// it and adds it back, so the label always matches AlignRotToGround.
    /// </summary>
    static public InstructionalButton AlignRot_I = new InstructionalButton("Align Rotation Off", Control.Duck);
    /// <summary>
    /// Holds the build-placement state that OnTick advances. None means idle. CreateProps spawns a
    /// preview. Placing makes the preview follow the camera. Placed loops back to CreateProps.
    /// Canceled deletes the preview and returns to None.
    /// </summary>
    static public PlacingSteps PlacingStep = PlacingSteps.None;
    /// <summary>
    /// Creates a 64x64 sprite from the "zombimod" texture dictionary, positioned at one third of
    /// the screen width and height when this script is created.
    /// </summary>
    private Sprite image = new Sprite("zombimod", "Alcohol", new Size(64, 64), new PointF(Screen.Resolution.Width * 0.333f, Screen.Resolution.Height * 0.333f), Color.FromArgb(255, 255, 255, 255), 0f, true);
    /// <summary>
    /// Holds every menu and submenu. LemonUI only draws and handles input for menus added here, and
    /// OnTick calls Process only after the player is ready.
    /// </summary>
    public static ObjectPool pool = new ObjectPool();
    public static NativeMenu menu = new NativeMenu("Zombimod");
    public static NativeMenu _bodyguards = new NativeMenu("Zombimod", "Bodyguards");
    /// <summary>
    /// Pairs each bodyguard with its generated submenu. Entries are added in the same order as the
    /// submenu items in _bodyguards, so an index into one list matches an index into the other.
    /// </summary>
    public static List<(BodyguardConfig, NativeMenu)> BGMenus = new();
    /// <summary>
    /// Names the bodyguard that the rename keyboard and the tick marker act on. It starts as a
    /// placeholder pair, is reset to nulls on each opening of the list, and is then set from the
    /// selection.
    /// </summary>
    public static (BodyguardConfig, NativeMenu) currentBG = new(new BodyguardConfig(), new NativeMenu("Zombimod", ""));
    public static NativeMenu _backpack = new NativeMenu("Zombimod", "Backpack");
    public static NativeMenu BpOffsetMenu = new NativeMenu("Zombimod", "Offset");
    public static NativeMenu RessourceMenu = new NativeMenu("Zombimod", "Ressources");
    public static NativeMenu InventoryMenu = new NativeMenu("Zombimod", "Items");
    public static NativeMenu CraftMenu = new NativeMenu("Zombimod", "Craft");
    public static NativeMenu QuadcopterMenu = new NativeMenu("Zombimod", "Quadcopter");
    /// <summary>
    /// The Equip and Control checkboxes are created once and re-added on each rebuild of
    /// QuadcopterMenu, so their CheckboxChanged handlers only need to be attached once.
    /// </summary>
    public static NativeCheckboxItem EquipedQuadcopter = new("Equip");
    public static NativeCheckboxItem ControlQuadcopter = new("Control");
    public static NativeMenu QuadcopterLightMenu = new NativeMenu("Zombimod", "Light Settings");
    public static NativeMenu QuadcopterWeaponMenu = new NativeMenu("Zombimod", "Weapon Settings");
    /// <summary>
    /// Side panel listing a Battery element. OnTick draws it only while QT_SMenuDraw is true, which
    /// happens while the Recharge item is selected.
    /// </summary>
    public static SecondaryMenu QuadcopterSMenu = new(["Battery"]);
    public static bool QT_SMenuDraw = false;
    public static NativeMenu QuadcopterOffsetMenu = new NativeMenu("Zombimod", "Offset");
    public static NativeMenu PlacedCraftMenu = new NativeMenu("Zombimod", "Edit build");
    public static NativeMenu _misc = new NativeMenu("Zombimod", "Mod Settings");
    /// <summary>
    /// Maps each generated edit submenu to the placed build it edits. OnTick looks up the
    /// highlighted submenu here to mark its prop, and UpdatePlacedMenu rebuilds the map.
    /// </summary>
    public static Dictionary<NativeMenu, PlacedCraftData> PlacedSubMenu = new();
    /// <summary>
    /// Holds the build preview. In the CreateProps step its Data is replaced by the backpack item
    /// entry itself, so the preview Prop handles are stored on that entry.
    /// </summary>
    public static CurrentProp currentProp = new();
    public class CurrentProp
    {
        public BackpackItemData Data { get; set; } = new();
    }
    /// <summary>
    /// Side panel of recipe ingredients. OnTick draws it while the Items or Craft list is visible,
    /// and the lists' SelectedIndexChanged handlers fill it.
    /// </summary>
    public static SecondaryMenu RecipeSMenu = new([])
    {
        IsRecipe = true
    };
    /// <summary>
    /// Builds each submenu, registers it with the pool and attaches it under the root menu. The
    /// settings submenu is added last. The root is registered only after all its submenus exist.
    /// </summary>
    public Menu()
    {
        // Sets up relationship groups before any menu or event handler can create or change peds.
        RelationShips.Config();

        // The handlers are attached now, but OnTick still waits for the player to be ready before
        // it processes the pool.
        Tick += OnTick;
        KeyDown += OnKeyDown;
        menu.MouseBehavior = MenuMouseBehavior.Disabled;

        // PlayerJson builds its menu first, so PlayerMenu.Menu exists before it is added to the
        // pool and the root.
        PlayerJson.InitMenu();
        pool.Add(PlayerJson.PlayerMenu.Menu);
        menu.AddSubMenu(PlayerJson.PlayerMenu.Menu);
        PlayerJson.PlayerMenu.Menu.MouseBehavior = MenuMouseBehavior.Disabled;

        // AddQuadcopterMenu registers the quadcopter's own child menus. The quadcopter menu itself
        // is registered here.
        AddQuadcopterMenu();
        pool.Add(QuadcopterMenu);
        menu.AddSubMenu(QuadcopterMenu);
        QuadcopterMenu.MouseBehavior = MenuMouseBehavior.Disabled;

        // VehiclesJson.InitMenu builds the vehicle list before the constructor links it in. The
        // rename keyboard in OnTick calls InitMenu again after a rename.
        VehiclesJson.InitMenu();
        pool.Add(VehiclesJson.Vehicles.Menu);
        menu.AddSubMenu(VehiclesJson.Vehicles.Menu);
        VehiclesJson.Vehicles.Menu.NoItemsText = "You have no vehicle yet, you can get vehicles by repairing/stealing them";
        VehiclesJson.Vehicles.Menu.MouseBehavior = MenuMouseBehavior.Disabled;

        // UpdateBodyguards only attaches handlers. The list is filled each time the bodyguards
        // menu opens, so an empty list shows NoItemsText.
        UpdateBodyguards();
        menu.AddSubMenu(_bodyguards);
        _bodyguards.NoItemsText = "You have no bodyguard, you can recruit survivors on the map as bodyguard by approaching them";
        pool.Add(_bodyguards);
        _bodyguards.MouseBehavior = MenuMouseBehavior.Disabled;

        // AddBackpackMenu also registers the four backpack child menus and builds the offset
        // editor.
        AddBackpackMenu();
        menu.AddSubMenu(_backpack);
        pool.Add(_backpack);

        // AddPlacedMenu only hooks Opening. The edit submenus are generated from saved placed
        // builds when the menu opens.
        AddPlacedMenu();
        menu.AddSubMenu(PlacedCraftMenu);
        PlacedCraftMenu.NoItemsText = "You have no placed build yet, you can build via Backpack > Craft menu";
        pool.Add(PlacedCraftMenu);

        // AddMiscOptionsMenu adds _misc to the root and to the pool itself, so the constructor has
        // no further step for it.
        AddMiscOptionsMenu();

        pool.Add(menu);
        menu.HeaderBehavior = HeaderBehavior.AlwaysOn;
    }

    /// <summary>
    /// Refills the Resources, Items and Craft lists from the backpack dictionary, in its
    /// enumeration order. The item's SourceType picks the list: 0, 1 and 2 map to those three, and
    /// any other value adds the item nowhere. Each count is passed through Clamp with bounds 0 and
    /// GetBackpackMax(), and the result is written back before it is shown.
    /// </summary>
    public static void InitBackpackMenu()
    {
        RessourceMenu.Clear();
        InventoryMenu.Clear();
        CraftMenu.Clear();

        foreach (var source in ZombiModDatas.Player.Backpack.Items)
        {
            // The item title is the backpack dictionary key. Later handlers look up entries with
            // SelectedItem.Title, so the title must stay equal to the key.
            NativeItem ressource = new(source.Key)
            {
                LeftBadgeSet = new BadgeSet("zombimod", source.Key, source.Key)
            };

            ZombiModDatas.Player.Backpack.Items[source.Key].Count = (int)Clamp(ZombiModDatas.Player.Backpack.Items[source.Key].Count, 0, JsonDatas.GetBackpackMax());
            // Shows the count against the backpack maximum, for example "3/50" for 3 items and a
            // maximum of 50.
            ressource.AltTitle = ZombiModDatas.Player.Backpack.Items[source.Key].Count.ToString() + "/" + JsonDatas.GetBackpackMax().ToString();
            ressource.Description = source.Value.Description;
            switch (source.Value.SourceType)
            {
                case 0:
                    RessourceMenu.Items.Add(ressource);
                    break;
                case 1:
                    InventoryMenu.Items.Add(ressource);
                    break;
                case 2:
                    CraftMenu.Items.Add(ressource);
                    break;
            }
        }
    }
    /// <summary>
    /// Registers the backpack's four child menus, replaces the default button hints, and attaches
    /// the crafting and placement handlers. The Use Item and Place Build actions are not handled by
    /// LemonUI but by OnTick's Context-control checks.
    /// </summary>
    public static void AddBackpackMenu()
    {
        _backpack.AddSubMenu(RessourceMenu);
        _backpack.AddSubMenu(InventoryMenu);
        _backpack.AddSubMenu(CraftMenu);
        _backpack.AddSubMenu(BpOffsetMenu);
        pool.Add(RessourceMenu);
        pool.Add(InventoryMenu);
        pool.Add(CraftMenu);
        pool.Add(BpOffsetMenu);
        // Clears the default buttons so the list shows only these hints. Context is read directly
        // in OnTick while InventoryMenu is visible.
        InventoryMenu.Buttons.Clear();
        InventoryMenu.Buttons.Add(new InstructionalButton("Craft Item", Control.FrontendRdown));
        InventoryMenu.Buttons.Add(new InstructionalButton("Back", Control.FrontendRright));
        InventoryMenu.Buttons.Add(new InstructionalButton("Use Item", Control.Context));

        CraftMenu.Buttons.Clear();
        CraftMenu.Buttons.Add(new InstructionalButton("Craft Build", Control.FrontendRdown));
        CraftMenu.Buttons.Add(new InstructionalButton("Back", Control.FrontendRright));
        CraftMenu.Buttons.Add(new InstructionalButton("Place Build", Control.Context));
        // Adds the shared AlignRot_I instance, so OnTick's relabel shows up in this menu's hints.
        CraftMenu.Buttons.Add(AlignRot_I);
        // Rebuilds all three lists from current backpack data on each opening and resets their
        // selection. Counts changed elsewhere therefore show up the next time the backpack is
        // opened.
        _backpack.Opening += (a, b) =>
        {
            InitBackpackMenu();
            RessourceMenu.SelectedIndex = 0;
            InventoryMenu.SelectedIndex = 0;
            CraftMenu.SelectedIndex = 0;
        };
        // Lists the selected item's ingredients in the recipe panel. Each element's Source is an
        // ingredient name, and its RecipeCount is the amount taken from that item's Recipe
        // dictionary.
        InventoryMenu.SelectedIndexChanged += (a, b) =>
        {
            Dictionary<string, int> recipe = ZombiModDatas.Player.Backpack.Items[InventoryMenu.SelectedItem.Title].Recipe;
            RecipeSMenu.UpdateElements([.. recipe.Keys]);
            foreach (var e in RecipeSMenu.Elements)
            {
                e.RecipeCount = recipe[e.Source];
            }
        };
        // Crafts one of the selected item, but only if its Rbd flag is set. The first loop checks
        // every ingredient, and only when none is short does the second loop remove them. For a
        // recipe {A:2, B:1} with A=3 and B=0, nothing is consumed.
        InventoryMenu.ItemActivated += (a, b) =>
        {
            if (ZombiModDatas.Player.Backpack.Items[InventoryMenu.SelectedItem.Title].Rbd)
            {
                bool IsCraftable = true;
                foreach (var ingredient in ZombiModDatas.Player.Backpack.Items[InventoryMenu.SelectedItem.Title].Recipe)
                {
                    if (JsonDatas.GetSourceCount(ingredient.Key) < ingredient.Value)
                        IsCraftable = false;
                }
                if (IsCraftable)
                {
                    foreach (var ingredient in ZombiModDatas.Player.Backpack.Items[InventoryMenu.SelectedItem.Title].Recipe)
                    {
                        JsonDatas.AddRemoveLoot(ingredient.Key, ingredient.Value, false);
                    }
                    JsonDatas.AddRemoveLoot(InventoryMenu.SelectedItem.Title, 1, true);
                    // Refreshes only this row's count. Ingredient rows in the other lists are
                    // refreshed when the backpack is reopened.
                    InventoryMenu.SelectedItem.AltTitle = JsonDatas.GetSourceCount(InventoryMenu.SelectedItem.Title).ToString() + "/" + JsonDatas.GetBackpackMax().ToString();
                }
            }

        };

        // Sets CloseOnInvalidClick on the Craft list.
        CraftMenu.CloseOnInvalidClick = true;
        // Opening the Craft list starts the placement state machine, so OnTick spawns a preview of
        // the selected build on the next frame.
        CraftMenu.Opening += (a, b) => PlacingStep = PlacingSteps.CreateProps;
        // Only Workbench and Campfire show their own ingredients. Every other build shows a single
        // "Workbench" element in CustomText mode. Setting CreateProps afterwards makes OnTick
        // delete the old preview and spawn one for the new selection.
        CraftMenu.SelectedIndexChanged += (a, b) =>
        {
            if (CraftMenu.SelectedItem.Title == "Workbench" || CraftMenu.SelectedItem.Title == "Campfire")
            {
                Dictionary<string, int> recipe = ZombiModDatas.Player.Backpack.Items[CraftMenu.SelectedItem.Title].Recipe;
                RecipeSMenu.UpdateElements([.. recipe.Keys]);
                foreach (var e in RecipeSMenu.Elements)
                {
                    e.RecipeCount = recipe[e.Source];
                }
                RecipeSMenu.Elements[0].ShowType = ElementShowType.Full;
            }
            else
            {
                RecipeSMenu.UpdateElements(["Workbench"]);
                RecipeSMenu.Elements[0].ShowType = ElementShowType.CustomText;
            }

            PlacingStep = PlacingSteps.CreateProps;
        };
        // Only Workbench and Campfire can be crafted here, using the same check-then-consume
        // passes as the Items list. Other builds must already be in the backpack. Setting
        // CreateProps respawns the preview, since the count may have just gone from zero to one.
        CraftMenu.ItemActivated += (a, b) =>
        {
            if (CraftMenu.SelectedItem.Title == "Workbench" || CraftMenu.SelectedItem.Title == "Campfire")
            {
                bool IsCraftable = true;
                foreach (var ingredient in ZombiModDatas.Player.Backpack.Items[CraftMenu.SelectedItem.Title].Recipe)
                {
                    if (JsonDatas.GetSourceCount(ingredient.Key) < ingredient.Value)
                        IsCraftable = false;
                }
                if (IsCraftable)
                {
                    foreach (var ingredient in ZombiModDatas.Player.Backpack.Items[CraftMenu.SelectedItem.Title].Recipe)
                    {
                        JsonDatas.AddRemoveLoot(ingredient.Key, ingredient.Value, false);
                    }
                    JsonDatas.AddRemoveLoot(CraftMenu.SelectedItem.Title, 1, true);
                    CraftMenu.SelectedItem.AltTitle = JsonDatas.GetSourceCount(CraftMenu.SelectedItem.Title).ToString() + "/" + JsonDatas.GetBackpackMax().ToString();
                }
            }
            PlacingStep = PlacingSteps.CreateProps;
        };
        // Closing the Craft list cancels placement, and OnTick then deletes any preview props.
        CraftMenu.Closed += (a, b) =>
        {
            PlacingStep = PlacingSteps.Canceled;
        };

        CreateBackpackOffsetMenu();
    }
    /// <summary>
    /// Builds the quadcopter menu and its Light, Weapon and Offset submenus. QuadcopterMenu and the
    /// Light and Weapon menus are rebuilt on every opening. The Offset items are created once and
    /// reloaded on opening. The handlers assume ZombiModDatas.Quadcopter exists, and the main
    /// menu's Opening handler only adds the entries that lead to them when it does.
    /// </summary>
    public static void AddQuadcopterMenu()
    {
        // Offers step sizes from coarse to fine. The chosen entry scales every left or right press
        // on the position rows.
        var multipliers = new List<float> { 10, 1, 0.1f, 0.01f };
        var multipliersToString = multipliers.Select(f => f.ToString($"F{multPrecision}")).ToList();
        NativeListItem<string> mult = new("Multiplier")
        {
            Items = multipliersToString            
        };

        // Only the starting values guard against a missing quadcopter. They fall back to zero
        // until the Opening handler reloads them.
        var tmpOffset = JsonDatas.ZombiModDatas.Quadcopter != null ? JsonDatas.ZombiModDatas.Quadcopter.Offset : Vector3.Zero;


        var PosX = new NativeDynamicItem<float>("Position X", tmpOffset.X);
        var PosY = new NativeDynamicItem<float>("Position Y", tmpOffset.Y);
        var PosZ = new NativeDynamicItem<float>("Position Z", tmpOffset.Z);
        var positions = new List<NativeDynamicItem<float>> { PosX, PosY, PosZ };
        foreach (var position in positions)
        {
            // Each press moves the value by the chosen step, right to add and left to subtract,
            // then rounds the sum. For example, 1.23 with step 0.10 pressed right gives 1.33. Only
            // the axis of the item that changed is replaced in the saved offset.
            position.ItemChanged += (s, e) =>
            {
                float step = float.Parse(mult.SelectedItem);
                float delta = e.Direction == Direction.Right ? step : -step;
                e.Object = (float)Math.Round(e.Object + delta, multPrecision);

                var offset = JsonDatas.ZombiModDatas.Quadcopter.Offset;
                // The three rows share one handler body, and the reference comparison with PosX,
                // PosY and PosZ picks which axis this row owns.
                var Offset = new Vector3(position == PosX ? e.Object : offset.X,
                                         position == PosY ? e.Object : offset.Y,
                                         position == PosZ ? e.Object : offset.Z);
                JsonDatas.ZombiModDatas.Quadcopter.Offset = Offset;
                JsonDatas.SaveJson();
            };
        }


        // The items start from the drone's offset when the menu opens: the drone may have been
        // made or reloaded after this menu was built.
        QuadcopterOffsetMenu.Opening += (a, b) =>
        {
            var offset = JsonDatas.ZombiModDatas.Quadcopter.Offset;
            PosX.SelectedItem = offset.X;
            PosY.SelectedItem = offset.Y;
            PosZ.SelectedItem = offset.Z;
        };

        QuadcopterOffsetMenu.Add(mult);
        QuadcopterOffsetMenu.Add(PosX);
        QuadcopterOffsetMenu.Add(PosY);
        QuadcopterOffsetMenu.Add(PosZ);

        // Keeps mouse input off this submenu, like the other generated menus.
        QuadcopterOffsetMenu.MouseBehavior = MenuMouseBehavior.Disabled;

        QuadcopterMenu.NoItemsText = "You have no Quadcopter, You can build one via Quadcopter table";

        pool.Add(QuadcopterOffsetMenu);
        pool.Add(QuadcopterLightMenu);
        pool.Add(QuadcopterWeaponMenu);
        // These initial additions are replaced by the rebuild in QuadcopterMenu's Opening handler
        // before the menu is shown.
        QuadcopterMenu.Add(EquipedQuadcopter);
        QuadcopterMenu.AddSubMenu(QuadcopterLightMenu);
        QuadcopterMenu.AddSubMenu(QuadcopterWeaponMenu);
        QuadcopterMenu.AddSubMenu(QuadcopterOffsetMenu);
        // Equip can stay checked only while the battery is above zero. Checking it with Battery 0
        // snaps it back to false. Unequipping while the drone is being controlled also deactivates
        // the drone and unchecks Control.
        EquipedQuadcopter.CheckboxChanged += (s, e) =>
        {
            EquipedQuadcopter.Checked = JsonDatas.ZombiModDatas.Quadcopter.Battery > 0f && EquipedQuadcopter.Checked;
            ZombiModDatas.Quadcopter.Equiped = EquipedQuadcopter.Checked;
            JsonDatas.SaveJson();
            if (!EquipedQuadcopter.Checked && ControlQuadcopter.Checked)
            {
                DroneCameraPhysics.DeactivateDrone();
                ControlQuadcopter.Checked = false;
            }
        };
        // Control needs Equip: it activates or deactivates the drone to match its own state, or
        // shows a subtitle and reverts. The battery rule is then reapplied to Equip, and both
        // states are saved.
        ControlQuadcopter.CheckboxChanged += (s, e) =>
        {
            if (EquipedQuadcopter.Checked)
            {
                if (ControlQuadcopter.Checked)
                    DroneCameraPhysics.ActivateDrone();
                else
                    DroneCameraPhysics.DeactivateDrone();
            }
            else
            {
                ShowSubtitle("You need to equip your quadcopter to control it");
                ControlQuadcopter.Checked = false;
            }
            EquipedQuadcopter.Checked = JsonDatas.ZombiModDatas.Quadcopter.Battery > 0f && EquipedQuadcopter.Checked;
            ZombiModDatas.Quadcopter.Equiped = EquipedQuadcopter.Checked;
            JsonDatas.SaveJson();
        };


        // Remembers the highlighted row between openings. The Closing handler stores it and the
        // Opening handler restores it.
        int qt_index = 0;
        // Rebuilds the menu on each opening. With no saved quadcopter the list stays empty and
        // NoItemsText shows. Light and Weapon entries appear only when that data exists.
        QuadcopterMenu.Opening += (a, b) =>
        {
            QuadcopterMenu.Clear();
            if (JsonDatas.ZombiModDatas.Quadcopter != null)
            {

                QuadcopterMenu.Add(EquipedQuadcopter);
                QuadcopterMenu.Add(ControlQuadcopter);
                EquipedQuadcopter.Checked = JsonDatas.ZombiModDatas.Quadcopter.Equiped;

                if (JsonDatas.ZombiModDatas.Quadcopter.Light != null)
                {
                    QuadcopterMenu.AddSubMenu(QuadcopterLightMenu);

                }
                if (JsonDatas.ZombiModDatas.Quadcopter.Weapon != null)
                {
                    QuadcopterMenu.AddSubMenu(QuadcopterWeaponMenu);
                }
                // A fresh Recharge item is made on each opening. Its handler swaps one Battery
                // item from the backpack for a full charge of 100, and does nothing when none are
                // held.
                var Recharge = new NativeItem("Recharge");
                Recharge.Activated += (c, d) =>
                {
                    if (ZombiModDatas.Player.Backpack.Items[JsonDatas.GetSourceName(JsonDatas.SourceType.Battery)].Count > 0)
                    {
                        ZombiModDatas.Player.Backpack.Items[JsonDatas.GetSourceName(JsonDatas.SourceType.Battery)].Count -= 1;
                        ZombiModDatas.Quadcopter.Battery = 100;
                        JsonDatas.SaveJson();
                    }
                };
                // Clears the side-panel flag, then sets it again only when this opening's Recharge
                // item is the one selected. The panel then shows one Battery with a recipe count
                // of 1.
                QuadcopterMenu.SelectedIndexChanged += (c, d) =>
                {
                    QT_SMenuDraw = false;
                    if (QuadcopterMenu.SelectedItem == Recharge)
                    {
                        QuadcopterSMenu.UpdateElements(["Battery"]);
                        QuadcopterSMenu.IsRecipe = true;
                        QuadcopterSMenu.Elements[0].RecipeCount = 1;
                        QT_SMenuDraw = true;
                    }
                };
                QuadcopterMenu.Add(Recharge);
                QuadcopterMenu.AddSubMenu(QuadcopterOffsetMenu);
                
                // Puts the highlight back where it was when the menu last closed.
                QuadcopterMenu.SelectedIndex = qt_index;
            }
        };
        // Saves the selection and hides the battery panel, so it is not drawn after the menu
        // closes.
        QuadcopterMenu.Closing += (s, e) =>
        {
            qt_index = QuadcopterMenu.SelectedIndex;
            QT_SMenuDraw = false;
        };

        // Rebuilds the light settings from saved data on each opening, with fresh items and
        // handlers each time.
        QuadcopterLightMenu.Opening += (a, b) =>
        {
            QuadcopterLightMenu.Clear();
            if (JsonDatas.ZombiModDatas.Quadcopter.Light != null)
            {
                var EnableLight = new NativeCheckboxItem("Light", ZombiModDatas.Quadcopter.Light.Enabled);
                EnableLight.CheckboxChanged += (s, e) =>
                {
                    JsonDatas.ZombiModDatas.Quadcopter.Light.Enabled = EnableLight.Checked;
                    JsonDatas.SaveJson();
                };
                // Brightness choices are 0, 0.5, 1 and 1.5. A saved value not in this list is
                // reset to the second entry, 0.5, and saved before it is selected.
                var brightnessValues = Enumerable.Range(0, 4).Select(i => (float)Math.Round(i * 0.5f, 1)).ToArray();
                var Brightness = new NativeListItem<float>("Brightness", brightnessValues);
                if (!Brightness.Contains(JsonDatas.ZombiModDatas.Quadcopter.Light.Brightness))
                {
                    JsonDatas.ZombiModDatas.Quadcopter.Light.Brightness = brightnessValues[1];
                    JsonDatas.SaveJson();
                }
                Brightness.SelectedItem = JsonDatas.ZombiModDatas.Quadcopter.Light.Brightness;
                Brightness.ItemChanged += (s, e) =>
                {
                    JsonDatas.ZombiModDatas.Quadcopter.Light.Brightness = Brightness.SelectedItem;
                    JsonDatas.SaveJson();
                };

                // Radius choices are the whole numbers 0 to 30. A saved value not among them is
                // reset to index 25, which is 25, and saved.
                var radiusValues = Enumerable.Range(0, 31).Select(i => (float)Math.Round(i * 1f, 1)).ToArray();
                var Radius = new NativeListItem<float>("Radius", radiusValues);
                if(!Radius.Contains(JsonDatas.ZombiModDatas.Quadcopter.Light.Radius))
                {
                    JsonDatas.ZombiModDatas.Quadcopter.Light.Radius = radiusValues[25];
                    JsonDatas.SaveJson();
                }
                Radius.SelectedItem = JsonDatas.ZombiModDatas.Quadcopter.Light.Radius;
                Radius.ItemChanged += (s, e) =>
                {
                    JsonDatas.ZombiModDatas.Quadcopter.Light.Radius = Radius.SelectedItem;
                    JsonDatas.SaveJson();
                };

                QuadcopterLightMenu.Add(EnableLight);
                QuadcopterLightMenu.Add(Brightness);
                QuadcopterLightMenu.Add(Radius);
            }
        };
        // Rebuilds the weapon settings on each opening. The range list holds the whole numbers 0
        // to 30, and the saved range is selected directly.
        QuadcopterWeaponMenu.Opening += (a, b) =>
        {
            QuadcopterWeaponMenu.Clear();
            if (JsonDatas.ZombiModDatas.Quadcopter.Weapon != null)
            {
                var EnableShooting = new NativeCheckboxItem("Shooting", ZombiModDatas.Quadcopter.Weapon.ShootingEnabled);
                EnableShooting.CheckboxChanged += (s, e) =>
                {
                    JsonDatas.ZombiModDatas.Quadcopter.Weapon.ShootingEnabled = EnableShooting.Checked;
                    JsonDatas.SaveJson();
                };
                var shootingRange = Enumerable.Range(0, 31).Select(i => (float)Math.Round(i * 1f, 1)).ToArray();
                var Range = new NativeListItem<float>("Shooting range", shootingRange);
                Range.SelectedItem = ZombiModDatas.Quadcopter.Weapon.ShootingRange;
                Range.ItemChanged += (s, e) =>
                {
                    JsonDatas.ZombiModDatas.Quadcopter.Weapon.ShootingRange = Range.SelectedItem;
                    JsonDatas.SaveJson();
                };

                QuadcopterWeaponMenu.Add(EnableShooting);
                QuadcopterWeaponMenu.Add(Range);
            }
        };
    }
    /// <summary>
    /// Builds the backpack offset editor once, seeding its values from the saved backpack
    /// transform. Each change reattaches the current backpack prop to the player's SkelSpine3 bone
    /// with the new values and saves them.
    /// </summary>
    public static void CreateBackpackOffsetMenu()
    {
        var multipliers = new List<float> { 10, 1, 0.1f, 0.01f };
        var multipliersToString = multipliers.Select(f => f.ToString($"F{multPrecision}")).ToList();
        NativeListItem<string> mult = new("Multiplier")
        {
            Items = multipliersToString
        };
        var PosX = new NativeDynamicItem<float>("Position X", ZombiModDatas.Player.Backpack.Position.X);
        var PosY = new NativeDynamicItem<float>("Position Y", ZombiModDatas.Player.Backpack.Position.Y);
        var PosZ = new NativeDynamicItem<float>("Position Z", ZombiModDatas.Player.Backpack.Position.Z);
        var positions = new List<NativeDynamicItem<float>> { PosX, PosY, PosZ };
        foreach (var position in positions)
        {
            position.ItemChanged += (s, e) =>
            {
                float step = float.Parse(mult.SelectedItem);
                float delta = e.Direction == Direction.Right ? step : -step;
                // Unlike the quadcopter editor, only the step is rounded and then added, so the
                // sum itself is not rounded.
                delta = (float)Math.Round(delta, multPrecision);
                e.Object += delta;

                var offset = ZombiModDatas.Player.Backpack.Position;
                var Offset = new Vector3(position == PosX ? e.Object : offset.X,
                                         position == PosY ? e.Object : offset.Y,
                                         position == PosZ ? e.Object : offset.Z);
                // The prop is detached and attached again because the offset and rotation are
                // given at attach time. The unchanged half of the transform is read from the saved
                // data.
                ItemsFunctionnality.CurrentBP.Detach();
                ItemsFunctionnality.CurrentBP.AttachTo(DracarysModHelper.player.Bones[Bone.SkelSpine3], Offset, ZombiModDatas.Player.Backpack.Rotation);
                JsonDatas.ZombiModDatas.Player.Backpack.Position = Offset;
                JsonDatas.SaveJson();
            };
        }
        var RotX = new NativeDynamicItem<float>("Rotation X", ZombiModDatas.Player.Backpack.Rotation.X);
        var RotY = new NativeDynamicItem<float>("Rotation Y", ZombiModDatas.Player.Backpack.Rotation.Y);
        var RotZ = new NativeDynamicItem<float>("Rotation Z", ZombiModDatas.Player.Backpack.Rotation.Z);
        var rotations = new List<NativeDynamicItem<float>> { RotX, RotY, RotZ };
        foreach (var rotation in rotations)
        {
            // Same as the position rows, but here the saved rotation changes and the saved
            // position is kept.
            rotation.ItemChanged += (s, e) =>
            {
                float step = float.Parse(mult.SelectedItem);
                float delta = e.Direction == Direction.Right ? step : -step;
                delta = (float)Math.Round(delta, multPrecision);
                e.Object += delta;

                var rot = ZombiModDatas.Player.Backpack.Rotation;
                var Rotation = new Vector3(rotation == RotX ? e.Object : rot.X,
                                         rotation == RotY ? e.Object : rot.Y,
                                         rotation == RotZ ? e.Object : rot.Z);
                ItemsFunctionnality.CurrentBP.Detach();
                ItemsFunctionnality.CurrentBP.AttachTo(DracarysModHelper.player.Bones[Bone.SkelSpine3], ZombiModDatas.Player.Backpack.Position, Rotation);
                JsonDatas.ZombiModDatas.Player.Backpack.Rotation = Rotation;
                JsonDatas.SaveJson();
            };
        }
        BpOffsetMenu.Add(mult);
        BpOffsetMenu.Add(PosX);
        BpOffsetMenu.Add(PosY);
        BpOffsetMenu.Add(PosZ);
        BpOffsetMenu.Add(RotX);
        BpOffsetMenu.Add(RotY);
        BpOffsetMenu.Add(RotZ);
    }

    /// <summary>
    /// Removes the old edit submenus from the pool and rebuilds one per placed build. It runs on
    /// each opening of the placed-builds menu and right after a build is placed.
    /// </summary>
    public static void UpdatePlacedMenu()
    {
        PlacedCraftMenu.Clear();
        // Removing the old submenus stops the pool from keeping menus whose builds are gone or
        // have been rebuilt.
        foreach (var old in PlacedSubMenu.Keys) pool.Remove(old);
        PlacedSubMenu.Clear();

        // Iterates over a copy of the placed-builds list.
        foreach (var placed in ZombiModDatas.PlacedCrafts.ToList())
        {
            NativeMenu itemMenu = new NativeMenu(placed.Name);
            itemMenu.MouseBehavior = MenuMouseBehavior.Disabled;
            itemMenu.Name = placed.Name;
            var multipliers = new List<float> { 10, 1, 0.1f, 0.01f };
            var multipliersToString = multipliers.Select(f => f.ToString($"F{multPrecision}")).ToList();
            NativeListItem<string> mult = new("Multiplier")
            {
                Items = multipliersToString
            };
            // Starting values come from the live parent prop, not from the saved Position, at the
            // moment the menu is built.
            var PosX = new NativeDynamicItem<float>("Position X", placed.Data.Parent.Prop.Position.X);
            var PosY = new NativeDynamicItem<float>("Position Y", placed.Data.Parent.Prop.Position.Y);
            var PosZ = new NativeDynamicItem<float>("Position Z", placed.Data.Parent.Prop.Position.Z);
            var positions = new List<NativeDynamicItem<float>> { PosX, PosY, PosZ };
            
            foreach (var position in positions)
            {
                // Moves the parent prop and the saved Position together. Each named child is
                // attached again at its stored local offset, and a child without KeepAttach is
                // detached right after, so it stays at its new world spot. The children's opacity,
                // collision and frozen state are then restored.
                position.ItemChanged += (s, e) =>
                {
                    float step = float.Parse(mult.SelectedItem);
                    float delta = e.Direction == Direction.Right ? step : -step;
                    delta = (float)Math.Round(delta, multPrecision);
                    e.Object += delta;

                    var currentPos = placed.Data.Parent.Prop.Position;
                    var parentMove = new Vector3(position == PosX ? e.Object : currentPos.X,
                                             position == PosY ? e.Object : currentPos.Y,
                                             position == PosZ ? e.Object : currentPos.Z);
                    placed.Data.Parent.Prop.Position = parentMove;
                    placed.Position = parentMove;
                    foreach (var childrenData in placed.Data.Children)
                    {
                        if (childrenData.PropName != "")
                        {
                            childrenData.Prop.AttachTo(placed.Data.Parent.Prop, childrenData.Position, childrenData.Rotation);
                            if (!childrenData.KeepAttach)
                                childrenData.Prop.Detach();
                            childrenData.Prop.Opacity = 255;
                            childrenData.Prop.IsCollisionEnabled = childrenData.Collision;
                            childrenData.Prop.IsPositionFrozen = childrenData.Frozen;
                        }
                    }
                    JsonDatas.SaveJson();
                };
            }

            var RotX = new NativeDynamicItem<float>("Rotation X", placed.Data.Parent.Prop.Rotation.X);
            var RotY = new NativeDynamicItem<float>("Rotation Y", placed.Data.Parent.Prop.Rotation.Y);
            var RotZ = new NativeDynamicItem<float>("Rotation Z", placed.Data.Parent.Prop.Rotation.Z);
            var rotations = new List<NativeDynamicItem<float>> { RotX, RotY, RotZ };
            foreach (var rotation in rotations)
            {
                // Same handling for rotation: the parent turns, and the children are re-seated
                // around it so they follow.
                rotation.ItemChanged += (s, e) =>
                {
                    float step = float.Parse(mult.SelectedItem);
                    float delta = e.Direction == Direction.Right ? step : -step;
                    delta = (float)Math.Round(delta, multPrecision);
                    e.Object += delta;

                    var currentRot = placed.Data.Parent.Prop.Rotation;
                    var parentRot = new Vector3(rotation == RotX ? e.Object : currentRot.X,
                                             rotation == RotY ? e.Object : currentRot.Y,
                                             rotation == RotZ ? e.Object : currentRot.Z);
                    placed.Data.Parent.Prop.Rotation = parentRot;
                    placed.Rotation = parentRot;
                    foreach (var childrenData in placed.Data.Children)
                    {
                        if (childrenData.PropName != "")
                        {
                            childrenData.Prop.AttachTo(placed.Data.Parent.Prop, childrenData.Position, childrenData.Rotation);
                            if (!childrenData.KeepAttach)
                                childrenData.Prop.Detach();
                            childrenData.Prop.Opacity = 255;
                            childrenData.Prop.IsCollisionEnabled = childrenData.Collision;
                            childrenData.Prop.IsPositionFrozen = childrenData.Frozen;
                        }
                    }
                    JsonDatas.SaveJson();
                };
            }

            // Deletes the build's props and removes the build from the saved list. Each recipe
            // ingredient is refunded and listed in the notification, for example "Wood : 3". For a
            // Campfire, no ingredient is refunded and the notification reads "Campfire destroyed".
            var Dismantle = new NativeItem("Dismantle")
            {
                Title = "Dismantle"
            };
            Dismantle.Activated += (c, d) =>
            {
                itemMenu.MouseBehavior = MenuMouseBehavior.Disabled;
                if (placed.Data.Parent.Prop != null)
                    placed.Data.Parent.Prop.Delete();
                foreach (var childrenData in placed.Data.Children)
                {
                    if (childrenData.Prop != null)
                        childrenData.Prop.Delete();
                }
                string subtitle = string.Empty;
                foreach (var item in placed.Data.Recipe)
                {
                    // For a Campfire, continue skips the refund and text line for every
                    // ingredient, so only the fixed subtitle remains.
                    switch (placed.Type)
                    {
                        case CraftType.Campfire:
                            subtitle = "Campfire destroyed";
                            continue;
                    }
                    JsonDatas.AddRemoveLoot(item.Key, item.Value, true);
                    subtitle += item.Key + " : " + item.Value + "\n";
                }
                Notify(subtitle);
                ZombiModDatas.PlacedCrafts.Remove(placed);
                JsonDatas.SaveJson();
                // Hides this edit submenu and shows the placed-builds list again. That list's
                // Opening handler rebuilds it without the dismantled build.
                itemMenu.Visible = false;
                itemMenu.Parent.Visible = true;
            };

            itemMenu.Add(mult);
            itemMenu.Add(PosX);
            itemMenu.Add(PosY);
            itemMenu.Add(PosZ);
            itemMenu.Add(RotX);
            itemMenu.Add(RotY);
            itemMenu.Add(RotZ);
            itemMenu.Add(Dismantle);
            PlacedCraftMenu.AddSubMenu(itemMenu);
            pool.Add(itemMenu);
            // The key is this generated submenu, which lets OnTick find the build from the
            // highlighted NativeSubmenuItem.
            PlacedSubMenu.Add(itemMenu, placed);
        }
    }

    public static void AddPlacedMenu()
    {
        PlacedCraftMenu.Opening += (a, b) =>
        {
            UpdatePlacedMenu();
        };
    }

    /// <summary>
    /// Hooks the bodyguards list so it is rebuilt from RandomPeds.bodyguards on each opening. Old
    /// submenus are removed from the pool first. The loop leaves currentBG on the last bodyguard,
    /// and the selection handler then points it at the highlighted one.
    /// </summary>
    public static void UpdateBodyguards()
    {
        _bodyguards.Opening += (a, b) =>
        {
            _bodyguards.Clear();
            foreach (var old in BGMenus) pool.Remove(old.Item2);
            BGMenus.Clear();
            currentBG = new(null, null);
            foreach (var bodyguard in RandomPeds.bodyguards)
            {
                NativeMenu _bgSubMenu = new("Zombimod", bodyguard.Name);


                NativeItem _bgRename = new("Rename");
                NativeItem _bgFollowingState = new("Following State");
                NativeItem _bgFight = new("Allow Fight");
                NativeItem _bgRelease = new("Release");

                _bgSubMenu.Add(_bgRename);
                _bgSubMenu.Add(_bgFollowingState);
                _bgSubMenu.Add(_bgFight);
                _bgSubMenu.Add(_bgRelease);
                _bgSubMenu.MouseBehavior = MenuMouseBehavior.Disabled;
                _bodyguards.AddSubMenu(_bgSubMenu);
                pool.Add(_bgSubMenu);
                BGMenus.Add((bodyguard, _bgSubMenu));
                currentBG.Item1 = bodyguard;
                currentBG.Item2 = _bgSubMenu;
                // The badge name is "Follow On" or "Follow Off", and the same name is used for the
                // texture in the "zombimod" dictionary.
                var onoff = "Follow " + (bodyguard.FollowState ? "On" : "Off");
                _bgFollowingState.RightBadgeSet = new BadgeSet("zombimod", onoff, onoff);
                // Re-applies the saved follow state every time the list is built. Follow clears
                // tasks; otherwise the ped stands still with no end, passed as -1.
                if (bodyguard.ped != null)
                {
                    if (bodyguard.FollowState)
                    {
                        bodyguard.ped.Task.ClearAll();
                    }
                    else
                    {
                        bodyguard.ped.Task.StandStill(-1);
                    }
                }
                // Flips the follow state and repeats the same badge and task update, then saves.
                _bgFollowingState.Activated += (s, e) =>
                {
                    bodyguard.FollowState = !bodyguard.FollowState;
                    onoff = "Follow " + (bodyguard.FollowState ? "On" : "Off");
                    _bgFollowingState.RightBadgeSet = new BadgeSet("zombimod", onoff, onoff);
                    if (bodyguard.ped != null)
                    {
                        if (bodyguard.FollowState)
                        {
                            bodyguard.ped.Task.ClearAll();
                        }
                        else
                        {
                            bodyguard.ped.Task.StandStill(-1);
                        }
                    }
                    JsonDatas.SaveJson();
                };

                // When fighting is not allowed, BlockPermanentEvents is turned on for the ped;
                // when it is allowed, it is turned off.
                var weaponOnOff = bodyguard.AllowFight ? "Weapon" : "Weapon Off";
                _bgFight.RightBadgeSet = new BadgeSet("zombimod", weaponOnOff, weaponOnOff);

                if (bodyguard.ped != null)
                {
                    bodyguard.ped.BlockPermanentEvents = !bodyguard.AllowFight;
                }
                _bgFight.Activated += (s, e) =>
                {
                    bodyguard.AllowFight = !bodyguard.AllowFight;
                    weaponOnOff = bodyguard.AllowFight ? "Weapon" : "Weapon Off";
                    _bgFight.RightBadgeSet = new BadgeSet("zombimod", weaponOnOff, weaponOnOff);
                    if (bodyguard.ped != null)
                    {
                        // Clears current tasks before changing the flag, so the ped does not carry
                        // on with the task it had under the old flag.
                        bodyguard.ped.Task.ClearAll();
                        bodyguard.ped.BlockPermanentEvents = !bodyguard.AllowFight;
                    }
                    JsonDatas.SaveJson();
                };

                // Opens the keyboard prefilled with the current name. OnTick applies the confirmed
                // text to currentBG, which the selection handler has set to this bodyguard.
                _bgRename.Activated += (s, e) =>
                {
                    CallScreen(KeyboardCaller.RenameBodyGuard, bodyguard.Name);
                };

                _bgRelease.Activated += (s, e) =>
                {
                    // Releasing a bodyguard returns to the list, which its Opening rebuilds.
                    RandomPeds.RemoveFromRandomPeds(bodyguard.ped);
                    _bgSubMenu.MouseBehavior = MenuMouseBehavior.Disabled;
                    _bgSubMenu.Visible = false;
                    _bodyguards.Visible = true;
                };
            }
        };
        // Relies on BGMenus being in the same order as the list's items, so the selected row's
        // index picks its own pair.
        _bodyguards.SelectedIndexChanged += (s, e) =>
        {
            currentBG = BGMenus[_bodyguards.SelectedIndex];
        };
    }
    /// <summary>
    /// Wraps an angle into -180 to 180, then rounds it to multPrecision decimals. For 370: (10 +
    /// 360) % 360 gives 10. For -190: (-190 + 360) % 360 gives 170. For 190, the value 190 is above
    /// 180, so 360 is subtracted to give -170. An angle of exactly 180 stays 180.
    /// </summary>
    public static float NormalizeRotation(float angle)
    {
        angle = (angle % 360 + 360) % 360;
        if (angle > 180) angle -= 360;
        return (float)Math.Round(angle, multPrecision);
    }
    /// <summary>
    /// Builds the settings submenu. Each item starts from the saved setting, and each change writes
    /// straight back to ZombiModDatas.Settings and saves. Some changes also apply their effect to
    /// the world at once.
    /// </summary>
    private void AddMiscOptionsMenu()
    {
        NativeCheckboxItem EnableFuelSystem = new NativeCheckboxItem("Enable fuel system")
        {
            Checked = JsonDatas.ZombiModDatas.Settings.EnableFuelSystem,
            Description = "This option enables the vehicle fuel system, if a vehicle runs out of fuel, it will need to be refueled via the menu,\notherwise it will no longer be usable."
        };
        EnableFuelSystem.CheckboxChanged += (a, b) =>
        {
            JsonDatas.ZombiModDatas.Settings.EnableFuelSystem = EnableFuelSystem.Checked;
            JsonDatas.SaveJson();
        };

        // Builds the durability choices 0, 0.1, 0.2, 0.3 and 0.4, followed by 0.5 to 10 in steps
        // of 0.5, for 25 entries.
        float[] durabilityRanges = Enumerable.Range(0, 5)
        .Select(i => (float)Math.Round(i * 0.1f, 2))
        .Concat(Enumerable.Range(1, 20)
        .Select(i => (float)Math.Round(i * 0.5f, 2)))
        .ToArray();

        NativeListItem<float> ConsumptionMult = new NativeListItem<float>("Fuel Durability", "Fuel durability multiplier\nLower value consume faster\nHigher value consume slower", durabilityRanges);
        int selectedIndex = 0;
        int i = 0;
        // Selects the entry whose value, rounded to one decimal, equals the saved multiplier. The
        // last match wins, and with no match the first entry stays selected. A saved 1.5 selects
        // index 7, since indexes 5, 6 and 7 hold 0.5, 1 and 1.5.
        foreach (var item in ConsumptionMult)
        {
            if ((float)Math.Round(item, 1) == JsonDatas.ZombiModDatas.Settings.ConsumptionMultiplier)
            {
                selectedIndex = i;
            }
            i += 1;
        }
        ConsumptionMult.SelectedIndex = selectedIndex;
        ConsumptionMult.ItemChanged += (a, b) =>
        {
            JsonDatas.ZombiModDatas.Settings.ConsumptionMultiplier = ConsumptionMult.SelectedItem;
            JsonDatas.SaveJson();
        };

        // Refuel speed runs from 0 to 3 in steps of 0.1, for 31 entries, and is matched to the
        // saved value the same way.
        float[] refuelSpeedRanges = Enumerable.Range(0, 31)
            .Select(i => (float)Math.Round(i * 0.1f, 2))
            .ToArray();

        NativeListItem<float> RefuelSpeed = new NativeListItem<float>("Refuel Speed", "Refuel speed multiplier\nLower value refuel faster\nHigher value refuel slower", refuelSpeedRanges);
        int selectedRefuelIndex = 0;
        int refuelIndex = 0;
        foreach (var item in RefuelSpeed)
        {
            if ((float)Math.Round(item, 1) == JsonDatas.ZombiModDatas.Settings.RefuelSpeed)
            {
                selectedRefuelIndex = refuelIndex;
            }
            refuelIndex += 1;
        }
        RefuelSpeed.SelectedIndex = selectedRefuelIndex;
        RefuelSpeed.ItemChanged += (a, b) =>
        {
            JsonDatas.ZombiModDatas.Settings.RefuelSpeed = RefuelSpeed.SelectedItem;
            JsonDatas.SaveJson();
        };

        // Saves the flag before Zombies.ToggleMod runs, so the toggle reads the new value.
        var EnableZombies = new NativeCheckboxItem("Enable Mod", JsonDatas.ZombiModDatas.Settings.EnableZombies);
        EnableZombies.CheckboxChanged += (a, b) =>
        {
            JsonDatas.ZombiModDatas.Settings.EnableZombies = EnableZombies.Checked;
            JsonDatas.SaveJson();
            Zombies.ToggleMod();
        };

        var EnableZBlips = new NativeCheckboxItem("Enable zombies blips",
            "This option will remove blips for zombies on the minimap, you can enable this if you want better immersion and more difficulty",
            JsonDatas.ZombiModDatas.Settings.EnableZombiesBlips);

        EnableZBlips.CheckboxChanged += (a, b) =>
        {

            JsonDatas.ZombiModDatas.Settings.EnableZombiesBlips = EnableZBlips.Checked;
            // Toggling this reapplies the perception settings to every live zombie. Seeing and
            // hearing ranges are always reset to 300.
            foreach (var p in Zombies.zombies)
            {
                // The checkbox state itself is passed to the target-loss and high-perception
                // natives.
                Function.Call(Hash.SET_PED_TARGET_LOSS_RESPONSE, p.ped, EnableZBlips.Checked);
                Function.Call(Hash.SET_PED_HIGHLY_PERCEPTIVE, p.ped, EnableZBlips.Checked);
                Function.Call(Hash.SET_PED_SEEING_RANGE, p.ped, 300f);
                Function.Call(Hash.SET_PED_HEARING_RANGE, p.ped, 300f);
            }
            JsonDatas.SaveJson();
        };

        var EnableRandomSurvivors = new NativeCheckboxItem("Enable random survivors",
            "This option will allow survivors around the map, enabling this can allow you to find more loot by killing other survivors, or recruit them",
            JsonDatas.ZombiModDatas.Settings.EnableRandomSurvivors);

        // Turning survivors off deletes every tracked ped that is a Survivor or belongs to the
        // survivor relationship group, and deletes that ped's group first if it has one. The query
        // is copied with ToList before the loop starts deleting.
        EnableRandomSurvivors.CheckboxChanged += (a, b) =>
        {

            JsonDatas.ZombiModDatas.Settings.EnableRandomSurvivors = EnableRandomSurvivors.Checked;
            if (!EnableRandomSurvivors.Checked)
            {
                foreach (var s in RandomPeds.randomPeds.Where(p => p.pedType == Z_type.Survivor || p.ped.RelationshipGroup == RelationShips.SurvivorGroup).ToList())
                {
                    if (s.ped.IsInGroup)
                    {
                        s.ped.PedGroup.Delete();
                    }
                    s.ped.Delete();
                }
            }
            JsonDatas.SaveJson();
        };
        var EnableRandomAnimals = new NativeCheckboxItem("Enable random animals",
            "This option will allow animals around the map, enabling this can allow you to find more loot by killing aniamls, or recruit them",
            JsonDatas.ZombiModDatas.Settings.EnableRandomAnimals);

        // Turning animals off deletes each tracked animal ped, using a copied list the same way.
        EnableRandomAnimals.CheckboxChanged += (a, b) =>
        {

            JsonDatas.ZombiModDatas.Settings.EnableRandomAnimals = EnableRandomAnimals.Checked;
            if (!EnableRandomAnimals.Checked)
            {
                foreach (var animal in RandomPeds.randomPeds.Where(p => p.pedType == Z_type.Animal).ToList())
                {
                    animal.ped.Delete();
                }
            }
            JsonDatas.SaveJson();
        };

        var EnableHungerThirst = new NativeCheckboxItem("Enable hunger and thirst",
            "This option enables hunger and thirst for player, \nhunger and thirst level will decrease over time, you need to eat and drink often,\nlow level can influence your stamina and kill you gradually.",
            JsonDatas.ZombiModDatas.Settings.EnableHungerThirst);

        // Hunger/thirst and stamina both call Abilities.ReplaceBars after saving, so the on-screen
        // bars are laid out again for the new settings.
        EnableHungerThirst.CheckboxChanged += (a, b) =>
        {

            JsonDatas.ZombiModDatas.Settings.EnableHungerThirst = EnableHungerThirst.Checked;
            JsonDatas.SaveJson();
            Abilities.ReplaceBars();
        };

        var EnableStamina = new NativeCheckboxItem("Enable stamina",
            "This option enables stamina for player,\ndirectly affect your ability to sprint or jump",
            JsonDatas.ZombiModDatas.Settings.EnableStamina);

        EnableStamina.CheckboxChanged += (a, b) =>
        {

            JsonDatas.ZombiModDatas.Settings.EnableStamina = EnableStamina.Checked;
            JsonDatas.SaveJson();
            Abilities.ReplaceBars();
        };

        var EnableWeaponsDurabilities = new NativeCheckboxItem("Enable Weapons Durabilities",
            "This option enables weapons durability system\n" +
            "Durability : will decrease when using the weapon, until it breaks" +
            "Flash : will decrease when using the flashlight/weapon flash until it breaks" +
            "Silencer : will decrease when using the weapon suppressor until it breaks",
            JsonDatas.ZombiModDatas.Settings.EnableWeaponsDurabilities);

        EnableWeaponsDurabilities.CheckboxChanged += (a, b) =>
        {

            JsonDatas.ZombiModDatas.Settings.EnableWeaponsDurabilities = EnableWeaponsDurabilities.Checked;
            JsonDatas.SaveJson();
        };


        // Density multiplier choices are 0 to 1 in steps of 0.1, matched to the saved value after
        // rounding to one decimal.
        NativeListItem<float> DensityMult = new("Density multiplier", "basically max zombie density multiplier\nex : if max is 20 and multiplier 0.5, max will be 10")
        {
            0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1f
        };
        int selectedDensityMultIndex = 0;
        int densityMultIndex = 0;
        foreach (var item in DensityMult)
        {
            if ((float)Math.Round(item, 1) == JsonDatas.ZombiModDatas.Settings.ZombieDensityMultiplier)
            {
                selectedDensityMultIndex = densityMultIndex;
            }
            densityMultIndex += 1;
        }
        DensityMult.SelectedIndex = selectedDensityMultIndex;
        DensityMult.ItemChanged += (a, b) =>
        {
            JsonDatas.ZombiModDatas.Settings.ZombieDensityMultiplier = DensityMult.SelectedItem;
            JsonDatas.SaveJson();
        };


        // Item i holds the value i, for 0 to 50, so the saved density can be used directly as the
        // index. A saved 20 selects the entry 20.
        NativeListItem<int> ZombieDensity = new NativeListItem<int>("Zombie density", "Max number of zombies at the same time (increasing this can decrease performance depend on your machine)");
        for (int density = 0; density <= 50; density++)
        {
            ZombieDensity.Add(density);
        }
        ZombieDensity.SelectedIndex = JsonDatas.ZombiModDatas.Settings.ZombieDensity;
        ZombieDensity.ItemChanged += (a, b) =>
        {
            JsonDatas.ZombiModDatas.Settings.ZombieDensity = ZombieDensity.SelectedItem;
            JsonDatas.SaveJson();
        };

        // Help-text offsets run from 0 to 1.5 in steps of 0.05, for 31 entries. Both axes share
        // this array and are matched after rounding to two decimals.
        float[] offsetValues = Enumerable.Range(0, 31)
            .Select(i => (float)Math.Round(i * 0.05f, 2))
            .ToArray();

        NativeListItem<float> OffsetValuesX = new NativeListItem<float>("Help Text Offset X", "Help text position offset multiplier (X)", offsetValues);
        int selectedOffsetXIndex = 0;
        int offsetXIndex = 0;
        foreach (var item in OffsetValuesX)
        {
            if ((float)Math.Round(item, 2) == JsonDatas.ZombiModDatas.Settings.HelpMessageOffsetX)
                selectedOffsetXIndex = offsetXIndex;

            offsetXIndex += 1;
        }
        OffsetValuesX.SelectedIndex = selectedOffsetXIndex;
        OffsetValuesX.ItemChanged += (a, b) =>
        {
            JsonDatas.ZombiModDatas.Settings.HelpMessageOffsetX = OffsetValuesX.SelectedItem;
            JsonDatas.SaveJson();
        };

        NativeListItem<float> OffsetValuesY = new NativeListItem<float>("Help Text Offset Y", "Help text position offset multiplier (Y)", offsetValues);
        int selectedOffsetYIndex = 0;
        int offsetYIndex = 0;
        foreach (var item in OffsetValuesY)
        {
            if ((float)Math.Round(item, 2) == JsonDatas.ZombiModDatas.Settings.HelpMessageOffsetY)
                selectedOffsetYIndex = offsetYIndex;

            offsetYIndex += 1;
        }
        OffsetValuesY.SelectedIndex = selectedOffsetYIndex;
        OffsetValuesY.ItemChanged += (a, b) =>
        {
            JsonDatas.ZombiModDatas.Settings.HelpMessageOffsetY = OffsetValuesY.SelectedItem;
            JsonDatas.SaveJson();
        };

        // Calls JsonDatas.ReloadAll when activated.
        var ReLoad = new NativeItem("Reload from json", "Cheater ;)");
        ReLoad.Activated += (a, b) =>
        {
            JsonDatas.ReloadAll();
        };
        _misc.MouseBehavior = MenuMouseBehavior.Disabled;
        _misc.Add(EnableZombies);
        _misc.Add(EnableZBlips);
        _misc.Add(ZombieDensity);
        _misc.Add(DensityMult);
        _misc.Add(EnableRandomSurvivors);
        _misc.Add(EnableRandomAnimals);
        _misc.Add(EnableHungerThirst);
        _misc.Add(EnableStamina);
        _misc.Add(EnableFuelSystem);
        _misc.Add(ConsumptionMult);
        _misc.Add(RefuelSpeed);
        _misc.Add(EnableWeaponsDurabilities);
        _misc.Add(OffsetValuesX);
        _misc.Add(OffsetValuesY);
        _misc.Add(ReLoad);
        // The settings menu is the last entry under the root.
        menu.Add(_misc);
        pool.Add(_misc);
    }

    /// <summary>
    /// Runs every frame, in this order: bodyguard marker, keyboard result, item use, side panels,
    /// placement state machine, and finally pool processing once the player is ready.
    /// </summary>
    private void OnTick(object sender, EventArgs e)
    {
        (BodyguardConfig bg, NativeMenu bgMenu) = currentBG;
        // While the bodyguard list or the current bodyguard's submenu is open, draws a downward
        // cone 1.7 units above that bodyguard's ped.
        if ((bg != null || bgMenu != null) && currentBG.Item1 != null && currentBG.Item1.ped != null && (_bodyguards.Visible || currentBG.Item2.Visible))
        {
            FastDebugMarker(currentBG.Item1.ped.Position + new Vector3(0, 0, 1.7f),
                .6f, Color.FromArgb(190, 0, 100, 255), MarkerType.MarkerTypeUpsideDownCone);
        }
        // After CallScreen, the keyboard is polled each frame. On confirm, caller picks which
        // action gets the text; on cancel, only the flag is cleared.
        if (showKeyboard)
        {
            var result = Function.Call<int>(Hash.UPDATE_ONSCREEN_KEYBOARD);
            if (result == 1) // User confirmed
            {
                InputText = Function.Call<string>(Hash.GET_ONSCREEN_KEYBOARD_RESULT);
                showKeyboard = false;
                // Keeps the typed text, so each retry builds its suffix from the original. If
                // "Camo" is taken, the tries are "Camo_0", then "Camo_1", and so on.
                var tmpInputText = InputText;
                int i = 0;
                switch (caller)
                {
                    case KeyboardCaller.RenameBodyGuard:
                        // A rename is written to the bodyguard config, the ped's blip, the list
                        // row, the submenu name, and the RandomPeds.bodyguards entry with the same
                        // ped, and is then saved.
                        currentBG.Item1.Name = InputText;
                        currentBG.Item1.ped.AttachedBlip.Name = InputText;
                        currentBG.Item2.Parent.SelectedItem.Title = InputText;
                        currentBG.Item2.Name = InputText;
                        RandomPeds.bodyguards.FirstOrDefault(v => v.ped == currentBG.Item1.ped).Name = InputText;
                        JsonDatas.SaveJson();
                        break;
                    case KeyboardCaller.SaveOutfit:
                        // Adds a suffix while another outfit, not the current one, already uses
                        // the name. A free name stores a deep copy of the current outfit. If the
                        // name is the current outfit's own, that entry is set to the current
                        // outfit instead. The outfits menu is then shown again.
                        while (PlayerJson.playerDatas.Outfits.Any(o => o.Key == InputText && o.Value != PlayerJson.CurrentOutfit))
                        {
                            InputText = tmpInputText + "_" + i;
                            i += 1;
                        }
                        if (!PlayerJson.playerDatas.Outfits.ContainsKey(InputText))
                        {
                            PlayerJson.playerDatas.Outfits.Add(InputText, PlayerJson.DeepCopyOutfit(PlayerJson.CurrentOutfit));
                        }
                        else
                        {
                            PlayerJson.playerDatas.Outfits[InputText] = PlayerJson.CurrentOutfit;
                        }
                        JsonDatas.SaveJson();
                        PlayerJson.Outfits.Menu.MouseBehavior = MenuMouseBehavior.Disabled;
                        PlayerJson.Outfits.Menu.Visible = true;
                        var elem = new NativeItem(InputText);

                        break;
                    case KeyboardCaller.DeleteOutfit:
                        // Deleting refuses unknown names and the current outfit. Any other outfit
                        // is removed and saved, and the outfits menu is shown again.
                        if (!PlayerJson.playerDatas.Outfits.ContainsKey(InputText))
                        {
                            ShowSubtitle("Please enter a valid outfit name");
                        }
                        else if (PlayerJson.playerDatas.Outfits[InputText] == PlayerJson.CurrentOutfit)
                        {
                            ShowSubtitle("You can't delete current outfit");
                        }
                        else if (PlayerJson.playerDatas.Outfits[InputText] != null && PlayerJson.playerDatas.Outfits[InputText] != PlayerJson.CurrentOutfit)
                        {
                            PlayerJson.playerDatas.Outfits.Remove(InputText);
                            JsonDatas.SaveJson();
                            PlayerJson.Outfits.Menu.MouseBehavior = MenuMouseBehavior.Disabled;
                            PlayerJson.Outfits.Menu.Visible = true;
                        }
                        break;

                    case KeyboardCaller.RenameVehicle:
                        // Adds a suffix while another vehicle already has the name. The name is
                        // then written to the data, menu row, submenu and blip, and the vehicle
                        // menu is rebuilt.
                        while (VehiclesJson.JsonVehicles.Any(v => v.Data.Name == InputText && v != VehiclesJson.CurrentVehicle.Vehicle))
                        {
                            InputText = tmpInputText + "_" + i;
                            i += 1;
                        }
                        VehiclesJson.CurrentVehicle.Vehicle.Data.Name = InputText;
                        VehiclesJson.CurrentVehicle.Submenu.Menu.Parent.SelectedItem.Title = InputText;
                        VehiclesJson.CurrentVehicle.Submenu.Menu.Name = InputText;
                        VehiclesJson.CurrentVehicle.Vehicle.Vehicle.AttachedBlip.Name = InputText;
                        JsonDatas.SaveJson();
                        VehiclesJson.InitMenu();
                        break;
                    default:
                        break;
                }
            }
            else if (result == 2) // User canceled
            {
                showKeyboard = false;
            }
        }

        // Context uses the highlighted item, chosen by its index rather than its title, so the
        // case numbers depend on the Items list order. Index 0 heals 20 and 1 adds 35 armor. 3 and
        // 4 give a flashlight or knife. 6 adds 20 thirst, 7 adds 20 hunger, 8 adds one molotov and
        // 9 adds 50 hunger. Other indexes do nothing.
        if (InventoryMenu.Visible)
        {
            if (Game.IsControlJustPressed(Control.Context))
            {
                if (JsonDatas.GetSourceCount(InventoryMenu.SelectedItem.Title) > 0)
                {
                    bool use = true;
                    switch (InventoryMenu.SelectedIndex)
                    {
                        case 0:
                            // The full check is strict equality with the maximum, so any value
                            // below it still gets the whole bonus added.
                            if (player.Health == player.MaxHealth)
                            {
                                ShowSubtitle("Health already at max");
                                use = false;
                            }
                            else
                                player.Health += 20;
                            break;
                        case 1:
                            if (player.Armor == 100)
                            {
                                ShowSubtitle("Armor already at max");
                                use = false;
                            }
                            else
                                player.Armor += 35;
                            break;
                        case 3:
                            if (!player.Weapons.HasWeapon(WeaponHash.Flashlight))
                            {
                                player.Weapons.Give(WeaponHash.Flashlight, 1, true, true);
                                SetCurrentWeapon(player, WeaponHash.Flashlight, true);
                            }
                            else
                            {
                                ShowSubtitle("You already have a Flashlight");
                                use = false;
                            }
                            break;
                        case 4:
                            if (!player.Weapons.HasWeapon(WeaponHash.Knife))
                            {
                                player.Weapons.Give(WeaponHash.Knife, 1, true, true);
                                SetCurrentWeapon(player, WeaponHash.Knife, true);
                            }
                            else
                            {
                                ShowSubtitle("You already have a Knife");
                                use = false;
                            }
                            break;
                        case 6:
                            if (Abilities.Thirst.Value == 100)
                            {
                                ShowSubtitle("Thirst already at max");
                                use = false;
                            }
                            else
                                Abilities.Thirst.Value += 20f;
                            break;
                        case 7:
                            if (Abilities.Hunger.Value == 100)
                            {
                                ShowSubtitle("Hunger already at max");
                                use = false;
                            }
                            else
                                Abilities.Hunger.Value += 20f;
                            break;
                        case 8:
                            if (player.Weapons[WeaponHash.Molotov].Ammo != player.Weapons[WeaponHash.Molotov].MaxAmmo)
                            {
                                player.Weapons[WeaponHash.Molotov].Ammo += 1;
                            }
                            else
                            {
                                ShowSubtitle("Molotov already at max");
                                use = false;
                            }
                            break;
                        case 9:
                            if (Abilities.Hunger.Value == 100)
                            {
                                ShowSubtitle("Hunger already at max");
                                use = false;
                            }
                            else
                                Abilities.Hunger.Value += 50f;
                            break;
                        default:
                            use = false;
                            break;
                    }
                    // One item is removed only when a count was held and the case kept use true,
                    // and only that row's count text is refreshed.
                    if (use)
                    {
                        JsonDatas.AddRemoveLoot(InventoryMenu.SelectedItem.Title, 1, false);
                        InventoryMenu.SelectedItem.AltTitle = JsonDatas.GetSourceCount(InventoryMenu.SelectedItem.Title).ToString() + "/" + JsonDatas.GetBackpackMax().ToString();

                    }
                }

            }
            RecipeSMenu.Draw();
        }
        if (CraftMenu.Visible)
        {
            RecipeSMenu.Draw();
        }

        // Marks the highlighted placed build with a cone above its model's top. For a model whose
        // max Z is 0.8, the cone sits 1.8 units above the prop's position.
        if (PlacedCraftMenu.Visible)
        {
            if (PlacedCraftMenu.SelectedItem is NativeSubmenuItem submenu)
            {
                if (PlacedSubMenu[submenu.Menu].Data.Parent.Prop != null)
                {
                    var prop = PlacedSubMenu[submenu.Menu].Data.Parent.Prop;
                    prop.Model.GetDimensions(out var min, out var max);
                    var start_position = prop.Position + new Vector3(0.0f, 0.0f, max.Z + 1f);
                    FastDebugMarker(start_position, 1f, Color.FromArgb(190, 0, 100, 255), MarkerType.MarkerTypeUpsideDownCone);
                }
            }
        }
        if (QT_SMenuDraw)
        {
            QuadcopterSMenu.Draw();
        }
        // Previews the drone offset around the player. X is taken along the player's right, Y
        // along the forward direction and Z upward. An offset of (0.5, 0, 1.2) puts a small sphere
        // half a unit to the right and 1.2 units up.
        if (QuadcopterOffsetMenu.Visible)
        {
            var pos = player.Position + player.RightVector * ZombiModDatas.Quadcopter.Offset.X;
            pos += player.ForwardVector * ZombiModDatas.Quadcopter.Offset.Y;
            pos += player.UpVector * ZombiModDatas.Quadcopter.Offset.Z;
            FastDebugMarker(pos, 0.05f, Color.Magenta, MarkerType.MarkerTypeDebugSphere);
        }

        
        // Advances build placement one step per frame, driven by the Craft list's handlers and the
        // Context control.
        switch (PlacingStep)
        {
            // Deletes any previous preview. If the selected build is held, spawns its parent prop
            // and its children semi-transparent, frozen and without collision, with the children
            // attached at their offsets, then moves to Placing. With none held, cancels.
            case PlacingSteps.CreateProps:
                if (currentProp.Data.Parent.Prop != null)
                    currentProp.Data.Parent.Prop.Delete();
                foreach (ChildrenCraft childrenCraft in currentProp.Data.Children)
                    if (childrenCraft.Prop != null)
                        childrenCraft.Prop.Delete();
                if (JsonDatas.GetSourceCount(CraftMenu.SelectedItem.Title)>0)
                {
                    // The backpack entry is a reference type, so the Prop handles set below are
                    // written onto that entry and stay there.
                    currentProp.Data = ZombiModDatas.Player.Backpack.Items[CraftMenu.SelectedItem.Title];
                    currentProp.Data.Parent.Prop = World.CreateProp(currentProp.Data.Parent.PropName, Vector3.Zero, false, false);
                    currentProp.Data.Parent.Prop.Opacity = 100;
                    currentProp.Data.Parent.Prop.IsPositionFrozen = true;
                    currentProp.Data.Parent.Prop.IsCollisionEnabled = false;
                    foreach (ChildrenCraft childrenCraft in currentProp.Data.Children)
                    {
                        childrenCraft.Prop = World.CreateProp(childrenCraft.PropName, Vector3.Zero, false, false);
                        childrenCraft.Prop.Opacity = 100;
                        childrenCraft.Prop.IsPositionFrozen = true;
                        childrenCraft.Prop.IsCollisionEnabled = false;
                        childrenCraft.Prop.AttachTo(currentProp.Data.Parent.Prop, childrenCraft.Position, childrenCraft.Rotation);
                    }

                    if (currentProp.Data.Parent.Prop != null) PlacingStep = PlacingSteps.Placing;
                }
                else
                {
                    PlacingStep = PlacingSteps.Canceled;
                }

                break;
            // Casts a ray 10 units along the camera that hits only map geometry. The preview goes
            // to the hit point, or to the ray's end if nothing was hit.
            case PlacingSteps.Placing:
                var gameplayPos = GameplayCamera.Position;
                var farClipPlanePos = gameplayPos + GameplayCamera.ForwardVector * 10f; // 10f = my far clip plane

                List<Entity> ignoreEntities = [player, ZombiModDatas.Quadcopter?.Prop];
                
                var raycast = World.Raycast(gameplayPos, farClipPlanePos, IntersectFlags.Map);
                Vector3 hitPos = raycast.DidHit ? raycast.HitPosition : farClipPlanePos;

                // Duck flips ground alignment. The button is removed and added back so the changed
                // label shows in the Craft menu's hints.
                if (Game.IsControlJustPressed(Control.Duck))
                {
                    AlignRotToGround = !AlignRotToGround;
                    CraftMenu.Buttons.Remove(AlignRot_I);
                    AlignRot_I.Description = "Align Rotation " + (AlignRotToGround ? "On" : "Off");
                    CraftMenu.Buttons.Add(AlignRot_I);
                }

                if (currentProp.Data.Parent.Prop != null)
                {
                    currentProp.Data.Parent.Prop.Position = hitPos;
                    // Uses the ray's surface normal only when it hit and alignment is on;
                    // otherwise it uses world up. The camera's forward or right axis, chosen by
                    // Parent.Forward, is flattened onto that plane and used as the facing for
                    // LookRotation.
                    Vector3 groundNormal = raycast.DidHit && AlignRotToGround ? raycast.SurfaceNormal: Vector3.WorldUp;

                    Vector3 cameraAxis = currentProp.Data.Parent.Forward ? GameplayCamera.ForwardVector : GameplayCamera.RightVector;
                    Vector3 projectedForward = Vector3.ProjectOnPlane(cameraAxis, groundNormal).Normalized;

                    Quaternion rot = Quaternion.LookRotation(projectedForward, groundNormal);

                    currentProp.Data.Parent.Prop.Rotation = rot.ToEuler(EulerRotationOrder.YXZ);
                }

                // Context places the build. A new PlacedCraftData gets freshly spawned persistent
                // props at the preview's position and rotation, and the children are copied and
                // attached, then detached unless KeepAttach is set. One item is then consumed, the
                // data is saved, the placed menu is rebuilt and the preview is deleted.
                if (Game.IsControlJustPressed(Control.Context))
                {
                    currentProp.Data.Parent.Prop.Opacity = 255;
                    currentProp.Data.Parent.Prop.IsCollisionEnabled = true;

                    // The build type is the Craft list index plus one, so the first row becomes
                    // (CraftType)1. The list order must therefore follow the CraftType values.
                    PlacedCraftData placedCraft = new()
                    {
                        Name = CraftMenu.SelectedItem.Title,
                        Type = (CraftType)CraftMenu.SelectedIndex + 1,
                    };
                    // The recipe dictionary is shared with the backpack entry, not copied.
                    // Dismantle later refunds from it.
                    placedCraft.Data.Recipe = currentProp.Data.Recipe;
                    
                    placedCraft.Position = currentProp.Data.Parent.Prop.Position;
                    placedCraft.Rotation = currentProp.Data.Parent.Prop.Rotation;
                    placedCraft.Data.Parent.PropName = currentProp.Data.Parent.PropName;
                    placedCraft.Data.Parent.Forward = currentProp.Data.Parent.Forward;
                    placedCraft.Data.Parent.Frozen = currentProp.Data.Parent.Frozen;
                    placedCraft.Data.Parent.Collision = currentProp.Data.Parent.Collision;
                    placedCraft.Data.Parent.Prop = World.CreateProp(currentProp.Data.Parent.PropName, Vector3.Zero, false, false);
                    placedCraft.Data.Parent.Prop.Position = placedCraft.Position;
                    placedCraft.Data.Parent.Prop.Rotation = placedCraft.Rotation;
                    placedCraft.Data.Parent.Prop.IsPersistent = true;
                    placedCraft.Data.Parent.Prop.IsPositionFrozen = currentProp.Data.Parent.Frozen;
                    placedCraft.Data.Parent.Prop.IsCollisionEnabled =  true;
                    foreach (ChildrenCraft childrenCraft in currentProp.Data.Children)
                    {
                        ChildrenCraft subChildren = new()
                        {
                            Position = childrenCraft.Position,
                            Rotation = childrenCraft.Rotation,
                            PropName = childrenCraft.PropName,
                            Forward = childrenCraft.Forward,
                            Frozen = childrenCraft.Frozen,
                            Collision = childrenCraft.Collision,
                            KeepAttach = childrenCraft.KeepAttach

                        };
                        subChildren.Prop = World.CreateProp(childrenCraft.PropName, Vector3.Zero, false, false);
                        subChildren.Prop.IsPersistent = true;
                        subChildren.Prop.IsPositionFrozen = childrenCraft.Frozen;
                        subChildren.Prop.AttachTo(placedCraft.Data.Parent.Prop, childrenCraft.Position, childrenCraft.Rotation);
                        if (!childrenCraft.KeepAttach) subChildren.Prop.Detach();

                        placedCraft.Data.Children.Add(subChildren);
                    }

                    ZombiModDatas.PlacedCrafts.Add(placedCraft);
                    JsonDatas.AddRemoveLoot(CraftMenu.SelectedItem.Title, 1, false);
                    JsonDatas.SaveJson();
                    UpdatePlacedMenu();
                    CraftMenu.SelectedItem.AltTitle = JsonDatas.GetSourceCount(CraftMenu.SelectedItem.Title).ToString() + "/" + JsonDatas.GetBackpackMax().ToString();

                    if (currentProp.Data.Parent.Prop != null)
                        currentProp.Data.Parent.Prop.Delete();
                    foreach (ChildrenCraft childrenCraft in currentProp.Data.Children)
                        if (childrenCraft.Prop != null)
                            childrenCraft.Prop.Delete();

                    // Placed sends the next frame back to CreateProps, which spawns a new preview
                    // if any of the build remain, or cancels.
                    PlacingStep = PlacingSteps.Placed;
                }
                break;
            case PlacingSteps.Placed:
                PlacingStep = PlacingSteps.CreateProps;
                break;
            // Deletes the preview props and goes idle, so no preview is left after the Craft list
            // closes.
            case PlacingSteps.Canceled:
                if (currentProp.Data.Parent.Prop != null)
                    currentProp.Data.Parent.Prop.Delete();
                foreach (ChildrenCraft childrenCraft in currentProp.Data.Children)
                    if (childrenCraft.Prop != null)
                        childrenCraft.Prop.Delete();
                PlacingStep = PlacingSteps.None;
                break;
            default:
                break;
        }


        // The pool is not processed until the player exists, is alive and has a valid, loaded
        // model. After that the flag stays set.
        if (!Initialised)
        {
            // If all needed game components are available...
            if (player.Exists() && player.IsAlive && player.Model.IsValid && player.Model.IsLoaded)
            {
                Initialised = true;
            }
        }
        else
        {
            pool.Process();
        }

    }

    /// <summary>
    /// Tells OnTick which action should get the confirmed keyboard text.
    /// </summary>
    public enum KeyboardCaller
    {
        None,
        RenameBodyGuard,
        SaveOutfit,
        DeleteOutfit,
        RenameVehicle,
    }
    /// <summary>
    /// The steps that OnTick's placement switch moves through.
    /// </summary>
    public enum PlacingSteps
    {
        None,
        CreateProps,
        Placing,
        Placed,
        Canceled
    }
    /// <summary>
    /// Shared keyboard state: CallScreen sets it, and OnTick reads and clears it.
    /// </summary>
    public static KeyboardCaller caller = KeyboardCaller.None;
    public static bool showKeyboard = false;
    public static string InputText = "";

    /// <summary>
    /// Marks the keyboard as open and records who asked, then shows the game's on-screen keyboard
    /// prefilled with defaultValue. The result is collected by polling in OnTick.
    /// </summary>
    public static void CallScreen(KeyboardCaller keyboardCaller, string defaultValue = "")
    {
        showKeyboard = true;
        caller = keyboardCaller;
        Function.Call(Hash.DISPLAY_ONSCREEN_KEYBOARD, true, "FMMC_KEY_TIP8", "", defaultValue, "", "", "", 64);
    }

    /// <summary>
    /// Stays false until OnTick finds the player ready. Until then the pool is not processed.
    /// </summary>
    private bool Initialised;

    /// <summary>
    /// Reads the menu key from settings in a form such as "SHIFT+F7". The modifier parts must match
    /// the held modifiers exactly, so Shift+F7 opens the menu but Shift+Ctrl+F7 does not. A key
    /// name that does not parse does nothing. A match hides all menus if any are open, and
    /// otherwise shows the root menu.
    /// </summary>
    private void OnKeyDown(object sender, KeyEventArgs e)
    {

        string Key = JsonDatas.ZombiModDatas.Settings.MenuKey;

        bool shift = Key.Contains("SHIFT+");
        bool ctrl = Key.Contains("CTRL+");
        bool alt = Key.Contains("ALT+");
        string mainKeyString = Key.Replace("SHIFT+", "").Replace("CTRL+", "").Replace("ALT+", "");

        if (Enum.TryParse<Keys>(mainKeyString, out Keys mainKey))
        {
            bool pressedShift = (System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0;
            bool pressedCtrl = (System.Windows.Forms.Control.ModifierKeys & Keys.Control) != 0;
            bool pressedAlt = (System.Windows.Forms.Control.ModifierKeys & Keys.Alt) != 0;

            if (shift == pressedShift && ctrl == pressedCtrl && alt == pressedAlt && e.KeyCode == mainKey)
            {
                if (pool.AreAnyVisible)
                {
                    pool.HideAll();
                }
                else
                {
                    menu.Visible = true;
                }
            }
        }
    }
}
