/*
 * Builds a LemonUI gunsmith bench where the player spends looted materials to change owned
 * weapons: components, camos, camo tints, weapon tints, durability and crafted ammo. InitMenus
 * walks each category property of the embedded gunsmith data once, building a menu tree per weapon
 * and attaching handlers that price an item with Get_GB_Type and Get_GB_Cost, pay with
 * GunsmithTryToBuy, and apply the change through native calls or WeaponManager.durabilityAdd.
 * Highlighting an item fills the shared GunsmithSMenu cost panel and sets the static CanDraw flag,
 * and closing a menu clears it. UpdateBenchMenu runs at construction and each time the root menu
 * opens, so only weapons the player owns are listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Native;
using GTA.UI;
using LemonUI;
using LemonUI.Menus;
using static DracarysModHelper;
using static ItemsFunctionnality;
using static Zombimod.Embeddedjsons;
namespace Zombimod {
    /// <summary>
    /// A ScriptHookVDN Script, so its constructor runs when the script loads; every field is
    /// static, so there is one menu tree and one CanDraw flag for the whole session.
    /// </summary>
    public class GunsmithMenu : Script {
        /// <summary>
        /// Root menu; its only items are the per-category submenus added in InitMenus, which
        /// UpdateBenchMenu relies on when it casts every item to NativeSubmenuItem.
        /// </summary>
        public static NativeMenu g_menu = new NativeMenu("Gunsmith bench");
        /// <summary>
        /// Maps a camo tint palette index to its display name. InitMenus creates one item per entry
        /// for every weapon, and the key is passed as-is to SET_PED_WEAPON_COMPONENT_TINT_INDEX and
        /// compared with what GET_PED_WEAPON_COMPONENT_TINT_INDEX returns.
        /// </summary>
        public static readonly Dictionary<int, string> CamoIndices = new Dictionary<int, string> {
            { 0, "Gray" }, { 1, "Dark Gray" }, { 2, "Black" }, { 3, "White" },
            { 4, "Blue" }, { 5, "Cyan" }, { 6, "Aqua" }, { 7, "Cool Blue" },
            { 8, "Dark Blue" }, { 9, "Royal Blue" }, { 10, "Plum" }, { 11, "Dark Purple" },
            { 12, "Purple" }, { 13, "Red" }, { 14, "Wine Red" }, { 15, "Magenta" },
            { 16, "Pink" }, { 17, "Salmon" }, { 18, "Hot Pink" }, { 19, "Rust Orange" },
            { 20, "Brown" }, { 21, "Earth" }, { 22, "Orange" }, { 23, "Light Orange" },
            { 24, "Dark Yellow" }, { 25, "Yellow" }, { 26, "Light Brown" }, { 27, "Lime Green" },
            { 28, "Olive" }, { 29, "Moss" }, { 30, "Turquoise" }, { 31, "Dark Green" }
        };
        public static Dictionary<NativeItem,GB_Types> GunsmithCosts = new Dictionary<NativeItem, GB_Types>();
        /// <summary>
        /// Weapon key to that weapon's top-level menu, filled by InitMenus so UpdateBenchMenu can
        /// put a weapon back into its category after it was removed for not being owned.
        /// </summary>
        static Dictionary<string, NativeMenu> WeaponMenus = new Dictionary<string, NativeMenu>();
        /// <summary>
        /// True while the highlighted item has a price to show: set by the Selected handlers and
        /// UpdateGunsmithSecondary, cleared when any weapon menu closes or a submenu entry is
        /// highlighted.
        /// </summary>
        public static bool CanDraw = false;
        /// <summary>
        /// Sorts an item into a pricing class. Only Component uses the name; the other types ignore
        /// it, so callers pass an empty string or any title for them.
        /// </summary>
        public static GunsmithType Get_GB_Type(GB_Types type, string name) {
            switch (type) {
                // Order matters: Flashlight and Suppressor win before the "Default" test, so a
                // hypothetical "Default Flashlight" is still priced as Flashlight. "Extended Clip"
                // matches a part keyword and gives Comp, "Default Clip" falls through to
                // DefaultComp, and a non-default name with no keyword such as "Luxury Finish"
                // becomes CompCamo.
                case GB_Types.Component:
                    if (name.Contains("Flashlight"))
                        return GunsmithType.Flashlight;
                    else if (name.Contains("Suppressor"))
                        return GunsmithType.Suppressor;
                    else if ((name.Contains("Clip") || name.Contains("Muzzle") || name.Contains("Barrel") || name.Contains("Scope") || name.Contains("Sight") || name.Contains("Rounds") || name.Contains("Clip") || name.Contains("Grip") || name.Contains("Magazine")) && !name.Contains("Default"))
                        return GunsmithType.Comp;
                    else if (!name.Contains("Default"))
                        return GunsmithType.CompCamo;
                    else
                        return GunsmithType.DefaultComp;
                case GB_Types.Camo:
                    return GunsmithType.Camo;
                case GB_Types.CamoTint:
                    return GunsmithType.CamoTint;
                case GB_Types.Tint:
                    return GunsmithType.Tint;
                default:
                    return GunsmithType.None;
            }
        }
        /// <summary>
        /// Returns the materials needed as source name to count, built fresh on each call.
        /// DefaultComp and None give an empty dictionary, which GunsmithTryToBuy treats as free.
        /// Example: CompCamo costs 2 Metal and 3 Paint, while Tint costs 2 Paint and 2 WeaponParts.
        /// </summary>
        public static Dictionary<string, int> Get_GB_Cost(GB_Types type, string name) {
            GunsmithType gtype = Get_GB_Type(type, name);
            Dictionary<string, int> g_input = new Dictionary<string, int>();
            switch (gtype) {
                case GunsmithType.DefaultComp:
                    //nothing
                    break;
                case GunsmithType.Comp:
                    g_input.Add(JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts), 4);
                    break;
                case GunsmithType.CompCamo:
                    g_input.Add(JsonDatas.GetSourceName(JsonDatas.SourceType.Metal), 2);
                    g_input.Add(JsonDatas.GetSourceName(JsonDatas.SourceType.Paint), 3);
                    break;
                case GunsmithType.Flashlight:
                    g_input.Add(JsonDatas.GetSourceName(JsonDatas.SourceType.Flashlight), 1);
                    g_input.Add(JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts), 1);
                    break;
                case GunsmithType.Suppressor:
                    g_input.Add(JsonDatas.GetSourceName(JsonDatas.SourceType.Silencer), 1);
                    break;
                case GunsmithType.Camo:
                    g_input.Add(JsonDatas.GetSourceName(JsonDatas.SourceType.Paint), 3);
                    break;
                case GunsmithType.CamoTint:
                    g_input.Add(JsonDatas.GetSourceName(JsonDatas.SourceType.Paint), 1);
                    break;
                case GunsmithType.Tint:
                    g_input.Add(JsonDatas.GetSourceName(JsonDatas.SourceType.Paint), 2);
                    g_input.Add(JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts), 2);
                    break;
            }
            return g_input;
        }
        /// <summary>
        /// Called from Selected handlers to show the price of the highlighted item. For None or
        /// DefaultComp it only clears CanDraw, and the panel keeps its previous elements.
        /// </summary>
        public static void UpdateGunsmithSecondary(GB_Types type, string key) {
            GunsmithType gtype = Get_GB_Type(type, key);
            CanDraw = (gtype != GunsmithType.None) && !(gtype == GunsmithType.DefaultComp);
            if (CanDraw) {
                Dictionary<string, int> CostRequired = Get_GB_Cost(type, key);
                // UpdateElements receives exactly the cost keys, so the lookup below expects every
                // element's Source to be one of those keys; a Source outside the dictionary would
                // make the indexer throw KeyNotFoundException.
                ItemsFunctionnality.GunsmithSMenu.UpdateElements(CostRequired.Keys.ToArray());
                foreach (var element in ItemsFunctionnality.GunsmithSMenu.Elements) {
                    element.RecipeCount = CostRequired[element.Source];
                }
            }
        }
        /// <summary>
        /// Charges the recipe of an item and reports whether the caller may apply it. An empty
        /// recipe returns true without touching loot.
        /// </summary>
        public static bool GunsmithTryToBuy(GB_Types type, string name) {
            var RecipeRequired = Get_GB_Cost(type, name);
            if (RecipeRequired.Count > 0) {
                bool CanBuy = true;
                string msg = "";
                // Every material is checked before anything is removed, so a purchase that fails
                // on its second material takes nothing from the first.
                foreach (var recipe in RecipeRequired) {
                    if (JsonDatas.GetSourceCount(recipe.Key) < recipe.Value) {
                        CanBuy = false;
                        break;
                    }
                }
                if (CanBuy) {
                    foreach (var recipe in RecipeRequired) {
                        // The false flag is the form this class uses to take items away; the
                        // component refund below passes true. Example: a Comp part removes 4
                        // WeaponParts once the count of 4 or more has been confirmed.
                        JsonDatas.AddRemoveLoot(recipe.Key, recipe.Value, false);
                        msg += recipe.Key + " : -" + recipe.Value;
                    }
                }
                else
                    msg = "You have no enough item to buy this";
                return CanBuy;
            }
            return true;
        }
        /// <summary>
        /// Builds the full menu tree once, then prunes it to the weapons currently in the player's
        /// inventory.
        /// </summary>
        public GunsmithMenu() {
            InitMenus();
            UpdateBenchMenu();
        }
        /// <summary>
        /// Builds every menu and wires every handler. It must run exactly once, because each call
        /// attaches the handlers again to the same shared menu objects held in the embedded data.
        /// </summary>
        static void InitMenus() {
            g_menu.HeaderBehavior = HeaderBehavior.Centered;
            g_menu.MouseBehavior = MenuMouseBehavior.Enabled;
            // Re-running the prune on open lets weapons picked up or lost since the last visit
            // appear or disappear.
            g_menu.Opening += (a, b) => { UpdateBenchMenu(); };
            // Each property of GunsmithDatas is a weapon category such as Pistols; the property
            // name becomes the category submenu's subtitle and is later compared with the menu
            // Name in UpdateBenchMenu and with the category names in the ammo switches.
            foreach (var weaponType in typeof(GunsmithDatas).GetProperties()) {
                NativeMenu g_weaponMenu = new NativeMenu("Gunsmith bench",weaponType.Name);
                g_weaponMenu.HeaderBehavior = HeaderBehavior.Immutable;
                g_weaponMenu.MouseBehavior = MenuMouseBehavior.Enabled;
                g_menu.AddSubMenu(g_weaponMenu);
                Menu.pool.Add(g_weaponMenu);
                // The cast assumes every property of GunsmithDatas holds a Dictionary<string,
                // GunsmithWeaponDatas>; a property of another type would throw
                // InvalidCastException here.
                foreach (var weap in (Dictionary<string, GunsmithWeaponDatas>)weaponType.GetValue(Embeddedjsons.GunsmithDatas)) {
                    // Weapons with nothing to customise get no menu and no WeaponMenus entry.
                    // UpdateBenchMenu applies the same test before indexing WeaponMenus, so the
                    // two conditions must stay identical.
                    if (weap.Value.Components.Count <= 0 && weap.Value.Camos.Count <= 0 && weap.Value.Tints.Count <= 0) continue;
                    weap.Value.g_weap.MouseBehavior = MenuMouseBehavior.Enabled;
                    weap.Value.g_comps.MouseBehavior = MenuMouseBehavior.Enabled;
                    weap.Value.g_camos.MouseBehavior = MenuMouseBehavior.Enabled;
                    weap.Value.g_camotints.MouseBehavior = MenuMouseBehavior.Enabled;
                    weap.Value.g_tints.MouseBehavior=MenuMouseBehavior.Enabled;
                    // UpdateBenchMenu finds this weapon's submenu item by comparing Menu.Name with
                    // the weapon key, so this name is the lookup key.
                    weap.Value.g_weap.Name = weap.Key;
                    WeaponMenus[weap.Key] = weap.Value.g_weap;
                    // These names are matched literally by the switch in the weapon menu's Opening
                    // handler; renaming one silently stops its badges from refreshing there.
                    weap.Value.g_comps.Name = "Components";
                    weap.Value.g_camos.Name = "Camos";
                    weap.Value.g_camotints.Name = "Camo tints";
                    weap.Value.g_tints.Name = "Tints";
                    // Highlighting Durability shows a fixed cost of 4 WeaponParts, the same amount
                    // charged in Activated below.
                    weap.Value.g_durability.Selected += (a, b) => {
                        var item = new string[] { JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts) };
                        GunsmithSMenu.UpdateElements(item);
                        foreach (var element in GunsmithSMenu.Elements)
                            element.RecipeCount = 4;
                        CanDraw = true;
                    };
                    // Nothing is applied directly. The request is queued on
                    // WeaponManager.durabilityAdd (weapon, type Durability, amount 20), and the 4
                    // parts are removed only when at least 4 are held; otherwise the click does
                    // nothing.
                    weap.Value.g_durability.Activated += (a, b) => {
                        if (JsonDatas.GetSourceCount(JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts)) >= 4){
                            WeaponManager.durabilityAdd.WeaponHash = (WeaponHash)weap.Value.Hash;
                            WeaponManager.durabilityAdd.CanAdd = true;
                            WeaponManager.durabilityAdd.addType = WeaponManager.AddType.Durability;
                            WeaponManager.durabilityAdd.Amount = 20;
                            JsonDatas.AddRemoveLoot(JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts), 4, false);
                        }
                    };
                    // Displayed ammo cost per category. It must mirror the AmmoCost values in
                    // Activated below. Categories not listed show 0.
                    weap.Value.g_craftAmmo.Selected += (a, b) => {
                        var item = new string[] { JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts) };
                        GunsmithSMenu.UpdateElements(item);
                        foreach (var element in GunsmithSMenu.Elements) {
                            int RecipeCount = 0;
                            switch (weaponType.Name) {
                                case "Pistols":
                                    RecipeCount = 1;
                                    break;
                                case "SMGs":
                                case "Rifles":
                                case "MGs":
                                    RecipeCount = 3;
                                    break;
                                case "Shotguns":
                                case "Snipers":
                                    RecipeCount = 4;
                                    break;
                                case "Heavy":
                                    RecipeCount = 5;
                                    break;
                            }
                            element.RecipeCount = RecipeCount;
                        }
                        CanDraw = true;
                    };
                    // Each category maps to a parts cost and an ammo gain, for example Rifles cost
                    // 3 parts for 30 rounds and Heavy costs 5 for 200. A category not listed
                    // leaves both at 0, so the check passes, nothing is removed and no ammo is
                    // added.
                    weap.Value.g_craftAmmo.Activated += (a, b) => {
                        int AmmoCost = 0;
                        int ammoCount = 0;
                        switch (weaponType.Name) {
                            case "Pistols":
                                AmmoCost = 1;
                                ammoCount = 10;
                                break;
                            case "SMGs":
                            case "Rifles":
                            case "MGs":
                                AmmoCost = 3;
                                ammoCount = 30;
                                break;
                            case "Shotguns":
                            case "Snipers":
                                AmmoCost = 4;
                                ammoCount = 10;
                                break;
                            case "Heavy":
                                AmmoCost = 5;
                                ammoCount = 200;
                                break;
                        }
                        if (JsonDatas.GetSourceCount(JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts)) >= AmmoCost) {
                            JsonDatas.AddRemoveLoot(JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts), AmmoCost, false);
                            // Ammo is added to the player's weapon of this hash; the parts are
                            // removed first, once the count check has passed.
                            player.Weapons[(WeaponHash)weap.Value.Hash].Ammo += ammoCount;
                        }
                       
                    };
                    weap.Value.g_weap.Add(weap.Value.g_durability);
                    // && binds tighter than ||, so this reads (not Melee and not Heavy) or
                    // Minigun: the Minigun is the only Heavy weapon with an ammo item, and Melee
                    // weapons never get one.
                    if (weaponType.Name != "Melee" && weaponType.Name != "Heavy"||(WeaponHash)weap.Value.Hash==WeaponHash.Minigun)
                        weap.Value.g_weap.Add(weap.Value.g_craftAmmo);
                    weap.Value.g_weap.AddSubMenu(weap.Value.g_comps);
                    weap.Value.g_weap.AddSubMenu(weap.Value.g_camos);
                    // Camo tints hang under Camos, not directly under the weapon menu, so the
                    // Opening switch below never sees them; they refresh through their own Opening
                    // handlers.
                    weap.Value.g_camos.AddSubMenu(weap.Value.g_camotints);
                    weap.Value.g_weap.AddSubMenu(weap.Value.g_tints);
                    g_weaponMenu.AddSubMenu(weap.Value.g_weap);
                    Menu.pool.Add(weap.Value.g_weap);
                    Menu.pool.Add(weap.Value.g_comps);
                    Menu.pool.Add(weap.Value.g_camos);
                    Menu.pool.Add(weap.Value.g_camotints);
                    Menu.pool.Add(weap.Value.g_tints);
                    // Equipping the weapon when its menu opens makes component, camo and tint
                    // changes visible on the weapon in hand; an unowned weapon is left alone.
                    weap.Value.g_weap.Opening += (sender, args) => {
                        if (player.Weapons.HasWeapon((WeaponHash)weap.Value.Hash)) {
                            player.SetCurrentWeapon((WeaponHash)weap.Value.Hash, true);
                        }
                    };
                    weap.Value.g_weap.CloseOnInvalidClick = true;
                    weap.Value.g_comps.CloseOnInvalidClick = true;
                    weap.Value.g_camos.CloseOnInvalidClick = true;
                    weap.Value.g_camotints.CloseOnInvalidClick = true;
                    weap.Value.g_tints.CloseOnInvalidClick = true;
                    // Closing any level of the weapon tree hides the cost panel, so a price never
                    // stays on screen after leaving the bench.
                    weap.Value.g_weap.Closed += (a, b) => {
                        CanDraw = false;
                    };
                    weap.Value.g_comps.Closed += (a, b) => {
                        CanDraw = false;
                    };
                    weap.Value.g_camos.Closed += (a, b) => {
                        CanDraw = false;
                    };
                    weap.Value.g_tints.Closed += (a, b) => {
                        CanDraw = false;
                    };
                    weap.Value.g_camotints.Closed += (a, b) => {
                        CanDraw = false;
                    };
                    //component
                    foreach (var comp in weap.Value.Components) {
                        // The component key is both the title shown and the name Get_GB_Type
                        // classifies, so keywords in the key decide the price.
                        comp.Value.g_comp.Title = comp.Key;
                        weap.Value.g_comps.Add(comp.Value.g_comp);
                        WeaponComponentHash CurrentComp = (WeaponComponentHash)comp.Value.Hash;
                        WeaponComponent PlayerComp = player.Weapons[(WeaponHash)weap.Value.Hash]?.Components[CurrentComp];
                        // Initial badge only, computed once while building; the weapon menu's
                        // Opening handler and Activated recompute it later.
                        if (player.Weapons.HasWeapon((WeaponHash)weap.Value.Hash) && PlayerComp.Active)
                            comp.Value.g_comp.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                        comp.Value.g_comp.Selected += (a, b) => {
                            UpdateGunsmithSecondary(GB_Types.Component, comp.Key);
                        };
                        // Re-reads the component on each click because the captured PlayerComp
                        // comes from build time and may no longer reflect the weapon the player
                        // holds now.
                        comp.Value.g_comp.Activated += (a, b) => {
                            PlayerComp = player.Weapons[(WeaponHash)weap.Value.Hash]?.Components[CurrentComp];
                            if (!PlayerComp.Active) {
                                // Turning a component on must be paid for first. Suppressors and
                                // flashlights also queue a WeaponManager.durabilityAdd entry of
                                // 100 of their own type before the component is switched on.
                                if (GunsmithTryToBuy(GB_Types.Component, comp.Key)) {
                                    switch (Get_GB_Type(GB_Types.Component, comp.Key)) {
                                        case GunsmithType.Suppressor:
                                            WeaponManager.durabilityAdd.WeaponHash = (WeaponHash)weap.Value.Hash;
                                            WeaponManager.durabilityAdd.CanAdd = true;
                                            WeaponManager.durabilityAdd.addType = WeaponManager.AddType.Silencer;
                                            WeaponManager.durabilityAdd.Amount = 100;
                                            break;
                                        case GunsmithType.Flashlight:
                                            WeaponManager.durabilityAdd.WeaponHash = (WeaponHash)weap.Value.Hash;
                                            WeaponManager.durabilityAdd.CanAdd = true;
                                            WeaponManager.durabilityAdd.addType = WeaponManager.AddType.Flashlight;
                                            WeaponManager.durabilityAdd.Amount = 100;
                                            break;
                                    }
                                    PlayerComp.Active = !PlayerComp.Active;
                                }
                            }
                            else {
                                // Turning a component off is free and partly refunds WeaponParts:
                                // the refund is the recipe count minus one. Example: a Comp
                                // costing 4 parts returns 3, a Flashlight's single part returns 0,
                                // and a Suppressor has no parts entry so nothing comes back;
                                // CompCamo never refunds.
                                PlayerComp.Active = !PlayerComp.Active;
                                if (Get_GB_Type(GB_Types.Component, comp.Key) != GunsmithType.CompCamo){
                                    var datas = Get_GB_Cost(GB_Types.Component, comp.Key);
                                    foreach (var item in datas)
                                        if (item.Key == JsonDatas.GetSourceName(JsonDatas.SourceType.WeaponParts))
                                            JsonDatas.AddRemoveLoot(item.Key, item.Value - 1, true);
                                }
                            }
                            // Badges are recomputed from the game's component state for every
                            // component of the weapon, not only the clicked one, so the menu shows
                            // whatever the game actually has active after the toggle.
                            foreach (var item in weap.Value.Components)
                                if (player.Weapons[(WeaponHash)weap.Value.Hash].Components[(WeaponComponentHash)item.Value.Hash].Active)
                                    item.Value.g_comp.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                                else
                                    item.Value.g_comp.RightBadgeSet = null;
                        };
                    }
                    //camo component
                    foreach (var camo in weap.Value.Camos) {
                        camo.Value.g_camo.Title = camo.Key;
                        camo.Value.g_camo.Selected += (a, b) => {
                            // Every camo uses the same flat price (3 Paint), so the name is not
                            // needed.
                            UpdateGunsmithSecondary(GB_Types.Camo, "");
                        };
                        weap.Value.g_camos.Add(camo.Value.g_camo);
                        Weapon CurrentWeap = player.Weapons[(WeaponHash)weap.Value.Hash];
                        WeaponComponentHash CurrentCamo = (WeaponComponentHash)camo.Value.Hash;
                        WeaponComponent PlayerCamo = player.Weapons[(WeaponHash)weap.Value.Hash]?.Components[CurrentCamo];
                        if (player.Weapons.HasWeapon((WeaponHash)weap.Value.Hash) && PlayerCamo.Active)
                            camo.Value.g_camo.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                        // Remembers the current camo tint before toggling: the first camo of this
                        // weapon that reports a tint other than -1 supplies the index, and -1
                        // stays if none does.
                        camo.Value.g_camo.Activated += (a, b) => {
                            int CamoTint = -1;
                            foreach (var item in weap.Value.Camos) {
                                CamoTint = Function.Call<int>(Hash.GET_PED_WEAPON_COMPONENT_TINT_INDEX, player, weap.Value.Hash, item.Value.Hash);
                                if (CamoTint != -1)
                                    break;
                            }
                            PlayerCamo = player.Weapons[(WeaponHash)weap.Value.Hash]?.Components[CurrentCamo];
                            if (!PlayerCamo.Active) {
                                // Turning a camo on must be paid for; turning it off is free with
                                // no refund.
                                if (GunsmithTryToBuy(GB_Types.Camo, camo.Key))
                                    PlayerCamo.Active = !PlayerCamo.Active;
                            }
                            else {
                                PlayerCamo.Active = !PlayerCamo.Active;
                            }
                            // Writes the remembered tint onto the clicked camo so a newly fitted
                            // camo keeps the colour of the previous one; when no camo had a tint,
                            // -1 is passed through unchanged.
                            Function.Call(Hash.SET_PED_WEAPON_COMPONENT_TINT_INDEX, player, weap.Value.Hash, PlayerCamo.ComponentHash, CamoTint);
                            foreach (var item in weap.Value.Camos)
                                if (player.Weapons[(WeaponHash)weap.Value.Hash].Components[(WeaponComponentHash)item.Value.Hash].Active)
                                    item.Value.g_camo.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                                else
                                    item.Value.g_camo.RightBadgeSet = null;
                        };
                    }
                    // Adds one item per palette entry to this weapon's Camo tints menu, each with
                    // its own Opening and Activated handlers capturing that entry's index.
                    foreach (var camoIndex in CamoIndices) {
                        var camotint_item = new NativeItem("Gunsmith bench");
                        camotint_item.Title = camoIndex.Value;
                        camotint_item.Selected += (a, b) => {
                            UpdateGunsmithSecondary(GB_Types.CamoTint, "");
                        };
                        weap.Value.g_camotints.Add(camotint_item);
                        WeaponComponent activeCamo = null;
                        // Each tint item attaches its own Opening handler, so opening the menu
                        // runs one handler per palette entry. The handler whose index matches the
                        // weapon's current camo tint clears all badges and marks its own item; the
                        // others change nothing.
                        weap.Value.g_camotints.Opening += (a, b) => {
                            if (player.Weapons.HasWeapon((WeaponHash)weap.Value.Hash)) {
                                foreach (var camoAssoc in weap.Value.Camos) {
                                    WeaponComponent camo = player.Weapons[(WeaponHash)weap.Value.Hash].Components[(WeaponComponentHash)camoAssoc.Value.Hash];
                                    if (camo != null) {
                                        int CamoTint = Function.Call<int>(Hash.GET_PED_WEAPON_COMPONENT_TINT_INDEX, player, weap.Value.Hash, camo.ComponentHash);
                                        if (CamoTint != -1) {
                                            if (CamoTint == camoIndex.Key) {
                                                foreach (var tint in weap.Value.g_camotints)
                                                    tint.RightBadgeSet = null;
                                                camotint_item.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        };
                        // Camo tints apply to the weapon's first active camo found in data order;
                        // with no active camo only a message is shown and nothing is charged.
                        camotint_item.Activated += (sender, args) => {
                            activeCamo = null;
                            foreach (var item in weap.Value.Camos) {
                                Weapon CurrentWeap = player.Weapons[(WeaponHash)weap.Value.Hash];
                                WeaponComponentHash CurrentCamo = (WeaponComponentHash)item.Value.Hash;
                                WeaponComponent PlayerCamo = player.Weapons[(WeaponHash)weap.Value.Hash]?.Components[CurrentCamo];
                                if (PlayerCamo.Active) {
                                    activeCamo = PlayerCamo;
                                    break;
                                }
                            }
                            if (activeCamo != null) {
                                int CamoTint = Function.Call<int>(Hash.GET_PED_WEAPON_COMPONENT_TINT_INDEX, player, weap.Value.Hash, activeCamo.ComponentHash);
                                if (CamoTint != camoIndex.Key) {
                                    // The price is the flat CamoTint cost (1 Paint) whatever the
                                    // title; the tint is only written and badges moved when that
                                    // payment succeeds.
                                    if (GunsmithTryToBuy(GB_Types.CamoTint, camotint_item.Title)) {
                                        Function.Call(Hash.SET_PED_WEAPON_COMPONENT_TINT_INDEX, player, weap.Value.Hash, activeCamo.ComponentHash, camoIndex.Key);
                                        foreach (var tint in weap.Value.g_camotints)
                                            tint.RightBadgeSet = null;
                                        camotint_item.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                                    }
                                }
                                else
                                    ShowSubtitle("This camo tint is already active", 2500);

                            }
                            else
                                ShowSubtitle("You have no active camo in this weapon", 2500);
                        };
                    }                   
                    // Tints
                    foreach (var tint in weap.Value.Tints) {
                        // Tint items are titled by their description, which the weapon menu's
                        // Opening handler later uses to find the matching tint entry again.
                        tint.g_tint.Title = tint.Description;
                        weap.Value.g_tints.Add(tint.g_tint);
                        tint.g_tint.Selected += (a, b) => {
                            UpdateGunsmithSecondary(GB_Types.Tint, "");
                        };
                        // Initial badge from the weapon's current tint; an unowned weapon gets
                        // none.
                        if (player.Weapons.HasWeapon((WeaponHash)weap.Value.Hash)) {
                            if ((int)player.Weapons[(WeaponHash)weap.Value.Hash].Tint == tint.Index)
                                tint.g_tint.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                        }
                        // Clicking a tint of an unowned weapon does nothing; choosing the tint
                        // already applied only shows a message. Otherwise the flat Tint price (2
                        // Paint, 2 WeaponParts) is charged before the native call changes the tint
                        // and moves the badge.
                        tint.g_tint.Activated += (a, b) => {
                            if (player.Weapons.HasWeapon((WeaponHash)weap.Value.Hash)) {
                                if (tint.Index != (int)player.Weapons[(WeaponHash)weap.Value.Hash].Tint) {
                                    if (GunsmithTryToBuy(GB_Types.Tint, "")) {
                                        foreach (var item in weap.Value.Tints)
                                            item.g_tint.RightBadgeSet = null;
                                        Function.Call(Hash.SET_PED_WEAPON_TINT_INDEX, player, player.Weapons[(WeaponHash)weap.Value.Hash]?.Hash, tint.Index);
                                        tint.g_tint.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                                    }
                                }
                                else {
                                    ShowSubtitle("This tint is already active", 2500);
                                }
                            }
                        };
                    }
                    // Runs inside the per-weapon loop, so each pass attaches handlers to every
                    // weapon menu registered so far, each capturing the weapon of that pass;
                    // entries whose titles have no match in that weapon's data are skipped by the
                    // null checks below.
                    foreach (var weapitem in WeaponMenus.Values) {
                        weapitem.Opening += (a,b) => {

                            foreach (var item in weapitem.Items) {
                                if (item is NativeSubmenuItem subitem) {
                                    switch (subitem.Menu.Name) {
                                        case "Components":
                                            // Component and camo items are matched back to their
                                            // data by title, and a badge is set on each one the
                                            // game reports as active on an owned weapon.
                                            foreach (var CompItem in subitem.Menu) {
                                                var comp = weap.Value.Components.FirstOrDefault(c => c.Key == CompItem.Title);
                                                if (comp.Value == null) continue;
                                                WeaponComponentHash CurrentComp = (WeaponComponentHash)comp.Value.Hash;
                                                WeaponComponent PlayerComp = player.Weapons[(WeaponHash)weap.Value.Hash]?.Components[CurrentComp];
                                                if (player.Weapons.HasWeapon((WeaponHash)weap.Value.Hash) && PlayerComp.Active)
                                                    comp.Value.g_comp.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                                            }
                                            break;
                                        case "Camos":
                                            foreach (var CamoItem in subitem.Menu) {
                                                var camo = weap.Value.Camos.FirstOrDefault(c => c.Key == CamoItem.Title);
                                                if (camo.Value == null) continue;
                                                WeaponComponentHash CurrentCamo = (WeaponComponentHash)camo.Value.Hash;
                                                WeaponComponent PlayerCamo = player.Weapons[(WeaponHash)weap.Value.Hash]?.Components[CurrentCamo];
                                                if (player.Weapons.HasWeapon((WeaponHash)weap.Value.Hash) && PlayerCamo.Active)
                                                    camo.Value.g_camo.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                                            }
                                            break;
                                        case "Tints":
                                            // The native tint index is read once per opening and
                                            // compared with each tint entry's Index: a match gets
                                            // the badge and every other entry loses it.
                                            int tintIndex = Function.Call<int>(Hash.GET_PED_WEAPON_TINT_INDEX, player, weap.Value.Hash);
                                            foreach (var TintItem in subitem.Menu) {
                                                var tint = weap.Value.Tints.FirstOrDefault(t => t.Description == TintItem.Title);
                                                if (tint == null) continue;
                                                if (tint.Index == tintIndex)
                                                    tint.g_tint.RightBadgeSet = new BadgeSet("commonmenu", "shop_gunclub_icon_a", "shop_gunclub_icon_b");
                                                else
                                                    tint.g_tint.RightBadgeSet = null;
                                            }
                                            break;
                                    }

                                }
                            }
                        };
                        // Submenu entries carry no price, so the cost panel is hidden on them;
                        // direct items such as Durability and Craft ammo fill the panel in their
                        // own Selected handlers, so CanDraw is turned on for them.
                        weapitem.SelectedIndexChanged += (sender,e)=> {
                            var submenu = weapitem.SelectedItem as NativeSubmenuItem;
                            if (submenu != null) {
                                CanDraw = false;
                            }
                            else { 
                                CanDraw = true;
                            }
                        };
                    }

                }
            }
            // The root goes into the pool after all its submenus so the whole tree is registered.
            Menu.pool.Add(g_menu);
        }
        /// <summary>
        /// Syncs the bench with the inventory: each weapon that has customisation data is removed
        /// from its category when not owned and added back when owned but missing.
        /// </summary>
        public static void UpdateBenchMenu() {
            foreach (var weaponType in typeof(GunsmithDatas).GetProperties()) {
                foreach (var weap in (Dictionary<string, GunsmithWeaponDatas>)weaponType.GetValue(Embeddedjsons.GunsmithDatas)) {
                    if (weap.Value.Components.Count <= 0 && weap.Value.Camos.Count <= 0 && weap.Value.Tints.Count <= 0) continue;
                    if (!player.Weapons.HasWeapon((WeaponHash)weap.Value.Hash) ) {
                        // Categories are found by comparing their menu Name with the property
                        // name, so that Name must equal the category property's name for a weapon
                        // to be removed or restored.
                        foreach (NativeSubmenuItem weaponMenu in g_menu) {
                            if (weaponMenu.Menu.Name == weaponType.Name) {
                                // ToList takes a snapshot so items can be removed from the
                                // category without changing the list being enumerated.
                                foreach (NativeSubmenuItem item in weaponMenu.Menu.Items.ToList()) {
                                    if (item.Menu.Name == weap.Key) {
                                        weaponMenu.Menu.Remove(item);
                                    }
                                }
                            }
                        }
                    }
                    else {
                        foreach (NativeSubmenuItem weaponMenu in g_menu) {
                            if (weaponMenu.Menu.Name == weaponType.Name) {
                                // CanWeMenu stays true only when the weapon is not already listed,
                                // which keeps a weapon from being added twice across repeated
                                // openings.
                                bool CanWeMenu = true;
                                foreach (NativeSubmenuItem item in weaponMenu.Menu) {
                                    if (item.Menu.Name == weap.Key) {
                                        CanWeMenu = false;
                                        break;
                                    }
                                }
                                if (CanWeMenu && WeaponMenus[weap.Key] != null) {
                                    NativeMenu menu = WeaponMenus[weap.Key];
                                    weaponMenu.Menu.AddSubMenu(menu);
                                }
                            }
                        }

                    }
                }
            }
        }
    }
}
