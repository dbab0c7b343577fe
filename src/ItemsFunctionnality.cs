/*
 * Runs the interactions with crafting stations and other placed props, and keeps the worn backpack
 * prop in place, on every script tick. On the first tick it rebuilds each saved placed craft: it
 * deletes any props already at the saved spots, then spawns the parent prop and its children from
 * the save data. On later ticks it shows a context prompt near each station. A press stores that
 * entry in the static currentItem and sets interactionState. A switch then walks the player to the
 * station, opens its menu, draws the recipe side panel, and returns to None once the player moves
 * or every menu is closed. The nested Workbench, Campfire, Storage and QuadcopterTable classes
 * build their menus in their constructors and add them to the shared pool. Their handlers change
 * backpack counts through JsonDatas.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LemonUI.Elements;
using LemonUI.Menus;
using static DracarysModHelper;
using Font = GTA.UI.Font;
using Screen = GTA.UI.Screen;

public class ItemsFunctionnality : Script
{
    /// <summary>
    /// Recipe side panel drawn beside the gunsmith menu, but only while GunsmithMenu.CanDraw is
    /// true in the GunsmithBenchMenu state.
    /// </summary>
    public static SecondaryMenu GunsmithSMenu = new SecondaryMenu(new string[] {
            JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),
            JsonDatas.GetSourceName(JsonDatas.SourceType.Paint),
            JsonDatas.GetSourceName(JsonDatas.SourceType.Metal),
            JsonDatas.GetSourceName(JsonDatas.SourceType.Silencer),
            JsonDatas.GetSourceName(JsonDatas.SourceType.Flashlight),
        })
    { IsRecipe = true };
    public static SecondaryMenu WorkbenchSMenu = new SecondaryMenu(new string[]
        {
            JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts),
        });
    /// <summary>
    /// Starts with the Cook layout of the campfire panel. The campfire menu's SelectedIndexChanged
    /// handler replaces these elements whenever the highlighted entry changes.
    /// </summary>
    public static SecondaryMenu CampfireSMenu = new SecondaryMenu(new string[]
        {
            JsonDatas.GetSourceName(JsonDatas.SourceType.RawFood),
            JsonDatas.GetSourceName(JsonDatas.SourceType.CleanWater),
            "Campfire arrow",
            JsonDatas.GetSourceName(JsonDatas.SourceType.CookedFood),
        })
    { IsRecipe = true };
    /// <summary>
    /// One recipe panel shared by every quadcopter table action. Whichever item is selected or
    /// opened last loads its recipe here, and the Activated handlers check and consume exactly the
    /// counts these elements hold at that moment.
    /// </summary>
    public static SecondaryMenu QT_SMenu = new SecondaryMenu(new string[]
        {
            JsonDatas.GetSourceName(JsonDatas.SourceType.Electronic),
            JsonDatas.GetSourceName(JsonDatas.SourceType.Metal),
            JsonDatas.GetSourceName(JsonDatas.SourceType.Plastic),
            JsonDatas.GetSourceName(JsonDatas.SourceType.Battery),
        })
    { IsRecipe = true };

    /// <summary>
    /// States of the per-tick interaction machine. A station state such as Workbench walks the
    /// player to the station. The matching Menu state keeps its menu open until the player moves or
    /// every menu closes. Cook and CookLoop play the same two roles for the campfire. Sleep and
    /// Gate do their work in a single tick and return to None.
    /// </summary>
    public enum CraftInteractionState
    {
        None,
        Door,
        Cook,
        CookLoop,
        CookExit,
        Sleep,
        Gate,
        Workbench,
        WorkbenchMenu,
        GunsmithBench,
        GunsmithBenchMenu,
        Storage,
        StorageMenu,
        QT,
        QT_Menu,
    }
    /// <summary>
    /// Prompts are shown and Context presses are read only while this is None. Each station state
    /// returns it to None when it finishes or is abandoned.
    /// </summary>
    public CraftInteractionState interactionState = CraftInteractionState.None;
    /// <summary>
    /// Each of these station objects adds its menus to the global pool in its own constructor, so
    /// the menus exist as soon as the script instance is created.
    /// </summary>
    public Campfire CampfireMenu = new Campfire();
    public Workbench WorkbenchMenu = new Workbench();

    public Storage StorageMenu = new Storage();
    public static bool init = false;
    /// <summary>
    /// The placed craft the player last chose with Context. It is static because the nested Storage
    /// handlers read and change its Storage dictionary directly, so a storage menu always acts on
    /// the last chosen storage prop.
    /// </summary>
    public static PlacedCraftData currentItem = new PlacedCraftData();

    /// <summary>
    /// Everything runs from OnTick. Nothing is spawned until the first tick after construction.
    /// </summary>
    public ItemsFunctionnality()
    {
        Tick += OnTick;
    }
    public class Workbench
    {
        /// <summary>
        /// The nested classes use global::Menu because a member named Menu here would otherwise
        /// hide the top-level Menu class and its shared pool.
        /// </summary>
        public NativeMenu Menu = new NativeMenu("Workbench");
        public NativeMenu Crafts = new NativeMenu("Workbench", "Crafts");
        public NativeMenu Upgrade = new NativeMenu("Workbench", "Upgrade");
        /// <summary>
        /// Starts empty. Selecting a craft entry or opening the upgrade menu fills it with that
        /// recipe's sources and required counts.
        /// </summary>
        public SecondaryMenu SecondaryMenu = new SecondaryMenu(new string[] { })
        {
            IsRecipe = true
        };
        /// <summary>
        /// Set to true when a recipe is loaded into SecondaryMenu and to false when either submenu
        /// closes. The WorkbenchMenu state draws the panel only while this is true.
        /// </summary>
        public bool CanDraw = false;

        /// <summary>
        /// Entry N is the recipe paid at backpack level N to reach level N+1. For example, at level
        /// 0 the player pays 4 cloth, 2 plastic and 1 metal and moves to level 1. The level 2 entry
        /// has an empty recipe, so at that level the MaxLevel check alone decides.
        /// </summary>
        public List<UpgradeMenuRecipe> Upgrades = new List<UpgradeMenuRecipe>()
        {
            new UpgradeMenuRecipe(0, new Dictionary<string, int>()
            {
                {JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth), 4},
                {JsonDatas.GetSourceName(JsonDatas.SourceType.Plastic), 2},
                {JsonDatas.GetSourceName(JsonDatas.SourceType.Metal), 1},
            }),
            new UpgradeMenuRecipe(1, new Dictionary<string, int>()
            {
                {JsonDatas.GetSourceName(JsonDatas.SourceType.Cloth), 6},
                {JsonDatas.GetSourceName(JsonDatas.SourceType.Plastic), 3},
                {JsonDatas.GetSourceName(JsonDatas.SourceType.Metal), 2},
            }),
            new UpgradeMenuRecipe(2, new Dictionary<string, int>()
            {
            }),
        };
        /// <summary>
        /// All three menus go into the shared pool with the mouse disabled. Each banner is replaced
        /// by a plain colored rectangle of the same position and size.
        /// </summary>
        public Workbench()
        {
            var menus = new List<NativeMenu>() { Menu, Crafts, Upgrade };
            foreach (var m in menus)
            {
                global::Menu.pool.Add(m);
                m.MouseBehavior = MenuMouseBehavior.Disabled;
                m.HeaderBehavior = HeaderBehavior.BannerOnly;

                ScaledRectangle banner = new ScaledRectangle(m.Banner.Position, m.Banner.Size);
                banner.Color = Color.FromArgb(88, 81, 73);
                m.Banner = banner;
            }
            Menu.AddSubMenu(Crafts);
            Menu.AddSubMenu(Upgrade);
            Menu.CloseOnInvalidClick = true;

            // Mouse input on both submenus is switched off again whenever the root workbench menu
            // closes.
            Menu.Closed += (a, b) =>
            {
                Crafts.MouseBehavior = MenuMouseBehavior.Disabled;
                Upgrade.MouseBehavior = MenuMouseBehavior.Disabled;
            };
            // Both submenus are rebuilt each time they open, so their counts and recipes reflect
            // the backpack at that moment.
            Crafts.Opening += (a, b) =>
            {
                UpdateCraftMenu();
            };
            Upgrade.Opening += (a, b) =>
            {
                UpdateUpgradeMenu();
            };
            // Closing a submenu stops the side panel from drawing until another recipe is loaded.
            Crafts.Closing += (a, b) =>
            {
                CanDraw = false;
            };
            Upgrade.Closing += (a, b) =>
            {
                CanDraw = false;
            };
        }
        /// <summary>
        /// Lists only backpack entries whose SourceType is 2. Each entry is a new item whose
        /// handlers capture that entry, because each foreach pass gets a fresh craftItem variable.
        /// </summary>
        public void UpdateCraftMenu()
        {
            Crafts.Clear();
            foreach (var craftItem in JsonDatas.ZombiModDatas.Player.Backpack.Items.Where(b => b.Value.SourceType == 2))
            {
                NativeItem CraftMenuItem = new NativeItem(craftItem.Key);
                CraftMenuItem.Title = craftItem.Key;
                CraftMenuItem.LeftBadgeSet = new BadgeSet("zombimod", craftItem.Key, craftItem.Key);
                // The right-hand text shows the owned count over the backpack cap, for example
                // "3/10".
                CraftMenuItem.AltTitle = JsonDatas.GetSourceCount(craftItem.Key) + "/" + JsonDatas.GetBackpackMax();
                // Highlighting an entry loads its recipe into the side panel. Each element looks
                // up its own count by Source, so every recipe key gets exactly one element.
                CraftMenuItem.Selected += (c, d) =>
                {
                    var recipe = craftItem.Value.Recipe;
                    SecondaryMenu.UpdateElements(recipe.Keys.ToArray());
                    foreach (var el in SecondaryMenu.Elements)
                    {
                        el.RecipeCount = recipe[el.Source];
                        el.ShowType = ElementShowType.Full;
                    }
                    CanDraw = true;
                };
                CraftMenuItem.Activated += (c, d) =>
                {
                    // A craft needs room for one more of the product and enough of every
                    // ingredient. For example, with a recipe of {Metal: 2}, 3 metal owned, 0 of
                    // the product and a cap of 10, the craft leaves 1 metal and 1 of the product.
                    bool canCraft = JsonDatas.GetSourceCount(craftItem.Key) < JsonDatas.GetBackpackMax();
                    foreach (var ressource in craftItem.Value.Recipe)
                    {
                        if (JsonDatas.GetSourceCount(ressource.Key) < ressource.Value)
                        {
                            canCraft = false;
                        }
                    }
                    // Every check runs before anything is removed, so a failed craft changes
                    // nothing.
                    if (canCraft)
                    {
                        foreach (var ressource in craftItem.Value.Recipe)
                        {
                            JsonDatas.AddRemoveLoot(ressource.Key, ressource.Value, false);
                        }
                        JsonDatas.AddRemoveLoot(craftItem.Key, 1, true);
                        CraftMenuItem.AltTitle = JsonDatas.GetSourceCount(craftItem.Key) + "/" + JsonDatas.GetBackpackMax();
                    }
                };
                Crafts.Add(CraftMenuItem);
            }
        }
        /// <summary>
        /// Adds one entry, and only for the recipe whose Level equals the current backpack level.
        /// At any level with no matching entry the menu stays empty.
        /// </summary>
        public void UpdateUpgradeMenu()
        {
            Upgrade.Clear();
            foreach (var upgrade in Upgrades)
            {
                NativeItem BpItem = new NativeItem("Backpack");
                BpItem.Title = "Backpack";
                // Shows the level that this upgrade leads to, which is the current level plus one.
                BpItem.AltTitle = (JsonDatas.ZombiModDatas.Player.Backpack.Level + 1).ToString();
                if (upgrade.Level == JsonDatas.ZombiModDatas.Player.Backpack.Level)
                {
                    var recipe = upgrade.Recipe;
                    // Loading the recipe here, rather than on Selected, shows the panel as soon as
                    // the submenu opens, because this is the only entry.
                    SecondaryMenu.UpdateElements(recipe.Keys.ToArray());
                    foreach (var el in SecondaryMenu.Elements)
                    {
                        el.RecipeCount = recipe[el.Source];
                        el.ShowType = ElementShowType.Full;
                    }
                    CanDraw = true;
                    BpItem.Activated += (c, d) =>
                    {
                        // The MaxLevel check comes first, and the ingredient checks can still
                        // clear canCraft after it.
                        bool canCraft = JsonDatas.ZombiModDatas.Player.Backpack.Level < JsonDatas.ZombiModDatas.Player.Backpack.MaxLevel;
                        foreach (var ressource in upgrade.Recipe)
                        {
                            if (JsonDatas.GetSourceCount(ressource.Key) < ressource.Value)
                            {
                                canCraft = false;
                            }
                        }
                        if (canCraft)
                        {
                            foreach (var ressource in upgrade.Recipe)
                            {
                                JsonDatas.AddRemoveLoot(ressource.Key, ressource.Value, false);
                            }
                            // The level rises only after every ingredient is removed.
                            // UpdateBackpack then swaps the worn prop for the new level's model
                            // and saves. Rebuilding the menu then shows the next level's recipe.
                            JsonDatas.ZombiModDatas.Player.Backpack.Level++;
                            UpdateBackpack();
                            UpdateUpgradeMenu();
                        }
                    };
                    Upgrade.Add(BpItem);
                }
            }
        }
        /// <summary>
        /// Pairs a backpack level with the sources and counts paid to upgrade from that level.
        /// </summary>
        public class UpgradeMenuRecipe
        {
            public int Level { get; set; }
            public Dictionary<string, int> Recipe { get; set; }

            public UpgradeMenuRecipe(int level, Dictionary<string, int> recipe)
            {
                Level = level;
                Recipe = recipe;
            }
        }

    }
    public class Campfire
    {
        public NativeMenu Menu = new NativeMenu("Campfire");

        public NativeItem PurifyItem = new NativeItem("Purify");
        public NativeItem CookItem = new NativeItem("Cook");

        public Campfire()
        {
            // The campfire has one flat menu. Index 0 is Purify and index 1 is Cook, which is the
            // order the items are added below.
            global::Menu.pool.Add(Menu);
            Menu.MouseBehavior = MenuMouseBehavior.Disabled;
            Menu.HeaderBehavior = HeaderBehavior.BannerOnly;
            ScaledRectangle banner = new ScaledRectangle(Menu.Banner.Position, Menu.Banner.Size);
            banner.Color = Color.FromArgb(88, 81, 73);
            Menu.Banner = banner;

            // Reloads the four-slot side panel for the highlighted action: two inputs, then the
            // "Campfire arrow" slot, which is shown with ShowType None, then the output, which is
            // shown against the backpack cap.
            Menu.SelectedIndexChanged += (a, b) =>
            {
                List<string> ingredients = new List<string>();
                switch (Menu.SelectedIndex)
                {
                    case 0:
                        ingredients = new List<string>()
                {
                    JsonDatas.GetSourceName(JsonDatas.SourceType.Bottle),
                    JsonDatas.GetSourceName(JsonDatas.SourceType.Water),
                    "Campfire arrow",
                    JsonDatas.GetSourceName(JsonDatas.SourceType.CleanWater),
                };
                        CampfireSMenu.UpdateElements(ingredients.ToArray());
                        // The counts match what PurifyItem consumes: 1 bottle and 1 water for 1
                        // clean water.
                        CampfireSMenu.Elements[0].RecipeCount = 1;
                        CampfireSMenu.Elements[1].RecipeCount = 1;
                        CampfireSMenu.Elements[2].ShowType = ElementShowType.None;
                        CampfireSMenu.Elements[3].ShowType = ElementShowType.BackpackMax;
                        break;
                    case 1:
                        ingredients = new List<string>()
                {
                    JsonDatas.GetSourceName(JsonDatas.SourceType.RawFood),
                    JsonDatas.GetSourceName(JsonDatas.SourceType.CleanWater),
                    "Campfire arrow",
                    JsonDatas.GetSourceName(JsonDatas.SourceType.CookedFood),
                };
                        CampfireSMenu.UpdateElements(ingredients.ToArray());
                        // The counts match what CookItem consumes: 2 raw food and 2 clean water
                        // for 1 cooked food.
                        CampfireSMenu.Elements[0].RecipeCount = 2;
                        CampfireSMenu.Elements[1].RecipeCount = 2;
                        CampfireSMenu.Elements[2].ShowType = ElementShowType.None;
                        CampfireSMenu.Elements[3].ShowType = ElementShowType.BackpackMax;
                        break;
                }
            };
            PurifyItem.Title = "Purify water";
            CookItem.Title = "Cook";
            PurifyItem.Activated += (a, b) =>
            {
                // Purifying needs one bottle and one water, and clean water below the backpack
                // cap. For example, with 1 bottle, 3 water, 0 clean water and a cap of 10, the
                // result is 0 bottles, 2 water and 1 clean water.
                bool hasBottle = JsonDatas.GetSourceCount(JsonDatas.GetSourceName(JsonDatas.SourceType.Bottle)) >= 1;
                bool hasWater = JsonDatas.GetSourceCount(JsonDatas.GetSourceName(JsonDatas.SourceType.Water)) >= 1;
                bool belowMax = JsonDatas.GetSourceCount(JsonDatas.GetSourceName(JsonDatas.SourceType.CleanWater)) < JsonDatas.GetBackpackMax();
                if (hasBottle && hasWater && belowMax)
                {
                    JsonDatas.AddRemoveLoot(JsonDatas.GetSourceName(JsonDatas.SourceType.Bottle), 1, false);
                    JsonDatas.AddRemoveLoot(JsonDatas.GetSourceName(JsonDatas.SourceType.Water), 1, false);
                    JsonDatas.AddRemoveLoot(JsonDatas.GetSourceName(JsonDatas.SourceType.CleanWater), 1, true);
                }
            };
            CookItem.Activated += (a, b) =>
            {
                // Cooking turns 2 raw food and 2 clean water into 1 cooked food, and only while
                // cooked food is below the backpack cap.
                bool hasFood = JsonDatas.GetSourceCount(JsonDatas.GetSourceName(JsonDatas.SourceType.RawFood)) >= 2;
                bool hasWater = JsonDatas.GetSourceCount(JsonDatas.GetSourceName(JsonDatas.SourceType.CleanWater)) >= 2;
                bool belowMax = JsonDatas.GetSourceCount(JsonDatas.GetSourceName(JsonDatas.SourceType.CookedFood)) < JsonDatas.GetBackpackMax();
                if (hasFood && hasWater && belowMax)
                {
                    JsonDatas.AddRemoveLoot(JsonDatas.GetSourceName(JsonDatas.SourceType.RawFood), 2, false);
                    JsonDatas.AddRemoveLoot(JsonDatas.GetSourceName(JsonDatas.SourceType.CleanWater), 2, false);
                    JsonDatas.AddRemoveLoot(JsonDatas.GetSourceName(JsonDatas.SourceType.CookedFood), 1, true);
                }
            };

            Menu.Add(PurifyItem);
            Menu.Add(CookItem);
            // Selection is set only after both items are added, so index 0 exists.
            Menu.SelectedIndex = 0;
        }
    }
    public class Storage
    {
        public NativeMenu Menu = new NativeMenu("Storage");
        /// <summary>
        /// Cap on the count of each source kept in a storage prop. It is applied per key, not to
        /// the total.
        /// </summary>
        public int MaxStorage = 20;
        public Storage()
        {
            {
                global::Menu.pool.Add(Menu);
                Menu.Name = "Storage";
                Menu.MouseBehavior = MenuMouseBehavior.Disabled;
                Menu.HeaderBehavior = HeaderBehavior.Normal;
                ScaledRectangle banner = new ScaledRectangle(Menu.Banner.Position, Menu.Banner.Size);
                banner.Color = Color.FromArgb(70, 70, 70);
                Menu.Banner = banner;
                // Store and Pick share the root banner object and join the pool as submenus. Each
                // rebuilds its items from current data on Opening.
                NativeMenu Add = new NativeMenu("Storage");
                Add.Name = "Store";
                Add.Banner = banner;

                NativeMenu Pick = new NativeMenu("Storage");
                Pick.Name = "Pick";
                Pick.Banner = banner;

                global::Menu.pool.Add(Add);
                global::Menu.pool.Add(Pick);

                Menu.AddSubMenu(Pick);
                Menu.AddSubMenu(Add);

                // Lists what the chosen storage holds. A missing dictionary is created and
                // assigned in the same expression, and keys with a count of 0 are left out.
                Pick.Opening += (a, b) =>
                {
                    Pick.Clear();
                    foreach (var item in currentItem.Storage ?? (currentItem.Storage = new Dictionary<string, int>()))
                    {
                        NativeItem MenuItem = new NativeItem(item.Key);
                        MenuItem.Title = item.Key;
                        MenuItem.LeftBadgeSet = new BadgeSet("zombimod", item.Key, item.Key);
                        MenuItem.AltTitle = currentItem.Storage[item.Key] + "/" + MaxStorage;
                        MenuItem.Activated += (c, d) =>
                        {
                            // Nothing moves when the backpack already holds the cap of this
                            // source.
                            if (JsonDatas.GetSourceCount(item.Key) == JsonDatas.GetBackpackMax())
                                return;

                            // Moves one unit from storage to the backpack. For example, a stored
                            // count of 5 becomes 4 and the backpack gains 1.
                            if (currentItem.Storage[item.Key] > 0)
                            {
                                currentItem.Storage[item.Key]--;
                                JsonDatas.AddRemoveLoot(item.Key, 1, true);
                                MenuItem.AltTitle = currentItem.Storage[item.Key] + "/" + MaxStorage;
                                if (currentItem.Storage[item.Key] == 0)
                                {
                                    // The selection is read before Remove. When the last row is
                                    // removed, the selection is pulled back to the new last row.
                                    // For example, with 3 rows and row 2 selected, removing it
                                    // leaves 2 rows with row 1 selected.
                                    bool shouldDecrement = Pick.SelectedIndex == Pick.Items.Count - 1;
                                    Pick.Remove(MenuItem);
                                    if (shouldDecrement && Pick.Items.Count > 0)
                                        Pick.SelectedIndex = Pick.Items.Count - 1;
                                }
                            }
                            else
                            {
                                // An entry already at 0 is just dropped from the list.
                                Pick.Remove(MenuItem);
                            }
                        };

                        if (item.Value != 0)
                        {
                            Pick.Add(MenuItem);
                        }
                    }
                };
                Add.Opening += (a, b) =>
                {
                    Add.Clear();
                    // Lists every backpack source with a nonzero count. Activating one moves one
                    // unit into the chosen storage.
                    foreach (var item in JsonDatas.ZombiModDatas.Player.Backpack.Items)
                    {
                        NativeItem MenuItem = new NativeItem(item.Key);
                        MenuItem.Title = item.Key;
                        MenuItem.LeftBadgeSet = new BadgeSet("zombimod", item.Key, item.Key);
                        MenuItem.AltTitle = JsonDatas.GetSourceCount(item.Key) + "/" + JsonDatas.GetBackpackMax();
                        MenuItem.Activated += (c, d) =>
                        {
                            // The dictionary and key are created on first use. A key added just
                            // now starts at 0, so the cap check applies only to keys that already
                            // exist.
                            if (currentItem.Storage == null)
                                currentItem.Storage = new Dictionary<string, int>();
                            if (!currentItem.Storage.ContainsKey(item.Key))
                                currentItem.Storage.Add(item.Key, 0);
                            else if (currentItem.Storage[item.Key] == MaxStorage)
                                return;
                            // For example, with 2 in the backpack and 19 stored, one press gives 1
                            // and 20. A further press on that key returns early at the cap.
                            if (JsonDatas.GetSourceCount(item.Key) > 0)
                            {
                                currentItem.Storage[item.Key]++;
                                JsonDatas.AddRemoveLoot(item.Key, 1, false);
                                MenuItem.AltTitle = JsonDatas.GetSourceCount(item.Key) + "/" + JsonDatas.GetBackpackMax();
                                if (JsonDatas.GetSourceCount(item.Key) == 0)
                                {
                                    // Same selection fix as in Pick. When the backpack count of
                                    // this source reaches 0, its row is removed and the selection
                                    // moves to the new last row if it had been on the last one.
                                    bool shouldDecrement = Add.SelectedIndex == Add.Items.Count - 1;
                                    Add.Remove(MenuItem);
                                    if (shouldDecrement && Add.Items.Count > 0)
                                        Add.SelectedIndex = Add.Items.Count - 1;
                                }
                            }
                            else
                            {
                                Add.Remove(MenuItem);
                            }
                        };
                        if (JsonDatas.GetSourceCount(item.Key) != 0)
                            Add.Add(MenuItem);
                    }
                };
            }
        }
    }
    /// <summary>
    /// The menu changes with the save. Without a quadcopter only a craft entry is shown. With one,
    /// the Weapons submenu and a Flashlight entry are shown.
    /// </summary>
    public class QuadcopterTable
    {
        public NativeMenu Menu = new NativeMenu("Quadcopter table");
        /// <summary>
        /// Decides whether the QT_Menu state draws QT_SMenu. It is cleared while a submenu entry is
        /// highlighted and when the Weapons submenu closes.
        /// </summary>
        public bool CanDraw = true;

        public NativeMenu Weapons = new NativeMenu("Quadcopter table", "Weapons");
        public NativeItem Flashlight = new NativeItem("Flashlight");
        public NativeItem Silencer = new NativeItem("Silencer");
        public NativeItem ShootingRange = new NativeItem("Shooting Range");

        public QuadcopterTable()
        {
            global::Menu.pool.Add(Menu);
            Menu.MouseBehavior = MenuMouseBehavior.Disabled;
            global::Menu.pool.Add(Weapons);
            Weapons.MouseBehavior = MenuMouseBehavior.Disabled;
            Menu.HeaderBehavior = HeaderBehavior.BannerOnly;

            // The menu is cleared and rebuilt on every opening, so the entries added by
            // InitAlreadyHave do not pile up.
            Menu.Opening += (a, b) =>
            {
                Menu.Clear();
                if (JsonDatas.ZombiModDatas.Quadcopter == null)
                {
                    var CraftItem = new NativeItem("Craft Quadcopter");
                    Menu.Add(CraftItem);
                    // The craft entry uses QT_Recipes[0]. Its counts are loaded into the shared
                    // panel here, and the Activated check below reads them back from it.
                    QT_SMenu.UpdateElements(QuadcopterFunctionnality.QT_Recipes[0].Recipe.Keys.ToArray());
                    foreach (var e in QT_SMenu.Elements)
                    {
                        e.RecipeCount = QuadcopterFunctionnality.QT_Recipes[0].Recipe[e.Source];
                    }
                    CraftItem.Activated += (c, d) =>
                    {
                        bool canCraft = true;
                        foreach (var e in QT_SMenu.Elements)
                        {
                            // The check reads backpack counts straight from the Items collection,
                            // keyed by each element's Source.
                            if (JsonDatas.ZombiModDatas.Player.Backpack.Items[e.Source].Count < e.RecipeCount)
                                canCraft = false;
                        }
                        if (canCraft)
                        {
                            foreach (var e in QT_SMenu.Elements)
                            {
                                JsonDatas.AddRemoveLoot(e.Source, e.RecipeCount, false);
                            }
                            // The panel is emptied once the quadcopter exists. The menu is then
                            // rebuilt in place with the owned-quadcopter entries.
                            QT_SMenu.UpdateElements(new string[0]);
                            JsonDatas.ZombiModDatas.Quadcopter = new Quadcopter();
                            Menu.Clear();
                            InitAlreadyHave();
                        }
                    };
                }
                else
                {
                    InitAlreadyHave();
                }

            };
            Menu.SelectedIndexChanged += (a, b) =>
                {
                    // Hides the side panel while the Weapons submenu entry is highlighted, because
                    // that entry has no recipe of its own.
                    CanDraw = Menu.SelectedItem as NativeSubmenuItem is null;

                };
            Weapons.Opening += (a, b) =>
            {
                CanDraw = true;
                Weapons.Clear();

                // One entry per quadcopter weapon. The equipped one carries the badge.
                foreach (var weapon in QuadcopterFunctionnality.QT_Weapons)
                {
                    var weaponItem = new NativeItem(weapon.Value.Name);
                    if (JsonDatas.ZombiModDatas.Quadcopter.Weapon != null && JsonDatas.ZombiModDatas.Quadcopter.Weapon.WeaponEquiped == weapon.Key)
                    {
                        weaponItem.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                    }
                    weaponItem.Activated += (c, d) =>
                    {
                        // Choosing the weapon that is already equipped does nothing and costs
                        // nothing.
                        if (JsonDatas.ZombiModDatas.Quadcopter.Weapon != null && JsonDatas.ZombiModDatas.Quadcopter.Weapon.WeaponEquiped == weapon.Key)
                            return;
                        bool canCraft = true;
                        // Relies on this entry's Selected handler having loaded its recipe into
                        // QT_SMenu. The counts checked and consumed are whatever the panel holds
                        // at that moment.
                        foreach (var e in QT_SMenu.Elements)
                        {
                            if (JsonDatas.ZombiModDatas.Player.Backpack.Items[e.Source].Count < e.RecipeCount)
                            {
                                canCraft = false;
                            }
                        }
                        if (canCraft)
                        {
                            foreach (var e in QT_SMenu.Elements)
                            {
                                JsonDatas.AddRemoveLoot(e.Source, e.RecipeCount, false);
                            }
                            // Badges are cleared from every entry, so only the new weapon keeps
                            // one. A new QT_Weapon object replaces the previous one, and the save
                            // is written.
                            foreach (NativeItem i in Weapons.Items)
                            {
                                i.RightBadgeSet = null;
                            }
                            weaponItem.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                            JsonDatas.ZombiModDatas.Quadcopter.Weapon = new Quadcopter.QT_Weapon();
                            JsonDatas.ZombiModDatas.Quadcopter.Weapon.WeaponEquiped = weapon.Key;
                            JsonDatas.SaveJson();
                        }
                    };
                    weaponItem.Selected += (c, d) =>
                    {
                        QT_SMenu.UpdateElements(weapon.Value.Recipe.Keys.ToArray());
                        foreach (var e in QT_SMenu.Elements)
                        {
                            e.RecipeCount = weapon.Value.Recipe[e.Source];
                        }
                    };
                    Weapons.Add(weaponItem);
                }
            };
            Weapons.Closing += (a, b) => CanDraw = false;
            // Highlighting Flashlight loads QT_Recipes[1] into the shared panel for its Activated
            // check.
            Flashlight.Selected += (a, b) =>
            {
                QT_SMenu.UpdateElements(QuadcopterFunctionnality.QT_Recipes[1].Recipe.Keys.ToArray());
                foreach (var e in QT_SMenu.Elements)
                {
                    e.RecipeCount = QuadcopterFunctionnality.QT_Recipes[1].Recipe[e.Source];
                }
            };
            Flashlight.Activated += (a, b) =>
            {
                {
                    // The light can be crafted only once. After that, activating the entry does
                    // nothing.
                    if (JsonDatas.ZombiModDatas.Quadcopter.Light == null)
                    {
                        bool canCraft = true;
                        foreach (var e in QT_SMenu.Elements)
                        {
                            if (JsonDatas.ZombiModDatas.Player.Backpack.Items[e.Source].Count < e.RecipeCount)
                            {
                                canCraft = false;
                            }
                        }
                        if (canCraft)
                        {
                            foreach (var e in QT_SMenu.Elements)
                            {
                                JsonDatas.AddRemoveLoot(e.Source, e.RecipeCount, false);
                            }
                            Flashlight.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                            JsonDatas.ZombiModDatas.Quadcopter.Light = new Quadcopter.QT_Light();
                            JsonDatas.SaveJson();
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Appends the owned-quadcopter entries. Callers clear the menu first, so each entry
        /// appears once. The badge marks a light that is already crafted.
        /// </summary>
        public void InitAlreadyHave()
        {
            Menu.AddSubMenu(Weapons);
            Menu.Add(Flashlight);
            if (JsonDatas.ZombiModDatas.Quadcopter.Light != null)
            {
                Flashlight.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
            }
        }
    }
    /// <summary>
    /// The backpack prop attached to the player. UpdateBackpack replaces it, and OnTick checks that
    /// it is still attached.
    /// </summary>
    public static Prop CurrentBP = null;
    /// <summary>
    /// Scans every prop in the world and deletes any whose model matches a backpack name for levels
    /// 0 through MaxLevel inclusive, so no backpack from an earlier spawn is left behind.
    /// </summary>
    public static void DeleteZombimodBackpacks()
    {
        foreach (Prop bp in World.GetAllProps())
        {
            for (int i = 0; i <= JsonDatas.ZombiModDatas.Player.Backpack.MaxLevel; i++)
            {
                if (bp.Model == "prop_zombimod_bp_" + i)
                {
                    bp.Delete();
                }
            }
        }
    }
    /// <summary>
    /// Deletes all backpack props, then spawns the model for the current level and attaches it to
    /// the upper spine bone with the saved offset and rotation. Collision is turned off. The save
    /// is written on every call, even when zombies are disabled and no prop is made.
    /// </summary>
    public static void UpdateBackpack()
    {
        DeleteZombimodBackpacks();
        if (CurrentBP != null)
        {
            CurrentBP.Delete();
        }
        if (Zombies.IsZombiesEnabled)
        {
            Model model = "prop_zombimod_bp_" + JsonDatas.ZombiModDatas.Player.Backpack.Level.ToString();
            CurrentBP = World.CreateProp(model, player.Position, false, false);
            if (CurrentBP != null)
            {
                CurrentBP.IsPersistent = true;
                CurrentBP.IsCollisionEnabled = false;
                CurrentBP.AttachTo(player.Bones[Bone.SkelSpine3], JsonDatas.ZombiModDatas.Player.Backpack.Position, JsonDatas.ZombiModDatas.Player.Backpack.Rotation);
            }
        }
        JsonDatas.SaveJson();
    }
    /// <summary>
    /// The first tick rebuilds the saved world state once. Later ticks run the prompts, the blips
    /// and the interaction machine.
    /// </summary>
    private void OnTick(object sender, EventArgs e)
    {
        if (!init)
        {
            UpdateBackpack();

            foreach (var place in JsonDatas.ZombiModDatas.PlacedCrafts)
            {
                // A radius of 0.001 matches only a prop at the exact saved spot. Each child is
                // looked up the same way before the parent is deleted.
                Prop p = World.GetClosestProp(place.Position, 0.001f);
                if (p != null)
                {
                    foreach (var c in place.Data.Children)
                    {
                        // Turns the child's local offset into a world position along the parent's
                        // axes. For example, with the parent at (10, 20, 30) and right (1, 0, 0),
                        // forward (0, 1, 0) and up (0, 0, 1), an offset of (0.5, -1, 2) gives
                        // (10.5, 19, 32).
                        Vector3 pos = p.Position
                            + p.RightVector * c.Position.X
                            + p.ForwardVector * c.Position.Y
                            + p.UpVector * c.Position.Z;
                        Prop c2 = World.GetClosestProp(pos, 0.001f);
                        if (c2 != null)
                            c2.Delete();
                    }
                    p.Delete();
                }
                Model model = new Model(place.Data.Parent.PropName);
                // An entry whose model is missing keeps a null parent Prop. The later ticks drop
                // it from the save.
                if (!(model.IsInCdImage && model.IsValid))
                {
                    continue;
                }
                while (!model.IsLoaded) model.Request(500);
                place.Data.Parent.Prop = World.CreateProp(model, place.Position, false, false);
                // Position and rotation are set again after the spawn so the saved transform is
                // applied exactly.
                place.Data.Parent.Prop.Position = place.Position;
                place.Data.Parent.Prop.Rotation = place.Rotation;
                place.Data.Parent.Prop.IsPersistent = true;
                place.Data.Parent.Prop.IsPositionFrozen = place.Data.Parent.Frozen;
                foreach (var child in place.Data.Children)
                {
                    Model childmodel = new Model(child.PropName);
                    if (!(childmodel.IsInCdImage && childmodel.IsValid))
                    {
                        continue;
                    }
                    while (!childmodel.IsLoaded) childmodel.Request(500);
                    // The child is attached to put it at its offset from the parent. When
                    // KeepAttach is false it is then detached, so it stays at that spot as a free
                    // prop.
                    child.Prop = World.CreateProp(childmodel, place.Position, false, false);
                    child.Prop.AttachTo(place.Data.Parent.Prop, child.Position, child.Rotation);
                    if (!child.KeepAttach)
                        child.Prop.Detach();
                    child.Prop.IsCollisionEnabled = child.Collision;
                    child.Prop.IsPositionFrozen = child.Frozen;
                    child.Prop.IsPersistent = true;
                }
            }
            // This flag is static, so it is shared by every instance and the rebuild runs once.
            init = true;
        }
        else
        {
            // A backpack that has come off the player, for example after a model change, is
            // deleted and spawned again.
            if (CurrentBP != null && !CurrentBP.IsAttachedTo(player))
            {
                UpdateBackpack();
            }
            if (JsonDatas.ZombiModDatas.PlacedCrafts.Count > 0)
            {
                // The loop runs over a copy because RemoveAll below changes the list. The break
                // ends the pass right after that removal.
                foreach (var item in JsonDatas.ZombiModDatas.PlacedCrafts.ToList())
                {
                    // Placed crafts whose parent prop was never created (for example, its model
                    // was missing) are dropped from the save together, before the Edit build menu
                    // is rebuilt from the entries left.
                    if (item.Data.Parent.Prop == null)
                    {
                        JsonDatas.ZombiModDatas.PlacedCrafts.RemoveAll(placed => placed.Data.Parent.Prop == null);
                        JsonDatas.SaveJson();
                        Menu.UpdatePlacedMenu();
                        break;
                    }
                    if (interactionState == CraftInteractionState.None)
                    {
                        string text = string.Empty;
                        // Prompt radius in world units. Door handling uses it too, as the distance
                        // at which the leaf is unfrozen.
                        float Distance = 2f;
                        Vector3 TextPosition = item.Data.Parent.Prop.Position;
                        bool shouldDisplay = true;
                        switch (item.Type)
                        {
                            case CraftType.QuadcopterTable:
                                text = "use the quadcopter table";
                                break;
                            case CraftType.GunsmithBench:
                                text = "use the gunsmith bench";
                                break;
                            case CraftType.Campfire:
                                text = "use the campfire";
                                break;
                            case CraftType.Tent:
                                text = "sleep";
                                // The tent prompt sits 2.6 units behind the prop along its forward
                                // axis. The gate prompt sits 3.67 units along its right axis.
                                // Every other prompt is at the prop itself.
                                TextPosition += item.Data.Parent.Prop.ForwardVector * -2.6f;
                                break;
                            case CraftType.Gate:
                                text = "Open/Close the gate";
                                TextPosition += item.Data.Parent.Prop.RightVector * 3.67f;
                                break;
                            case CraftType.Workbench:
                                text = "use the workbench";
                                break;
                            case CraftType.Storage:
                                text = "store or pick items from storage";
                                break;
                            // A door never shows a prompt. Its first child is the moving leaf, so
                            // a door entry must have at least one child. A leaf whose model was
                            // missing at load was never made, and the door stands without it.
                            case CraftType.Door:
                                shouldDisplay = false;
                                if (item.Data.Children[0].Prop == null) break;
                                // Near the frame the leaf is unfrozen so it can swing. Once the
                                // player is farther away, the leaf takes the frame's rotation and
                                // is frozen again. The IsPositionFrozen check makes that reset
                                // happen only once each time the player leaves.
                                if (player.Position.DistanceTo(item.Data.Parent.Prop.Position) < Distance)
                                {
                                    item.Data.Children[0].Prop.IsPositionFrozen = false;
                                }
                                else if (!item.Data.Children[0].Prop.IsPositionFrozen)
                                {
                                    item.Data.Children[0].Prop.Rotation = item.Data.Parent.Prop.Rotation;
                                    item.Data.Children[0].Prop.IsPositionFrozen = true;
                                }
                                break;
                            default:
                                // Any other type skips both the prompt and Blips.
                                continue;
                        }
                        if (player.Position.DistanceTo(TextPosition) < Distance && shouldDisplay)
                        {
                            DracarysModHelper.HelpTextThisFrame(TextPosition, "Press  ~INPUT_CONTEXT~" + "to " + text);
                            if (Game.IsControlJustPressed(Control.Context))
                            {
                                // The chosen entry is kept so the state cases below, and the
                                // storage menu, act on this prop.
                                currentItem = item;
                                switch (currentItem.Type)
                                {
                                    case CraftType.GunsmithBench:
                                        interactionState = CraftInteractionState.GunsmithBench;
                                        break;
                                    case CraftType.Campfire:
                                        interactionState = CraftInteractionState.Cook;
                                        break;
                                    case CraftType.Tent:
                                        interactionState = CraftInteractionState.Sleep;
                                        break;
                                    case CraftType.Gate:
                                        interactionState = CraftInteractionState.Gate;
                                        break;
                                    case CraftType.Workbench:
                                        interactionState = CraftInteractionState.Workbench;
                                        break;
                                    case CraftType.Storage:
                                        interactionState = CraftInteractionState.Storage;
                                        break;
                                    case CraftType.QuadcopterTable:
                                        interactionState = CraftInteractionState.QT;
                                        break;
                                }
                            }
                        }
                    }
                    // Runs for every live entry on every tick, even during an interaction.
                    Blips(item);
                }
                Vector3 point;
                int time;
                switch (interactionState)
                {
                    case CraftInteractionState.GunsmithBench:
                        point = currentItem.Data.Parent.Prop.Position + currentItem.Data.Parent.Prop.ForwardVector * -0.9f;
                        // Walks the player toward a point 0.9 units opposite the bench's forward
                        // axis and turns them toward the bench. The tolerance is 0.1. The other
                        // station states use the same pattern.
                        DracarysModHelper.GoAndTurnTo(DracarysModHelper.player, point, currentItem.Data.Parent.Prop.Position, 0.1f, 8);
                        // Finish opens the menu and resets the helper step, so the next walk
                        // starts fresh. If the helper reports NotStarted after the call, the walk
                        // is treated as abandoned: the player is unfrozen and the state returns to
                        // None.
                        if (DracarysModHelper.goingstep == DracarysModHelper.GotoSteps.Finish)
                        {
                            interactionState = CraftInteractionState.GunsmithBenchMenu;
                            GunsmithMenu.g_menu.Visible = true;
                            DracarysModHelper.goingstep = DracarysModHelper.GotoSteps.NotStarted;
                        }
                        else if (DracarysModHelper.goingstep == DracarysModHelper.GotoSteps.NotStarted)
                        {
                            player.IsPositionFrozen = false;
                            interactionState = CraftInteractionState.None;
                        }
                        break;
                    case CraftInteractionState.GunsmithBenchMenu:
                        // Movement input, or every pooled menu being hidden, ends the session. All
                        // pooled menus are then hidden and the player is unfrozen.
                        if (DracarysModHelper.AnyMovePressed() || !Menu.pool.AreAnyVisible)
                        {
                            GunsmithMenu.g_menu.MouseBehavior = MenuMouseBehavior.Disabled;
                            foreach (var m in Menu.pool)
                            {
                                m.Visible = false;
                            }
                            interactionState = CraftInteractionState.None;
                            player.IsPositionFrozen = false;
                        }
                        else if (GunsmithMenu.CanDraw)
                            GunsmithSMenu.Draw();
                        break;
                    case CraftInteractionState.Cook:
                        point = currentItem.Data.Parent.Prop.Position;
                        // The target is the fire itself with a tolerance of 1.3, so the player
                        // stops that close to it instead of at an offset point.
                        DracarysModHelper.GoAndTurnTo(DracarysModHelper.player, point, currentItem.Data.Parent.Prop.Position, 1.3f, 8);
                        if (DracarysModHelper.goingstep == DracarysModHelper.GotoSteps.Finish)
                        {
                            interactionState = CraftInteractionState.CookLoop;
                            CampfireMenu.Menu.Visible = true;
                            DracarysModHelper.goingstep = DracarysModHelper.GotoSteps.NotStarted;
                        }
                        else if (DracarysModHelper.goingstep == DracarysModHelper.GotoSteps.NotStarted)
                        {
                            player.IsPositionFrozen = false;
                            interactionState = CraftInteractionState.None;
                        }
                        break;
                    case CraftInteractionState.CookLoop:
                        // The campfire menu has no submenus, so only its own visibility is
                        // checked. Otherwise the campfire panel is drawn on every tick.
                        if (DracarysModHelper.AnyMovePressed() || !CampfireMenu.Menu.Visible)
                        {
                            CampfireMenu.Menu.Visible = false;
                            CampfireMenu.Menu.MouseBehavior = MenuMouseBehavior.Disabled;
                            interactionState = CraftInteractionState.None;
                            player.IsPositionFrozen = false;
                        }
                        else
                            CampfireSMenu.Draw();
                        break;
                    case CraftInteractionState.Sleep:
                        // The whole sleep runs inside one tick, because Wait pauses this script.
                        // It does a 2000 ms fade out, then the game clock moves forward 8 hours, 0
                        // minutes and 0 seconds.
                        player.IsPositionFrozen = true;
                        time = 2000;
                        GTA.UI.Screen.FadeOut(time);
                        Wait(time);
                        Function.Call(Hash.ADD_TO_CLOCK_TIME, 8, 0, 0);

                        player.IsPositionFrozen = false;
                        // Resting adds 60 stamina and takes 2 from thirst and 3 from hunger before
                        // the 2000 ms fade in.
                        Abilities.Stamina.Value += 60;
                        Abilities.Thirst.Value -= 2;
                        Abilities.Hunger.Value -= 3;
                        GTA.UI.Screen.FadeIn(time);
                        Wait(time);
                        interactionState = CraftInteractionState.None;
                        break;
                    case CraftInteractionState.Gate:
                        // The gate snaps back to its saved position. Its frozen flag is flipped
                        // both on the prop and in the save, so the state reloads after a restart.
                        // One press gives one toggle.
                        currentItem.Data.Parent.Prop.Position = currentItem.Position;
                        currentItem.Data.Parent.Prop.IsPositionFrozen = !currentItem.Data.Parent.Prop.IsPositionFrozen;
                        currentItem.Data.Parent.Frozen = !currentItem.Data.Parent.Frozen;
                        JsonDatas.SaveJson();
                        interactionState = CraftInteractionState.None;
                        break;
                    case CraftInteractionState.Workbench:
                        // The workbench is reached from 1 unit along its right axis.
                        point = currentItem.Data.Parent.Prop.Position + currentItem.Data.Parent.Prop.RightVector * 1f;
                        DracarysModHelper.GoAndTurnTo(DracarysModHelper.player, point, currentItem.Data.Parent.Prop.Position, 0.1f, 8);
                        if (DracarysModHelper.goingstep == DracarysModHelper.GotoSteps.Finish)
                        {
                            interactionState = CraftInteractionState.WorkbenchMenu;
                            WorkbenchMenu.Menu.Visible = true;
                            DracarysModHelper.goingstep = DracarysModHelper.GotoSteps.NotStarted;
                        }
                        else if (DracarysModHelper.goingstep == DracarysModHelper.GotoSteps.NotStarted)
                        {
                            player.IsPositionFrozen = false;
                            interactionState = CraftInteractionState.None;
                        }
                        break;
                    case CraftInteractionState.WorkbenchMenu:
                        if (DracarysModHelper.AnyMovePressed() || !Menu.pool.AreAnyVisible)
                        {
                            // HideAll closes the root menu and both submenus together.
                            Menu.pool.HideAll();
                            WorkbenchMenu.Menu.MouseBehavior = MenuMouseBehavior.Disabled;
                            interactionState = CraftInteractionState.None;
                            player.IsPositionFrozen = false;
                        }
                        else if (WorkbenchMenu.CanDraw) WorkbenchMenu.SecondaryMenu.Draw();
                        break;
                    case CraftInteractionState.Storage:
                        // The storage is reached from 0.8 units opposite its forward axis.
                        point = currentItem.Data.Parent.Prop.Position + currentItem.Data.Parent.Prop.ForwardVector * -0.8f;
                        DracarysModHelper.GoAndTurnTo(DracarysModHelper.player, point, currentItem.Data.Parent.Prop.Position, 0.1f, 8);
                        if (DracarysModHelper.goingstep == DracarysModHelper.GotoSteps.Finish)
                        {
                            interactionState = CraftInteractionState.StorageMenu;
                            StorageMenu.Menu.Visible = true;
                            DracarysModHelper.goingstep = DracarysModHelper.GotoSteps.NotStarted;
                        }
                        else if (DracarysModHelper.goingstep == DracarysModHelper.GotoSteps.NotStarted)
                        {
                            player.IsPositionFrozen = false;
                            interactionState = CraftInteractionState.None;
                        }
                        break;
                    case CraftInteractionState.StorageMenu:
                        // The storage menus never draw a side panel, so this state only watches
                        // for the exit.
                        if (DracarysModHelper.AnyMovePressed() || !Menu.pool.AreAnyVisible)
                        {
                            StorageMenu.Menu.MouseBehavior = MenuMouseBehavior.Disabled;
                            foreach (var m in Menu.pool)
                            {
                                m.Visible = false;
                            }
                            interactionState = CraftInteractionState.None;
                            player.IsPositionFrozen = false;
                        }
                        break;
                    case CraftInteractionState.QT:
                        point = currentItem.Data.Parent.Prop.Position + currentItem.Data.Parent.Prop.ForwardVector * -0.9f;
                        DracarysModHelper.GoAndTurnTo(DracarysModHelper.player, point, currentItem.Data.Parent.Prop.Position, 0.1f, 8);
                        if (DracarysModHelper.goingstep == DracarysModHelper.GotoSteps.Finish)
                        {
                            interactionState = CraftInteractionState.QT_Menu;
                            QuadcopterTableMenu.Menu.Visible = true;
                            DracarysModHelper.goingstep = DracarysModHelper.GotoSteps.NotStarted;
                        }
                        else if (DracarysModHelper.goingstep == DracarysModHelper.GotoSteps.NotStarted)
                        {
                            player.IsPositionFrozen = false;
                            interactionState = CraftInteractionState.None;
                        }
                        break;
                    case CraftInteractionState.QT_Menu:
                        if (DracarysModHelper.AnyMovePressed() || !Menu.pool.AreAnyVisible)
                        {
                            QuadcopterTableMenu.Menu.MouseBehavior = MenuMouseBehavior.Disabled;
                            foreach (var m in Menu.pool)
                            {
                                m.Visible = false;
                            }
                            interactionState = CraftInteractionState.None;
                            player.IsPositionFrozen = false;
                        }
                        else if (QuadcopterTableMenu.CanDraw)
                            QT_SMenu.Draw();
                        break;
                }
            }
        }
    }
    public static QuadcopterTable QuadcopterTableMenu = new QuadcopterTable();
    /// <summary>
    /// Adds a map blip once for each station prop and sets its sprite, name and scale. OnTick calls
    /// this only after making sure the parent prop exists. Gates, doors and other types return
    /// early without a blip.
    /// </summary>
    private void Blips(PlacedCraftData item)
    {
        Prop p = item.Data.Parent.Prop;
        if (p?.AttachedBlip == null && Zombies.IsZombiesEnabled)
        {
            BlipSprite sprite = (BlipSprite)0;
            // Blips default to a scale of 0.8. Only the workbench gets 1.2.
            float scale = 0.8f;
            switch (item.Type)
            {
                case CraftType.Campfire:
                    sprite = (BlipSprite)436;
                    break;
                case CraftType.Tent:
                    sprite = (BlipSprite)473;
                    break;
                case CraftType.Workbench:
                    sprite = (BlipSprite)402;
                    scale = 1.2f;
                    break;
                case CraftType.GunsmithBench:
                    sprite = (BlipSprite)567;
                    break;
                case CraftType.Storage:
                    sprite = (BlipSprite)587;
                    break;
                case CraftType.QuadcopterTable:
                    sprite = (BlipSprite)647;
                    break;
                default:
                    return;
            }
            p.AddBlip();
            if (p.AttachedBlip != null)
            {
                // Sprite, name and scale are written only when the sprite differs from the chosen
                // one.
                if (p.AttachedBlip.Sprite != sprite)
                {
                    p.AttachedBlip.Sprite = sprite;
                    p.AttachedBlip.Name = item.Name;
                    p.AttachedBlip.Scale = scale;
                }
            }
        }
    }
}
