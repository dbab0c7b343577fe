/*
 * Restores the player's saved appearance and vitals from JSON data and keeps them in step while
 * the game runs. The constructor places the ped, makes sure a valid current outfit exists, and
 * installs a tick handler that drives ChangeState: Changing swaps the ped to the current outfit's
 * model, and Done re-registers bodyguards, rebuilds the menus through InitMenu and restores health
 * and armour. InitMenu builds the appearance submenus for the current model and applies each
 * stored value to the ped; each later list change applies the new value, writes it into
 * CurrentOutfit and calls JsonDatas.SaveJson. Picking an outfit and respawning both enter
 * Changing.
 */
using LemonUI;
using System.Collections.Generic;
using System.Linq;
using System;
using LemonUI.Menus;
using System.ComponentModel;
using GTA.Math;
using GTA.UI;
using Newtonsoft.Json;
using GTA;
using GTA.Native;
using System.Windows.Forms;
using static DracarysModHelper;

public class PlayerJson : Script
{
    /// <summary>
    /// Root of the appearance menus, hung under Menu.menu. InitMenu clears its menu and refills it
    /// on every call, so anything added to it elsewhere is lost at the next rebuild.
    /// </summary>
    public static LemonUI.Menus.NativeSubmenuItem PlayerMenu = new LemonUI.Menus.NativeSubmenuItem(new LemonUI.Menus.NativeMenu("Zombimod", "Player appearance"), Menu.menu);

    /// <summary>
    /// Model-swap phases read by the tick handler. Only Changing and Done do work there. None means
    /// no swap is pending, and it is also the only state in which the zombie-mode adoption step may
    /// copy the ped's model into the outfit.
    /// </summary>
    public enum ChangeModelState
    {
        None,
        Changing,
        Waiting,
        Done
    }

    /// <summary>
    /// Shared by the constructor, the tick handler and the outfit items. Setting it to Changing
    /// from anywhere starts a swap on the next tick after RandomPeds.Init is true.
    /// </summary>
    public static ChangeModelState ChangeState = ChangeModelState.None;
    /// <summary>
    /// True while no swap is running. The first Changing tick sets it to false and Done sets it
    /// back to true. This lets the bodyguard and vitals snapshot run only once per swap, even when
    /// Changing repeats over many ticks, and it keeps the respawn trigger from firing again while a
    /// swap is still under way.
    /// </summary>
    public static bool ChangedSuccessfully = true;
    /// <summary>
    /// Bodyguard configs saved at the start of a swap. Done passes each one back to
    /// RandomPeds.ConfigureBodyguard and then empties the list.
    /// </summary>
    public static List<BodyguardConfig> toReAdd = new List<BodyguardConfig>();

    /// <summary>
    /// Reads JsonDatas.ZombiModDatas.Player on every access, so code here always works on whatever
    /// player data object is current there. Field writes through it change that object directly,
    /// and JsonDatas.SaveJson is called after them.
    /// </summary>
    public static PlayerDatas playerDatas { get => JsonDatas.ZombiModDatas.Player; }
    /// <summary>
    /// Set in zombie mode when the player is dead and not playing. It stays true until the Done
    /// branch clears it, and while it is true the model-adoption step is skipped.
    /// </summary>
    public static bool RespawnAfterDeath = false;

    /// <summary>
    /// Outfit picker under the appearance root. Its items are not built here but by the Opening
    /// handler that UpdateOutfits attaches.
    /// </summary>
    public static LemonUI.Menus.NativeSubmenuItem Outfits = new LemonUI.Menus.NativeSubmenuItem(new LemonUI.Menus.NativeMenu("Zombimod", "Outfits"), PlayerMenu.Menu);

    /// <summary>
    /// Finds the entry whose key equals CurrentOutfitName by linear search. With no match,
    /// FirstOrDefault yields a default pair whose Value is null. The constructor repairs the name
    /// so that a match exists. Callers re-evaluate this property on each use, so after an outfit
    /// switch they see the newly selected outfit.
    /// </summary>
    public static Outfit CurrentOutfit => playerDatas.Outfits.FirstOrDefault(outfit => outfit.Key == playerDatas.CurrentOutfitName).Value;

    /// <summary>
    /// Copies an outfit by a Newtonsoft.Json round trip. The result shares no object references
    /// with the original, but only members that serialize and deserialize come across.
    /// </summary>
    public static Outfit DeepCopyOutfit(Outfit original)
    {
        string json = JsonConvert.SerializeObject(original);
        return JsonConvert.DeserializeObject<Outfit>(json);
    }

    /// <summary>
    /// Game time in milliseconds of the last periodic save. The tick compares Game.GameTime against
    /// it to space saves 30,000 ms apart.
    /// </summary>
    public int LastSaveTime = Game.GameTime;

    public PlayerJson()
    {
        // Requests a swap before anything else, so the first tick that passes the RandomPeds.Init
        // check applies the current outfit's model and then runs Done.
        ChangeState = ChangeModelState.Changing;

        // An empty CurrentVehicle selects the on-foot case. The ped is then moved to the saved X
        // and Y and to one unit below the saved Z. Otherwise the position is left as it is.
        if (playerDatas.CurrentVehicle == string.Empty)
        {
            player.Position = new Vector3(playerDatas.Position.X, playerDatas.Position.Y, playerDatas.Position.Z - 1);
        }

        player.Heading = playerDatas.Heading;
        // The saved health and armour go on the ped too, so the first Changing tick captures them
        // and Done writes them back.
        player.Health = playerDatas.Health;
        player.Armor = playerDatas.Armor;
        Function.Call((Hash)0xB4EC2312F4E5B1F1, 0f);
        // With no saved outfits, a single "Default Outfit" holding only a model string is created
        // and saved. From here on the collection always has at least one entry, which First()
        // below and the delete guard in UpdateOutfits rely on.
        if (playerDatas.Outfits.Count == 0)
        {
            Outfit defaultOutfit = new Outfit()
            {
                Model = "0x9B22DBAF"
            };
            playerDatas.Outfits.Add("Default Outfit", defaultOutfit);
            JsonDatas.SaveJson();
        }

        // If the stored name matches no key (for example an empty name), it falls back to the
        // first key in enumeration order and saves. After this, CurrentOutfit resolves to a real
        // outfit.
        if (!playerDatas.Outfits.Any(outfit => outfit.Key == playerDatas.CurrentOutfitName))
        {
            playerDatas.CurrentOutfitName = playerDatas.Outfits.First().Key;
            JsonDatas.SaveJson();
        }

        // Restarts the 30-second save interval from the end of setup, not from the moment the
        // field initializer ran.
        LastSaveTime = Game.GameTime;

        // Registers the outfit picker with the shared pool once. UpdateOutfits then subscribes the
        // handler that fills it each time it opens.
        Menu.pool.Add(Outfits.Menu);
        UpdateOutfits();
        // Runs every script tick. The swap state machine runs first, and the zombie-mode respawn,
        // adoption and periodic-save steps follow within the same tick.
        Tick += (aa, bb) =>
        {
            // Everything below, including the periodic save, waits until RandomPeds.Init is true,
            // because the swap path reads and rebuilds RandomPeds.bodyguards.
            if (!RandomPeds.Init) return;

            switch (ChangeState)
            {
                // Repeats every tick until the ped's model string equals the outfit's model. When
                // a precondition fails, the state stays Changing and the attempt is made again on
                // the next tick.
                case ChangeModelState.Changing:
                    {
                        if (ChangedSuccessfully)
                        {
                            // ToList makes a separate list, so the Clear in Done does not empty
                            // toReAdd before it is read.
                            toReAdd = new List<BodyguardConfig>(RandomPeds.bodyguards.ToList());
                            // Health and armour are taken once, before ChangeModel replaces the
                            // ped, and Done writes them back onto the new ped.
                            playerDatas.Health = player.Health;
                            playerDatas.Armor = player.Armor;
                        }

                        // Set on every Changing tick, so the snapshot above is skipped on retries
                        // until Done resets the flag.
                        ChangedSuccessfully = false;
                        Function.Call((Hash)0x0E5173C163976E38, player);
                        Function.Call((Hash)0xE3B27E70CEAB9F0C, player);

                        // Models are compared as the strings Model.ToString produces, which is the
                        // same form stored in Outfit.Model and written there by the adoption step
                        // below. For example, a stored "0x9B22DBAF" equal to the ped's string
                        // sends control straight to Done.
                        if (CurrentOutfit.Model != player.Model.ToString())
                        {
                            // StringToModel turns the stored string into a Model. Request with
                            // 1000 may wait up to that many milliseconds for loading, and the code
                            // continues whatever the result.
                            Model playerModel = StringToModel(CurrentOutfit.Model);

                            if (!playerModel.IsLoaded)
                                playerModel.Request(1000);

                            // The swap is attempted only while the current ped exists with a
                            // loaded, valid model and the player is playing and has control. Any
                            // failed condition leaves the state at Changing for the next tick.
                            if (player.Model.IsLoaded && player.Model.IsValid && player.Exists() && CurrentOutfit.Model != null && Game.Player.IsPlaying && Game.Player.CanControlCharacter)
                            {
                                if (player.Model.ToString() == CurrentOutfit.Model)
                                {
                                    ChangeState = ChangeModelState.Done;
                                    break;
                                }
                                // ChangeModel replaces the player ped. On the next tick the string
                                // comparison above matches and the else branch moves the state to
                                // Done.
                                Game.Player.ChangeModel(playerModel);
                            }
                        }
                        else
                        {
                            ChangeState = ChangeModelState.Done;
                        }
                    }
                    break;

                // Runs for a single tick after a successful swap and always finishes by setting
                // the state to None.
                case ChangeModelState.Done:
                    {
                        // The list is emptied first and then rebuilt by handing every saved
                        // config, together with its ped, to ConfigureBodyguard.
                        RandomPeds.bodyguards.Clear();
                        foreach (var bodyguard in toReAdd)
                        {
                            RandomPeds.ConfigureBodyguard(bodyguard.ped, true, bodyguard);
                        }
                        toReAdd.Clear();
                        // Rebuilds the menus for the new model. Building also applies the stored
                        // face, tattoo, accessory and component values to the new ped.
                        InitMenu();
                        // Reopens the snapshot for the next swap and, with it, the respawn trigger
                        // in zombie mode.
                        ChangedSuccessfully = true;
                        Function.Call<float>((Hash)0x5DB660B38DD98A31, Game.Player, Zombies.IsZombiesEnabled ? 0.1f : 1.0f);

                        // Writes back the health and armour captured on the first Changing tick,
                        // so the new ped keeps the old ped's values.
                        player.Health = playerDatas.Health;
                        player.Armor = playerDatas.Armor;

                        // The steps here run in a fixed order, after InitMenu and the vitals
                        // restore: first the backpack update, then the respawn flag is cleared,
                        // then weapons are loaded from JSON.
                        ItemsFunctionnality.UpdateBackpack();

                        RespawnAfterDeath = false;

                        WeaponManager.LoadJsonWeapons();

                        // Back to None, which lets the adoption step below act again from this
                        // same tick on.
                        ChangeState = ChangeModelState.None;
                    }
                    break;
            }

            // The respawn handling, the model adoption and the periodic save all happen only in
            // zombie mode.
            if (Zombies.IsZombiesEnabled)
            {
                // Death is seen as the player not playing while the ped is dead. The flag remains
                // set through the respawn until Done clears it.
                if (!Game.Player.IsPlaying && player.IsDead)
                {
                    RespawnAfterDeath = true;
                }

                // Fires once the player is playing and in control again and no swap is running.
                // Because the next Changing tick sets ChangedSuccessfully to false, the trigger
                // does not repeat. Stamina becomes 50, and thirst or hunger at 30 or below becomes
                // 60: thirst 20 goes to 60, thirst 45 stays at 45.
                if(RespawnAfterDeath && Game.Player.IsPlaying && ChangedSuccessfully && Game.Player.CanControlCharacter)
                {
                    ChangeState = ChangeModelState.Changing;
                    Abilities.Stamina.Value = 50;
                    if (Abilities.Thirst.Value <= 30) Abilities.Thirst.Value = 60;
                    if (Abilities.Hunger.Value <= 30) Abilities.Hunger.Value = 60;
                }

                // When the model differs outside a respawn and outside an outfit change still
                // under way, the current model is adopted into the outfit and saved. The outfit
                // therefore follows model changes made by other means.
                if (!RespawnAfterDeath && Game.Player.IsPlaying && ChangeState == ChangeModelState.None)
                {
                    if (CurrentOutfit.Model != player.Model.ToString())
                    {
                        // Stores the ped's current model string in the outfit, saves, and rebuilds
                        // the menus for that model.
                        CurrentOutfit.Model = player.Model.ToString();
                        JsonDatas.SaveJson();
                        InitMenu();
                    }
                }

                // Strictly more than 30,000 ms must pass. For example, with LastSaveTime 10,000 a
                // save happens at GameTime 40,001 but not at 40,000.
                if (Game.GameTime - LastSaveTime > 30 * 1000)
                {
                    // The axes are copied one by one into the existing saved Position object, not
                    // replaced by a new one. Health and armour are saved here too, so a respawn or
                    // swap starts from recent values.
                    playerDatas.Position.X = player.Position.X;
                    playerDatas.Position.Y = player.Position.Y;
                    playerDatas.Position.Z = player.Position.Z;
                    playerDatas.Heading = player.Heading;
                    playerDatas.Health = player.Health;
                    playerDatas.Armor = player.Armor;     
                    JsonDatas.SaveJson();
                    LastSaveTime = Game.GameTime;
                }
            }
        };
    }

    public enum KeyboardCaller
    {
        SaveOutfit,
        DeleteOutfit
    }

    /// <summary>
    /// Attaches an Opening handler to the outfit picker. The constructor calls it once, and every
    /// extra call would add one more handler that rebuilds the list again on each open.
    /// </summary>
    public static void UpdateOutfits()
    {
        Outfits.Menu.Opening += (c, d) =>
        {
            // The list is rebuilt on every open, so outfits saved or deleted through the keyboard
            // screens appear the next time the menu opens.
            Outfits.Menu.Clear();

            NativeItem SaveCurrent = new NativeItem("Save current");

            NativeItem DeleteOutfit = new NativeItem("Delete Outfit");

            SaveCurrent.Activated += (a, b) =>
            {
                // Only opens the keyboard screen with the SaveOutfit caller and "New outfit" as
                // its text. The saving itself happens wherever that screen's result is handled.
                Menu.CallScreen(Menu.KeyboardCaller.SaveOutfit, "New outfit");
            };

            DeleteOutfit.Activated += (a, b) =>
            {
                // Deleting is offered only while more than one outfit exists. This keeps the
                // at-least-one-outfit rule the constructor sets up; with a single outfit a
                // subtitle shows for 2500 ms instead.
                if (playerDatas.Outfits != null && playerDatas.Outfits.Count > 1)
                {
                    Menu.CallScreen(Menu.KeyboardCaller.DeleteOutfit, "");
                }
                else ShowSubtitle("You must have at least one outfit", 2500);
            };

            Outfits.Menu.Add(SaveCurrent);
            Outfits.Menu.Add(DeleteOutfit);

            foreach (var outfit in playerDatas.Outfits)
            {
                NativeItem outfitItem = new NativeItem(outfit.Key);
                Outfits.Menu.Add(outfitItem);
                // The right badge marks the current outfit. The activation handler below treats a
                // badge as "already selected".
                if (outfit.Key == playerDatas.CurrentOutfitName)
                {
                    outfitItem.RightBadgeSet = new BadgeSet("commonmenu", "shop_clothing_icon_a", "shop_clothing_icon_b");
                }

                // Activating an outfit that is already selected does nothing. Otherwise every
                // badge is removed, this item gets the badge, the new name is saved and Changing
                // is set. The tick then swaps the model if it differs and, through Done, runs
                // InitMenu for the chosen outfit.
                outfitItem.Activated += (a, b) =>
                {
                    if (outfitItem.RightBadgeSet == null)
                    {
                        foreach (var item in Outfits.Menu.Items)
                        {
                            if (item.RightBadgeSet != null)
                            {
                                item.RightBadgeSet = null;
                            }
                        }
                        outfitItem.RightBadgeSet = new BadgeSet("commonmenu", "shop_clothing_icon_a", "shop_clothing_icon_b");
                        playerDatas.CurrentOutfitName = outfit.Key;
                        JsonDatas.SaveJson();
                        ChangeState = ChangeModelState.Changing;
                    }
                };
            }
        };
    }

    /// <summary>
    /// True only for two specific model strings. It decides whether the face menus are built and
    /// whether the Decals and Face submenus are linked into the root menu.
    /// </summary>
    public static bool isMp => player.Model.ToString() == "0x9C9EFFD8" || player.Model.ToString() == "0x705E61F2";
    /// <summary>
    /// Rebuilds the whole appearance menu tree for the current ped and CurrentOutfit, applying
    /// stored values to the ped as each item is created. It is called from Done and after model
    /// adoption. Each call creates new menu objects and adds them to Menu.pool again.
    /// </summary>
    public static void InitMenu()
    {
        // After clearing, the outfit picker is always the first entry of the root menu, with every
        // other submenu linked after it.
        PlayerMenu.Menu.Clear();
        PlayerMenu.Menu.AddSubMenu(Outfits.Menu);

        // These constructors only create the items. The menus are linked to their parents by the
        // AddSubMenu calls near the end, and the links for Decals and Face depend on isMp.
        NativeSubmenuItem Decals = new NativeSubmenuItem(new NativeMenu("Zombimod", "Decal Overlays"), PlayerMenu.Menu);
        NativeSubmenuItem Tattoos = new NativeSubmenuItem(new NativeMenu("Zombimod", "Tattoos"), Decals.Menu);
        NativeSubmenuItem Back = new NativeSubmenuItem(new NativeMenu("Zombimod", "Back"), Tattoos.Menu);
        NativeSubmenuItem Head = new NativeSubmenuItem(new NativeMenu("Zombimod", "Head"), Tattoos.Menu);
        NativeSubmenuItem LeftArm = new NativeSubmenuItem(new NativeMenu("Zombimod", "Left arm"), Tattoos.Menu);
        NativeSubmenuItem LeftLeg = new NativeSubmenuItem(new NativeMenu("Zombimod", "Left leg"), Tattoos.Menu);
        NativeSubmenuItem Neck = new NativeSubmenuItem(new NativeMenu("Zombimod", "Neck"), Tattoos.Menu);
        NativeSubmenuItem RightArm = new NativeSubmenuItem(new NativeMenu("Zombimod", "Right arm"), Tattoos.Menu);
        NativeSubmenuItem RightLeg = new NativeSubmenuItem(new NativeMenu("Zombimod", "Right leg"), Tattoos.Menu);
        NativeSubmenuItem Torso = new NativeSubmenuItem(new NativeMenu("Zombimod", "Torso"), Tattoos.Menu);
        NativeSubmenuItem Hair = new NativeSubmenuItem(new NativeMenu("Zombimod", "Hair Overlays"), Decals.Menu);

        NativeSubmenuItem Face = new NativeSubmenuItem(new NativeMenu("Zombimod", "Facial (MP only)"), PlayerMenu.Menu);
        NativeSubmenuItem FaceOverlay = new NativeSubmenuItem(new NativeMenu("Zombimod", "Overlay"), Face.Menu);

        NativeSubmenuItem FaceMicroMorph = new NativeSubmenuItem(new NativeMenu("Zombimod", "Micro morph"), Face.Menu);
        NativeSubmenuItem FaceBlendData = new NativeSubmenuItem(new NativeMenu("Zombimod", "Blend data"), Face.Menu);
        int[] hairColorsRange = Enumerable.Range(0, 64).ToArray(); // Min 0; Max 63
        int[] faceAndToneColors = Enumerable.Range(0, 47).ToArray(); // Min 0; Max 46
        NativeListItem<int> ShapeFather = new NativeListItem<int>("Shape Father", faceAndToneColors);
        NativeListItem<int> ShapeMother = new NativeListItem<int>("Shape Mother", faceAndToneColors);
        NativeListItem<int> ToneFather = new NativeListItem<int>("Tone Father", faceAndToneColors);
        NativeListItem<int> ToneMother = new NativeListItem<int>("Tone Mother", faceAndToneColors);
        // 101 values from 0.00 to 1.00 in steps of 0.01; for example, i = 7 gives 0.07. Rounding
        // to two places makes stored values, which come from this same list, equal to a list entry
        // when they are selected again.
        var floatRange = Enumerable.Range(0, 101).Select(i => (float)Math.Round(i * (1.0f / 100.0f), 2)).ToArray();
        NativeListItem<float> ShapeMix = new NativeListItem<float>("Shape mix", floatRange);
        NativeListItem<float> ToneMix = new NativeListItem<float>("Tone mix", floatRange);

        // Blend data, micro morphs, hair and eye colour and facial overlays are built and applied
        // only for the two models isMp accepts.
        if (isMp)
        {
            ShapeFather.SelectedItem = CurrentOutfit.FacialMpProp.blendData.ShapeFather;
            ShapeMother.SelectedItem = CurrentOutfit.FacialMpProp.blendData.ShapeMother;
            ToneFather.SelectedItem = CurrentOutfit.FacialMpProp.blendData.ToneFather;
            ToneMother.SelectedItem = CurrentOutfit.FacialMpProp.blendData.ToneMother;
            ShapeMix.SelectedItem = CurrentOutfit.FacialMpProp.blendData.ShapeMix;
            ToneMix.SelectedItem = CurrentOutfit.FacialMpProp.blendData.ToneMix;
            // Applies the stored blend at once, so a rebuilt menu and the ped agree. The
            // third-parent arguments and the third mix are fixed at 0 and 0f, both here and in
            // BlendChanged.
            Function.Call(Hash._SET_PED_HEAD_BLEND_DATA, player, ShapeFather.SelectedItem, ShapeMother.SelectedItem, 0, ToneFather.SelectedItem, ToneMother.SelectedItem, 0, ShapeMix.SelectedItem, ToneMix.SelectedItem, 0f, 0);
            // A change of any of the six rows applies the blend and writes all six fields from the
            // current list selections, so the saved block always matches what was just applied.
            void BlendChanged()
            {
                Function.Call(Hash._SET_PED_HEAD_BLEND_DATA, player, ShapeFather.SelectedItem, ShapeMother.SelectedItem, 0, ToneFather.SelectedItem, ToneMother.SelectedItem, 0, ShapeMix.SelectedItem, ToneMix.SelectedItem, 0f, 0);
                CurrentOutfit.FacialMpProp.blendData.ShapeFather = ShapeFather.SelectedItem;
                CurrentOutfit.FacialMpProp.blendData.ShapeMother = ShapeMother.SelectedItem;
                CurrentOutfit.FacialMpProp.blendData.ToneFather = ToneFather.SelectedItem;
                CurrentOutfit.FacialMpProp.blendData.ToneMother = ToneMother.SelectedItem;
                CurrentOutfit.FacialMpProp.blendData.ShapeMix = ShapeMix.SelectedItem;
                CurrentOutfit.FacialMpProp.blendData.ToneMix = ToneMix.SelectedItem;
                JsonDatas.SaveJson();
            }
            // All six rows share BlendChanged, so changing any one of them reapplies and saves the
            // whole blend.
            ShapeFather.ItemChanged += (a, b) => BlendChanged();
            ShapeMother.ItemChanged += (a, b) => BlendChanged();
            ToneFather.ItemChanged += (a, b) => BlendChanged();
            ToneMother.ItemChanged += (a, b) => BlendChanged();
            ShapeMix.ItemChanged += (a, b) => BlendChanged();
            ToneMix.ItemChanged += (a, b) => BlendChanged();

            // 41 values from -1.00 to 1.00 in steps of 0.05: i = 0 gives -1.0, i = 20 gives 0.0
            // and i = 40 gives 1.0.
            var floatFaceRange = Enumerable.Range(0, 41).Select(i => (float)Math.Round(-1.0f + i * (1f / 20.0f), 2)).ToArray();
            // The position of each name is the feature index passed to the native call and used by
            // both switches below, so reordering this array changes which face feature each row
            // edits and saves.
            string[] MicroMorphNames = new string[] { "Nose Width",
            "Nose Peak",
            "Nose Length",
            "Nose Bone Curveness",
            "Nose Tip",
            "Nose Bone Twist",
            "Eyebrow UpDown",
            "Eyebrow InOut",
            "Cheek Bones UpDown",
            "Cheek Sideways Bone Size",
            "Cheek Bones Width",
            "Eye Opening",
            "Lip Thickness",
            "Jaw Bone Width",
            "Jaw Bone Shape",
            "Chin Bone UpDown",
            "Chin Bone Length",
            "Chin Bone Shape",
            "Chin Hole",
            "Neck Thickness"
            };

            for (int i = 0; i < MicroMorphNames.Length; i++)
            {
                // Each pass gets its own copy of the loop index, so every ItemChanged closure
                // keeps the index of its own row.
                int index = i;
                NativeListItem<float> MicroMorphItem = new NativeListItem<float>(MicroMorphNames[index], floatFaceRange);

                // -2.0f lies outside the list's range and remains only when the switch has no case
                // for the index. Every index from 0 to 19 has a case, so each row gets a stored
                // value and a handler.
                float ToEdit = -2.0f;
                switch (index)
                {
                    case 0: ToEdit = CurrentOutfit.FacialMpProp.microMorph.NoseWidth; break;
                    case 1: ToEdit = CurrentOutfit.FacialMpProp.microMorph.NosePeak; break;
                    case 2: ToEdit = CurrentOutfit.FacialMpProp.microMorph.NoseLength; break;
                    case 3: ToEdit = CurrentOutfit.FacialMpProp.microMorph.NoseBoneCurveness; break;
                    case 4: ToEdit = CurrentOutfit.FacialMpProp.microMorph.NoseTip; break;
                    case 5: ToEdit = CurrentOutfit.FacialMpProp.microMorph.NoseBoneTwist; break;
                    case 6: ToEdit = CurrentOutfit.FacialMpProp.microMorph.EyebrowUpDown; break;
                    case 7: ToEdit = CurrentOutfit.FacialMpProp.microMorph.EyebrowInOut; break;
                    case 8: ToEdit = CurrentOutfit.FacialMpProp.microMorph.CheekBonesUpDown; break;
                    case 9: ToEdit = CurrentOutfit.FacialMpProp.microMorph.CheekSidewaysBoneSize; break;
                    case 10: ToEdit = CurrentOutfit.FacialMpProp.microMorph.CheekBonesWidth; break;
                    case 11: ToEdit = CurrentOutfit.FacialMpProp.microMorph.EyeOpening; break;
                    case 12: ToEdit = CurrentOutfit.FacialMpProp.microMorph.LipThickness; break;
                    case 13: ToEdit = CurrentOutfit.FacialMpProp.microMorph.JawBoneWidth; break;
                    case 14: ToEdit = CurrentOutfit.FacialMpProp.microMorph.JawBoneShape; break;
                    case 15: ToEdit = CurrentOutfit.FacialMpProp.microMorph.ChinBoneUpDown; break;
                    case 16: ToEdit = CurrentOutfit.FacialMpProp.microMorph.ChinBoneLength; break;
                    case 17: ToEdit = CurrentOutfit.FacialMpProp.microMorph.ChinBoneShape; break;
                    case 18: ToEdit = CurrentOutfit.FacialMpProp.microMorph.ChinHole; break;
                    case 19: ToEdit = CurrentOutfit.FacialMpProp.microMorph.NeckThickness; break;

                }

                MicroMorphItem.SelectedItem = ToEdit;
                // Applies the stored value for this feature index as the row is built.
                Function.Call((Hash)0x71A5C1DBA060049E, player, index, MicroMorphItem.SelectedItem);

                if (ToEdit != -2.0f)
                {
                    // Applies the new value, copies it into the micro-morph field chosen by the
                    // same index, and saves.
                    MicroMorphItem.ItemChanged += (a, b) =>
                    {
                        Function.Call((Hash)0x71A5C1DBA060049E, player, index, MicroMorphItem.SelectedItem);
                        ToEdit = MicroMorphItem.SelectedItem;
                        switch (index)
                        {
                            case 0: CurrentOutfit.FacialMpProp.microMorph.NoseWidth = ToEdit; break;
                            case 1: CurrentOutfit.FacialMpProp.microMorph.NosePeak = ToEdit; break;
                            case 2: CurrentOutfit.FacialMpProp.microMorph.NoseLength = ToEdit; break;
                            case 3: CurrentOutfit.FacialMpProp.microMorph.NoseBoneCurveness = ToEdit; break;
                            case 4: CurrentOutfit.FacialMpProp.microMorph.NoseTip = ToEdit; break;
                            case 5: CurrentOutfit.FacialMpProp.microMorph.NoseBoneTwist = ToEdit; break;
                            case 6: CurrentOutfit.FacialMpProp.microMorph.EyebrowUpDown = ToEdit; break;
                            case 7: CurrentOutfit.FacialMpProp.microMorph.EyebrowInOut = ToEdit; break;
                            case 8: CurrentOutfit.FacialMpProp.microMorph.CheekBonesUpDown = ToEdit; break;
                            case 9: CurrentOutfit.FacialMpProp.microMorph.CheekSidewaysBoneSize = ToEdit; break;
                            case 10: CurrentOutfit.FacialMpProp.microMorph.CheekBonesWidth = ToEdit; break;
                            case 11: CurrentOutfit.FacialMpProp.microMorph.EyeOpening = ToEdit; break;
                            case 12: CurrentOutfit.FacialMpProp.microMorph.LipThickness = ToEdit; break;
                            case 13: CurrentOutfit.FacialMpProp.microMorph.JawBoneWidth = ToEdit; break;
                            case 14: CurrentOutfit.FacialMpProp.microMorph.JawBoneShape = ToEdit; break;
                            case 15: CurrentOutfit.FacialMpProp.microMorph.ChinBoneUpDown = ToEdit; break;
                            case 16: CurrentOutfit.FacialMpProp.microMorph.ChinBoneLength = ToEdit; break;
                            case 17: CurrentOutfit.FacialMpProp.microMorph.ChinBoneShape = ToEdit; break;
                            case 18: CurrentOutfit.FacialMpProp.microMorph.ChinHole = ToEdit; break;
                            case 19: CurrentOutfit.FacialMpProp.microMorph.NeckThickness = ToEdit; break;
                        }
                        JsonDatas.SaveJson();
                    };
                }
                FaceMicroMorph.Menu.Add(MicroMorphItem);
            }

            FaceBlendData.Menu.Add(ShapeFather);
            FaceBlendData.Menu.Add(ShapeMother);
            FaceBlendData.Menu.Add(ToneFather);
            FaceBlendData.Menu.Add(ToneMother);
            FaceBlendData.Menu.Add(ShapeMix);
            FaceBlendData.Menu.Add(ToneMix);

            int[] EyeColorRange = Enumerable.Range(0, 33).ToArray(); // Min 0; Max 32

            NativeListItem<int> HairMainColor = new NativeListItem<int>("Hair main color", hairColorsRange);
            NativeListItem<int> HairSecondaryColor = new NativeListItem<int>("Hair secondary color", hairColorsRange);
            NativeListItem<int> EyeColor = new NativeListItem<int>("Eye color", EyeColorRange);
            Face.Menu.Add(HairMainColor);
            Face.Menu.Add(HairSecondaryColor);
            Face.Menu.Add(EyeColor);

            // The hair colours are selected straight from the stored values. The eye colour is
            // selected only if it lies in 0 to 32; otherwise the list keeps its initial selection.
            HairMainColor.SelectedItem = CurrentOutfit.FacialMpProp.HairMainColor;
            HairSecondaryColor.SelectedItem = CurrentOutfit.FacialMpProp.HairSecondaryColor;
            int EyeColorToedit = CurrentOutfit.FacialMpProp.EyeColor;
            if (EyeColorRange.Contains(EyeColorToedit))
            {
                EyeColor.SelectedItem = EyeColorToedit;
            }

            // The hair colour call takes both colours together, so both this call and the two hair
            // handlers always pass the current main and secondary selections.
            Function.Call((Hash)0x4CFFC65454C93A49, Game.Player.Character, HairMainColor.SelectedItem, HairSecondaryColor.SelectedItem);
            Function.Call(Hash._SET_PED_EYE_COLOR, Game.Player.Character, EyeColor.SelectedItem);
            HairMainColor.ItemChanged += (a, b) =>
            {
                Function.Call((Hash)0x4CFFC65454C93A49, Game.Player.Character, HairMainColor.SelectedItem, HairSecondaryColor.SelectedItem);
                CurrentOutfit.FacialMpProp.HairMainColor = HairMainColor.SelectedItem;
                JsonDatas.SaveJson();
            };

            HairSecondaryColor.ItemChanged += (a, b) =>
            {
                Function.Call((Hash)0x4CFFC65454C93A49, Game.Player.Character, HairMainColor.SelectedItem, HairSecondaryColor.SelectedItem);
                CurrentOutfit.FacialMpProp.HairSecondaryColor = HairSecondaryColor.SelectedItem;
                JsonDatas.SaveJson();
            };

            EyeColor.ItemChanged += (a, b) =>
            {
                Function.Call(Hash._SET_PED_EYE_COLOR, Game.Player.Character, EyeColor.SelectedItem);
                CurrentOutfit.FacialMpProp.EyeColor = EyeColor.SelectedItem;
                JsonDatas.SaveJson();
            };

            // The same 0.00 to 1.00 list as floatRange, used for overlay opacity.
            var floatOverlayRange = Enumerable.Range(0, 101).Select(i => (float)Math.Round(i * (1.0f / 100.0f), 2)).ToArray();

            // The position of each name is used as the overlay id for the native calls. The
            // switches below select the matching stored entry by name.
            string[] OverlayNames = new string[] { "Blemishes", "Facial Hair", "Eyebrows", "Ageing", "Makeup", "Blush", "Complexion", "Sun Damage", "Lipstick", "Moles/Freckles", "Chest Hair", "Body Blemishes", "Add Body Blemishes" };
            for (int i = 0; i < OverlayNames.Length; i++)
            {
                int overlayID = i;

                NativeSubmenuItem tempMenu = new NativeSubmenuItem(new NativeMenu("Zombimod", OverlayNames[overlayID]), FaceOverlay.Menu);
                // Six overlays get main and secondary colour rows. The others offer only variation
                // and opacity.
                bool HasColors = false;
                switch (OverlayNames[overlayID])
                {
                    case "Facial Hair":
                        HasColors = true; break;
                    case "Eyebrows":
                        HasColors = true; break;
                    case "Makeup":
                        HasColors = true; break;
                    case "Blush":
                        HasColors = true; break;
                    case "Lipstick":
                        HasColors = true; break;
                    case "Chest Hair":
                        HasColors = true; break;
                }

                // The variation list runs from 0 to one less than the count the native call
                // returns for this overlay id, with 255 appended. A count of 3 gives [0, 1, 2,
                // 255]. Before the stored values are read, the selection defaults to 255 and full
                // opacity.
                int variations = Function.Call<int>((Hash)0xCF1CE768BB43480E, overlayID);
                int[] variationRange = Enumerable.Range(0, variations).Concat(new[] { 255 }).ToArray();
                NativeListItem<int> typeItem = new NativeListItem<int>("Variation", variationRange);
                NativeListItem<float> opacityItem = new NativeListItem<float>("Opacity", floatOverlayRange);

                typeItem.SelectedItem = 255;
                opacityItem.SelectedItem = 1.0f;

                // 65 colour values, 0 to 64, shared by the main and secondary colour rows.
                int[] overlayColors = Enumerable.Range(0, 65).ToArray();
                tempMenu.Menu.Add(typeItem);
                tempMenu.Menu.Add(opacityItem);

                NativeListItem<int> MainColor = new NativeListItem<int>("Main color", overlayColors);
                NativeListItem<int> SecondaryColor = new NativeListItem<int>("Secondary color", overlayColors);

                // Both variables start as fresh objects. The switch replaces exactly one of them
                // with the stored entry, and which one depends on whether the overlay type has
                // colours.
                DracarysModHelper.Outfit.FacialMp.OverlayData.OverlayEntry ToEdit = new DracarysModHelper.Outfit.FacialMp.OverlayData.OverlayEntry();
                DracarysModHelper.Outfit.FacialMp.OverlayData.OverlayWithCol ToEditWithCol = new DracarysModHelper.Outfit.FacialMp.OverlayData.OverlayWithCol();
                switch (OverlayNames[overlayID])
                {
                    case "Blemishes":
                        ToEdit = CurrentOutfit.FacialMpProp.Overlay.Blemishes;
                        break;
                    case "Facial Hair":
                        ToEditWithCol = CurrentOutfit.FacialMpProp.Overlay.FacialHair;
                        break;
                    case "Eyebrows":
                        ToEditWithCol = CurrentOutfit.FacialMpProp.Overlay.Eyebrows;
                        break;
                    case "Ageing":
                        ToEdit = CurrentOutfit.FacialMpProp.Overlay.Ageing;
                        break;
                    case "Makeup":
                        ToEditWithCol = CurrentOutfit.FacialMpProp.Overlay.Makeup;
                        break;
                    case "Blush":
                        ToEditWithCol = CurrentOutfit.FacialMpProp.Overlay.Blush;
                        break;
                    case "Complexion":
                        ToEdit = CurrentOutfit.FacialMpProp.Overlay.Complexion;
                        break;
                    case "Sun Damage":
                        ToEdit = CurrentOutfit.FacialMpProp.Overlay.SunDamage;
                        break;
                    case "Lipstick":
                        ToEditWithCol = CurrentOutfit.FacialMpProp.Overlay.Lipstick;
                        break;
                    case "Moles/Freckles":
                        ToEdit = CurrentOutfit.FacialMpProp.Overlay.MolesFreckles;
                        break;
                    case "Chest Hair":
                        ToEditWithCol = CurrentOutfit.FacialMpProp.Overlay.ChestHair;
                        break;
                    case "Body Blemishes":
                        ToEdit = CurrentOutfit.FacialMpProp.Overlay.BodyBlemishes;
                        break;
                    case "Add Body Blemishes":
                        ToEdit = CurrentOutfit.FacialMpProp.Overlay.AddBodyBlemishes;
                        break;
                }

                if (ToEdit != null || ToEditWithCol != null)
                {
                    // The selection is first taken from ToEdit. For colour overlays ToEdit is
                    // still the fresh object, and the selection is set again from ToEditWithCol
                    // inside the HasColors block.
                    typeItem.SelectedItem = ToEdit.Variation;
                    opacityItem.SelectedItem = ToEdit.Opacity;
                    // 1 for Facial Hair, Eyebrows and Chest Hair, 2 for Blush, Lipstick and
                    // Makeup, 0 for the rest. It is passed unchanged to the colour native call.
                    int ColorType = 0;
                    switch (OverlayNames[overlayID])
                    {
                        case "Facial Hair":
                        case "Eyebrows":
                        case "Chest Hair":
                            ColorType = 1; break;
                        case "Blush":
                        case "Lipstick":
                        case "Makeup":
                            ColorType = 2; break;
                    }
                    // Applies this overlay id with the variation and opacity selected at this
                    // point.
                    Function.Call((Hash)0x48F44967FA05CC1E, player, overlayID, typeItem.SelectedItem, opacityItem.SelectedItem);

                    // The handler writes the new variation into both objects, but the switch
                    // stores only the one that matches this overlay's name back into the outfit
                    // before saving.
                    typeItem.ItemChanged += (a, b) =>
                    {

                        Function.Call((Hash)0x48F44967FA05CC1E, player, overlayID, typeItem.SelectedItem, opacityItem.SelectedItem);
                        ToEdit.Variation = typeItem.SelectedItem;
                        ToEditWithCol.Variation = typeItem.SelectedItem;

                        switch (OverlayNames[overlayID])
                        {
                            case "Blemishes":
                                CurrentOutfit.FacialMpProp.Overlay.Blemishes = ToEdit;
                                break;
                            case "Facial Hair":
                                CurrentOutfit.FacialMpProp.Overlay.FacialHair = ToEditWithCol;
                                break;
                            case "Eyebrows":
                                CurrentOutfit.FacialMpProp.Overlay.Eyebrows = ToEditWithCol;
                                break;
                            case "Ageing":
                                CurrentOutfit.FacialMpProp.Overlay.Ageing = ToEdit;
                                break;
                            case "Makeup":
                                CurrentOutfit.FacialMpProp.Overlay.Makeup = ToEditWithCol;
                                break;
                            case "Blush":
                                CurrentOutfit.FacialMpProp.Overlay.Blush = ToEditWithCol;
                                break;
                            case "Complexion":
                                CurrentOutfit.FacialMpProp.Overlay.Complexion = ToEdit;
                                break;
                            case "Sun Damage":
                                CurrentOutfit.FacialMpProp.Overlay.SunDamage = ToEdit;
                                break;
                            case "Lipstick":
                                CurrentOutfit.FacialMpProp.Overlay.Lipstick = ToEditWithCol;
                                break;
                            case "Moles/Freckles":
                                CurrentOutfit.FacialMpProp.Overlay.MolesFreckles = ToEdit;
                                break;
                            case "Chest Hair":
                                CurrentOutfit.FacialMpProp.Overlay.ChestHair = ToEditWithCol;
                                break;
                            case "Body Blemishes":
                                CurrentOutfit.FacialMpProp.Overlay.BodyBlemishes = ToEdit;
                                break;
                            case "Add Body Blemishes":
                                CurrentOutfit.FacialMpProp.Overlay.AddBodyBlemishes = ToEdit;
                                break;
                        }
                        JsonDatas.SaveJson();
                    };

                    // Works like the variation handler, but for opacity: the native call gets both
                    // current selections, and only the object matching the name is stored.
                    opacityItem.ItemChanged += (a, b) =>
                    {
                        Function.Call((Hash)0x48F44967FA05CC1E, player, overlayID, typeItem.SelectedItem, opacityItem.SelectedItem);
                        ToEdit.Opacity = opacityItem.SelectedItem;
                        ToEditWithCol.Opacity = opacityItem.SelectedItem;

                        switch (OverlayNames[overlayID])
                        {
                            case "Blemishes":
                                CurrentOutfit.FacialMpProp.Overlay.Blemishes = ToEdit;
                                break;
                            case "Facial Hair":
                                CurrentOutfit.FacialMpProp.Overlay.FacialHair = ToEditWithCol;
                                break;
                            case "Eyebrows":
                                CurrentOutfit.FacialMpProp.Overlay.Eyebrows = ToEditWithCol;
                                break;
                            case "Ageing":
                                CurrentOutfit.FacialMpProp.Overlay.Ageing = ToEdit;
                                break;
                            case "Makeup":
                                CurrentOutfit.FacialMpProp.Overlay.Makeup = ToEditWithCol;
                                break;
                            case "Blush":
                                CurrentOutfit.FacialMpProp.Overlay.Blush = ToEditWithCol;
                                break;
                            case "Complexion":
                                CurrentOutfit.FacialMpProp.Overlay.Complexion = ToEdit;
                                break;
                            case "Sun Damage":
                                CurrentOutfit.FacialMpProp.Overlay.SunDamage = ToEdit;
                                break;
                            case "Lipstick":
                                CurrentOutfit.FacialMpProp.Overlay.Lipstick = ToEditWithCol;
                                break;
                            case "Moles/Freckles":
                                CurrentOutfit.FacialMpProp.Overlay.MolesFreckles = ToEdit;
                                break;
                            case "Chest Hair":
                                CurrentOutfit.FacialMpProp.Overlay.ChestHair = ToEditWithCol;
                                break;
                            case "Body Blemishes":
                                CurrentOutfit.FacialMpProp.Overlay.BodyBlemishes = ToEdit;
                                break;
                            case "Add Body Blemishes":
                                CurrentOutfit.FacialMpProp.Overlay.AddBodyBlemishes = ToEdit;
                                break;
                        }
                        JsonDatas.SaveJson();
                    };

                    // Colour overlays reload their variation, opacity and both colours from the
                    // stored colour entry, then apply the two colours with this overlay's
                    // ColorType.
                    if (HasColors)
                    {
                        typeItem.SelectedItem = ToEditWithCol.Variation;
                        opacityItem.SelectedItem = ToEditWithCol.Opacity;
                        MainColor.SelectedItem = ToEditWithCol.MainColor;
                        SecondaryColor.SelectedItem = ToEditWithCol.SecondaryColor;

                        Function.Call((Hash)0x497BF74A7B9CB952, player, overlayID, ColorType, MainColor.SelectedItem, SecondaryColor.SelectedItem);

                        // Reapplies both colours together, records the main colour and stores the
                        // colour entry back under this overlay's name before saving.
                        MainColor.ItemChanged += (a, b) =>
                        {
                            Function.Call((Hash)0x497BF74A7B9CB952, player, overlayID, ColorType, MainColor.SelectedItem, SecondaryColor.SelectedItem);
                            ToEditWithCol.MainColor = MainColor.SelectedItem;

                            switch (OverlayNames[overlayID])
                            {
                                case "Blemishes":
                                    CurrentOutfit.FacialMpProp.Overlay.Blemishes = ToEdit;
                                    break;
                                case "Facial Hair":
                                    CurrentOutfit.FacialMpProp.Overlay.FacialHair = ToEditWithCol;
                                    break;
                                case "Eyebrows":
                                    CurrentOutfit.FacialMpProp.Overlay.Eyebrows = ToEditWithCol;
                                    break;
                                case "Ageing":
                                    CurrentOutfit.FacialMpProp.Overlay.Ageing = ToEdit;
                                    break;
                                case "Makeup":
                                    CurrentOutfit.FacialMpProp.Overlay.Makeup = ToEditWithCol;
                                    break;
                                case "Blush":
                                    CurrentOutfit.FacialMpProp.Overlay.Blush = ToEditWithCol;
                                    break;
                                case "Complexion":
                                    CurrentOutfit.FacialMpProp.Overlay.Complexion = ToEdit;
                                    break;
                                case "Sun Damage":
                                    CurrentOutfit.FacialMpProp.Overlay.SunDamage = ToEdit;
                                    break;
                                case "Lipstick":
                                    CurrentOutfit.FacialMpProp.Overlay.Lipstick = ToEditWithCol;
                                    break;
                                case "Moles/Freckles":
                                    CurrentOutfit.FacialMpProp.Overlay.MolesFreckles = ToEdit;
                                    break;
                                case "Chest Hair":
                                    CurrentOutfit.FacialMpProp.Overlay.ChestHair = ToEditWithCol;
                                    break;
                                case "Body Blemishes":
                                    CurrentOutfit.FacialMpProp.Overlay.BodyBlemishes = ToEdit;
                                    break;
                                case "Add Body Blemishes":
                                    CurrentOutfit.FacialMpProp.Overlay.AddBodyBlemishes = ToEdit;
                                    break;
                            }
                            JsonDatas.SaveJson();
                        };

                        // Mirrors the main-colour handler for the secondary colour.
                        SecondaryColor.ItemChanged += (a, b) =>
                        {
                            Function.Call((Hash)0x497BF74A7B9CB952, player, overlayID, ColorType, MainColor.SelectedItem, SecondaryColor.SelectedItem);
                            ToEditWithCol.SecondaryColor = SecondaryColor.SelectedItem;

                            switch (OverlayNames[overlayID])
                            {
                                case "Blemishes":
                                    CurrentOutfit.FacialMpProp.Overlay.Blemishes = ToEdit;
                                    break;
                                case "Facial Hair":
                                    CurrentOutfit.FacialMpProp.Overlay.FacialHair = ToEditWithCol;
                                    break;
                                case "Eyebrows":
                                    CurrentOutfit.FacialMpProp.Overlay.Eyebrows = ToEditWithCol;
                                    break;
                                case "Ageing":
                                    CurrentOutfit.FacialMpProp.Overlay.Ageing = ToEdit;
                                    break;
                                case "Makeup":
                                    CurrentOutfit.FacialMpProp.Overlay.Makeup = ToEditWithCol;
                                    break;
                                case "Blush":
                                    CurrentOutfit.FacialMpProp.Overlay.Blush = ToEditWithCol;
                                    break;
                                case "Complexion":
                                    CurrentOutfit.FacialMpProp.Overlay.Complexion = ToEdit;
                                    break;
                                case "Sun Damage":
                                    CurrentOutfit.FacialMpProp.Overlay.SunDamage = ToEdit;
                                    break;
                                case "Lipstick":
                                    CurrentOutfit.FacialMpProp.Overlay.Lipstick = ToEditWithCol;
                                    break;
                                case "Moles/Freckles":
                                    CurrentOutfit.FacialMpProp.Overlay.MolesFreckles = ToEdit;
                                    break;
                                case "Chest Hair":
                                    CurrentOutfit.FacialMpProp.Overlay.ChestHair = ToEditWithCol;
                                    break;
                                case "Body Blemishes":
                                    CurrentOutfit.FacialMpProp.Overlay.BodyBlemishes = ToEdit;
                                    break;
                                case "Add Body Blemishes":
                                    CurrentOutfit.FacialMpProp.Overlay.AddBodyBlemishes = ToEdit;
                                    break;
                            }
                            JsonDatas.SaveJson();
                        };

                        tempMenu.Menu.Add(MainColor);
                        tempMenu.Menu.Add(SecondaryColor);
                    }
                }
                // Each overlay gets its own submenu under Overlay, and that submenu is also
                // registered with the pool.
                FaceOverlay.Menu.AddSubMenu(tempMenu.Menu);
                Menu.pool.Add(tempMenu.Menu);
            }
        }

        // A ped entry applies when its name, uppercased and cast to Model, equals the player's
        // model. Only those entries fill the tattoo zones and the hair list.
        foreach (var ped in DracarysModHelper.tattooDatas.PedDecalOverlays.Ped)
        {
            if ((Model)ped.Name.ToUpper() == player.Model)
            {
                // Each zone key selects both the submenu that shows its tattoos and the outfit's
                // stored list for that zone.
                foreach (var tattooType in ped.TypeTattoo)
                {
                    NativeSubmenuItem tempTattooType = null;
                    List<DracarysModHelper.Outfit.DecalEntry> ToEdit = new List<DracarysModHelper.Outfit.DecalEntry>();
                    switch (tattooType.Key)
                    {
                        case "ZONE_BACK":
                            tempTattooType = Back;
                            ToEdit = CurrentOutfit.decalOverlays.Tattoos.Back;
                            break;
                        case "ZONE_NECK":
                            tempTattooType = Neck;
                            ToEdit = CurrentOutfit.decalOverlays.Tattoos.Neck;
                            break;
                        case "ZONE_HEAD":
                            tempTattooType = Head;
                            ToEdit = CurrentOutfit.decalOverlays.Tattoos.Head;
                            break;
                        case "ZONE_RIGHT_ARM":
                            tempTattooType = RightArm;
                            ToEdit = CurrentOutfit.decalOverlays.Tattoos.RightArm;
                            break;
                        case "ZONE_LEFT_ARM":
                            tempTattooType = LeftArm;
                            ToEdit = CurrentOutfit.decalOverlays.Tattoos.LeftArm;
                            break;
                        case "ZONE_RIGHT_LEG":
                            tempTattooType = RightLeg;
                            ToEdit = CurrentOutfit.decalOverlays.Tattoos.RightLeg;
                            break;
                        case "ZONE_LEFT_LEG":
                            tempTattooType = LeftLeg;
                            ToEdit = CurrentOutfit.decalOverlays.Tattoos.LeftLeg;
                            break;
                        case "ZONE_TORSO":
                            tempTattooType = Torso;
                            ToEdit = CurrentOutfit.decalOverlays.Tattoos.Torso;
                            break;
                    }

                    // The zone menu is cleared first, so entries from an earlier rebuild do not
                    // pile up.
                    tempTattooType.Menu.Clear();

                    foreach (var tattoo in tattooType.Value.Overlays)
                    {
                        NativeItem tattooItem = new NativeItem(tattoo.Caption);
                        tempTattooType.Menu.Add(tattooItem);
                        // A tattoo counts as stored only when Name, Collection and Caption all
                        // match. Each stored one is applied to the ped by the hashes of its
                        // collection and name and gets a badge.
                        foreach (var checkTattoos in ToEdit)
                        {
                            if (checkTattoos.Name == tattoo.Name && checkTattoos.Collection == tattoo.Collection && checkTattoos.Caption == tattoo.Caption)
                            {
                                uint collection = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Collection);
                                uint nameHash = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Name);
                                Function.Call((Hash)0x5F5D1665E352A839, player, collection, nameHash);
                                tattooItem.RightBadgeSet = new BadgeSet("commonmenu", "shop_tattoos_icon_a", "shop_tattoos_icon_b");
                            }
                        }
                        // Toggles the tattoo. An unbadged item gets the badge and an entry unless
                        // a matching entry already exists; a badged item loses the badge and every
                        // matching entry. Removal walks a ToList copy, so the list can change
                        // while it is being iterated.
                        tattooItem.Activated += (a, b) =>
                        {
                            if (tattooItem.RightBadgeSet == null)
                            {
                                tattooItem.RightBadgeSet = new BadgeSet("commonmenu", "shop_tattoos_icon_a", "shop_tattoos_icon_b");
                                // A tattoo already in the list is not added a second time.
                                bool AlreadyAdded = false;
                                foreach (var checkTattoos in ToEdit)
                                {
                                    if (checkTattoos.Name == tattoo.Name && checkTattoos.Collection == tattoo.Collection && checkTattoos.Caption == tattoo.Caption)
                                    { AlreadyAdded = true; }
                                }
                                if (!AlreadyAdded)
                                {
                                    DracarysModHelper.Outfit.DecalEntry NewEntry = new DracarysModHelper.Outfit.DecalEntry();
                                    NewEntry.Caption = tattoo.Caption;
                                    NewEntry.Collection = tattoo.Collection;
                                    NewEntry.Name = tattoo.Name;
                                    ToEdit.Add(NewEntry);
                                }
                            }
                            else
                            {
                                tattooItem.RightBadgeSet = null;
                                foreach (var checkTattoos in ToEdit.ToList())
                                {
                                    if (checkTattoos.Name == tattoo.Name && checkTattoos.Collection == tattoo.Collection && checkTattoos.Caption == tattoo.Caption)
                                    {
                                        ToEdit.Remove(checkTattoos);
                                    }
                                }
                            }
                            // Stores the edited list back under this zone in the current outfit.
                            switch (tattooType.Key)
                            {
                                case "ZONE_BACK":
                                    CurrentOutfit.decalOverlays.Tattoos.Back = ToEdit;
                                    break;
                                case "ZONE_NECK":
                                    CurrentOutfit.decalOverlays.Tattoos.Neck = ToEdit;
                                    break;
                                case "ZONE_HEAD":
                                    CurrentOutfit.decalOverlays.Tattoos.Head = ToEdit;
                                    break;
                                case "ZONE_RIGHT_ARM":
                                    CurrentOutfit.decalOverlays.Tattoos.RightArm = ToEdit;
                                    break;
                                case "ZONE_LEFT_ARM":
                                    CurrentOutfit.decalOverlays.Tattoos.LeftArm = ToEdit;
                                    break;
                                case "ZONE_RIGHT_LEG":
                                    CurrentOutfit.decalOverlays.Tattoos.RightLeg = ToEdit;
                                    break;
                                case "ZONE_LEFT_LEG":
                                    CurrentOutfit.decalOverlays.Tattoos.LeftLeg = ToEdit;
                                    break;
                                case "ZONE_TORSO":
                                    CurrentOutfit.decalOverlays.Tattoos.Torso = ToEdit;
                                    break;
                            }
                            JsonDatas.SaveJson();
                            // After the save, the two calls made at the start of every swap run,
                            // and then the stored tattoos of all eight zones are applied again,
                            // not only those of the zone just edited.
                            Function.Call((Hash)0x0E5173C163976E38, player);
                            Function.Call((Hash)0xE3B27E70CEAB9F0C, player);

                            foreach (var checkTattoos in CurrentOutfit.decalOverlays.Tattoos.Torso)
                            {
                                uint collection = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Collection);
                                uint nameHash = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Name);
                                Function.Call((Hash)0x5F5D1665E352A839, player, collection, nameHash);
                            }
                            foreach (var checkTattoos in CurrentOutfit.decalOverlays.Tattoos.Back)
                            {
                                uint collection = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Collection);
                                uint nameHash = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Name);
                                Function.Call((Hash)0x5F5D1665E352A839, player, collection, nameHash);
                            }
                            foreach (var checkTattoos in CurrentOutfit.decalOverlays.Tattoos.Neck)
                            {
                                uint collection = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Collection);
                                uint nameHash = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Name);
                                Function.Call((Hash)0x5F5D1665E352A839, player, collection, nameHash);
                            }
                            foreach (var checkTattoos in CurrentOutfit.decalOverlays.Tattoos.Head)
                            {
                                uint collection = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Collection);
                                uint nameHash = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Name);
                                Function.Call((Hash)0x5F5D1665E352A839, player, collection, nameHash);
                            }
                            foreach (var checkTattoos in CurrentOutfit.decalOverlays.Tattoos.RightArm)
                            {
                                uint collection = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Collection);
                                uint nameHash = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Name);
                                Function.Call((Hash)0x5F5D1665E352A839, player, collection, nameHash);
                            }
                            foreach (var checkTattoos in CurrentOutfit.decalOverlays.Tattoos.LeftArm)
                            {
                                uint collection = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Collection);
                                uint nameHash = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Name);
                                Function.Call((Hash)0x5F5D1665E352A839, player, collection, nameHash);
                            }
                            foreach (var checkTattoos in CurrentOutfit.decalOverlays.Tattoos.RightLeg)
                            {
                                uint collection = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Collection);
                                uint nameHash = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Name);
                                Function.Call((Hash)0x5F5D1665E352A839, player, collection, nameHash);
                            }
                            foreach (var checkTattoos in CurrentOutfit.decalOverlays.Tattoos.LeftLeg)
                            {
                                uint collection = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Collection);
                                uint nameHash = Function.Call<uint>(Hash.GET_HASH_KEY, checkTattoos.Name);
                                Function.Call((Hash)0x5F5D1665E352A839, player, collection, nameHash);
                            }
                        };
                    }
                }
                // For these two named models, the Hair menu lists the ZONE_HEAD hair decals by
                // caption. These items have no activation handler.
                if (player.Model == (Model)"mp_f_freemode_01" || player.Model == (Model)"mp_m_freemode_01")
                {
                    Hair.Menu.Clear();

                    foreach (var tattoo in ped.HairDecal["ZONE_HEAD"].Overlays)
                    {
                        NativeItem tattooItem = new NativeItem(tattoo.Caption);
                        Hair.Menu.Add(tattooItem);
                    }
                }
            }
        }

        NativeSubmenuItem Accessories = new NativeSubmenuItem(new NativeMenu("Zombimod", "Accessories"), PlayerMenu.Menu);
        string[] accessoryNames = new string[]{
                "Hat",
                "Glasses",
                "Ear",
                "Watch",
                "Bangle",
        };

        // The accessory slot index equals the position in the array except for Watch, which uses
        // 6, and Bangle, which uses 7. So Hat is 0, Glasses 1, Ear 2.
        for (int i = 0; i < accessoryNames.Length; i++)
        {
            int accessoryID = i;

            switch (accessoryNames[i])
            {
                case "Watch":
                    accessoryID = 6;
                    break;
                case "Bangle":
                    accessoryID = 7;
                    break;
            }

            // The stored entry is captured once here. The handlers below keep writing into this
            // same object even if CurrentOutfit later resolves to another outfit.
            DracarysModHelper.Outfit.AccessoryEntry toEdit = null;
            switch (accessoryNames[i])
            {
                case "Hat":
                    toEdit = CurrentOutfit.AccessoriesProp.Hat;
                    break;
                case "Glasses":
                    toEdit = CurrentOutfit.AccessoriesProp.Glasses;
                    break;
                case "Ear":
                    toEdit = CurrentOutfit.AccessoriesProp.Ear;
                    break;
                case "Watch":
                    toEdit = CurrentOutfit.AccessoriesProp.Watch;
                    break;
                case "Bangle":
                    toEdit = CurrentOutfit.AccessoriesProp.Bangle;
                    break;
            }

            int prev_type = toEdit.Type;
            int prev_text = toEdit.Texture;

            // The type list is -1 followed by 0 up to one less than the drawable count. A count of
            // 4 gives Range(-1, 5) = [-1, 0, 1, 2, 3].
            int property_length = Function.Call<int>(Hash.GET_NUMBER_OF_PED_PROP_DRAWABLE_VARIATIONS, player, accessoryID);
            int[] range = Enumerable.Range(-1, property_length + 1).ToArray();
            NativeListItem<int> type = new NativeListItem<int>("Type", range);

            // A stored type outside the list is ignored, and the list keeps its initial selection.
            if (range.Contains(prev_type)) type.SelectedItem = prev_type;

            // The texture count is queried for the restored type. It yields count + 1 values plus
            // -1, so 3 textures give [0, 1, 2, 3, -1].
            int texture_length = Function.Call<int>(Hash.GET_NUMBER_OF_PED_PROP_TEXTURE_VARIATIONS, player, accessoryID, type.SelectedItem);
            int[] texture_range = Enumerable.Range(0, texture_length + 1).Concat(new[] { -1 }).ToArray();
            NativeListItem<int> texture = new NativeListItem<int>("Texture", texture_range);

            if (texture_range.Contains(prev_text)) texture.SelectedItem = prev_text;

            // The same call the type handler makes when -1 is chosen runs first; then the restored
            // type and texture are set.
            Function.Call((Hash)0x0943E5B8E078E76E, player, accessoryID);
            Function.Call(Hash.SET_PED_PROP_INDEX, player, accessoryID, type.SelectedItem, texture.SelectedItem, 1);

            NativeSubmenuItem tempAccess = new NativeSubmenuItem(new NativeMenu("Zombimod", accessoryNames[i]), Accessories.Menu);
            tempAccess.Menu.MouseBehavior = MenuMouseBehavior.Disabled;
            tempAccess.Menu.Add(type);
            tempAccess.Menu.Add(texture);

            Accessories.Menu.AddSubMenu(tempAccess.Menu);
            Menu.pool.Add(tempAccess.Menu);



            // When the type is -1, only the call with the slot index is made; otherwise the type
            // is set with the current texture. The texture list is then rebuilt as 0 up to count -
            // 1, followed by -1, so 3 textures give [0, 1, 2, -1]. The stored Texture changes only
            // in the texture handler.
            type.ItemChanged += (c, d) =>
            {
                if (toEdit != null)
                {

                    if (type.SelectedItem == -1)
                    {
                        Function.Call((Hash)0x0943E5B8E078E76E, player, accessoryID);
                    }
                    else
                    {
                        Function.Call(Hash.SET_PED_PROP_INDEX, player, accessoryID, type.SelectedItem, texture.SelectedItem, 1);
                    }

                    toEdit.Type = type.SelectedItem;

                    int length = Function.Call<int>(Hash.GET_NUMBER_OF_PED_PROP_TEXTURE_VARIATIONS, player, accessoryID, type.SelectedItem);

                    List<int> range2 = Enumerable.Range(0, length).ToList();
                    range2.Add(-1);

                    texture.SelectedIndex = 0;
                    texture.Items = range2;


                    JsonDatas.SaveJson();
                }
            };

            // With no type chosen (-1), the slot call is made and Texture is stored as -1.
            // Otherwise the new texture is applied and stored.
            texture.ItemChanged += (c, d) =>
            {
                if (toEdit != null)
                {
                    if (type.SelectedItem != -1)
                    {
                        Function.Call(Hash.SET_PED_PROP_INDEX, player, accessoryID, type.SelectedItem, texture.SelectedItem, 1);
                        toEdit.Texture = texture.SelectedItem;
                    }
                    else
                    {
                        Function.Call((Hash)0x0943E5B8E078E76E, player, accessoryID);
                        toEdit.Texture = -1;
                    }

                    JsonDatas.SaveJson();
                }
            };
        }

        NativeSubmenuItem Component = new NativeSubmenuItem(new NativeMenu("Zombimod", "Components"), PlayerMenu.Menu);

        // The position of each name is the component index passed to the natives. "Decl" is
        // skipped below but keeps its place, so Top stays at index 11.
        string[] componentNames = new string[]{
            "Head",
            "Mask",
            "Hair",
            "Torso",
            "Legs",
            "Hands/Back",
            "Shoes",
            "Teef",
            "Accessory",
            "Task",
            "Decl",
            "Top",
        };

        for (int i = 0; i < componentNames.Length; i++)
        {
            int index = i;

            if (componentNames[index] == "Decl") continue;

            // The stored entry is looked up by name here, and the handlers look it up again on
            // every change.
            DracarysModHelper.Outfit.SimpleDrawable toEdit = null;
            switch (componentNames[index])
            {
                case "Head":
                    toEdit = CurrentOutfit.Head;
                    break;
                case "Mask":
                    toEdit = CurrentOutfit.Mask;
                    break;
                case "Hair":
                    toEdit = CurrentOutfit.Hair;
                    break;
                case "Torso":
                    toEdit = CurrentOutfit.Torso;
                    break;
                case "Legs":
                    toEdit = CurrentOutfit.Legs;
                    break;
                case "Hands/Back":
                    toEdit = CurrentOutfit.HandsBack;
                    break;
                case "Shoes":
                    toEdit = CurrentOutfit.Shoes;
                    break;
                case "Teef":
                    toEdit = CurrentOutfit.Teef;
                    break;
                case "Accessory":
                    toEdit = CurrentOutfit.Accessory;
                    break;
                case "Task":
                    toEdit = CurrentOutfit.Task;
                    break;
                case "Top":
                    toEdit = CurrentOutfit.Top;
                    break;
            }

            int prev_type = toEdit.Type;
            int prev_text = toEdit.Texture;

            NativeSubmenuItem tempComponent = new NativeSubmenuItem(new NativeMenu("Zombimod", componentNames[index]), Component.Menu);
            tempComponent.Menu.MouseBehavior = MenuMouseBehavior.Disabled;

            // Built the same way as the accessory lists, but from the drawable and texture counts
            // of this component index.
            int property_length = Function.Call<int>(Hash.GET_NUMBER_OF_PED_DRAWABLE_VARIATIONS, player, index);
            int[] range = Enumerable.Range(-1, property_length + 1).ToArray();
            NativeListItem<int> type = new NativeListItem<int>("Type", range);

            if (range.Contains(prev_type)) type.SelectedItem = prev_type;

            int texture_length = Function.Call<int>(Hash.GET_NUMBER_OF_PED_TEXTURE_VARIATIONS, player, index, type.SelectedItem);
            int[] texture_range = Enumerable.Range(0, texture_length + 1).Concat(new[] { -1 }).ToArray();
            NativeListItem<int> texture = new NativeListItem<int>("Texture", texture_range);

            if (texture_range.Contains(prev_text)) texture.SelectedItem = prev_text;

            tempComponent.Menu.Add(type);
            tempComponent.Menu.Add(texture);

            Component.Menu.AddSubMenu(tempComponent.Menu);
            Menu.pool.Add(tempComponent.Menu);

            // The restored type is applied first with texture 0 and then with the restored
            // texture.
            Function.Call((Hash)0x262B14F48D29DE80, player, index, type.SelectedItem, 0, 0);
            Function.Call((Hash)0x262B14F48D29DE80, player, index, type.SelectedItem, texture.SelectedItem, 0);

            // Resolves toEdit from CurrentOutfit again on each change, so the edit goes into
            // whichever outfit is current when the row changes. It applies the new type with
            // texture 0, resets the texture list to index 0 and saves. A type of -1 is passed to
            // the native call as it is.
            type.ItemChanged += (c, d) =>
            {

                switch (componentNames[index])
                {
                    case "Head":
                        toEdit = CurrentOutfit.Head;
                        break;
                    case "Mask":
                        toEdit = CurrentOutfit.Mask;
                        break;
                    case "Hair":
                        toEdit = CurrentOutfit.Hair;
                        break;
                    case "Torso":
                        toEdit = CurrentOutfit.Torso;
                        break;
                    case "Legs":
                        toEdit = CurrentOutfit.Legs;
                        break;
                    case "Hands/Back":
                        toEdit = CurrentOutfit.HandsBack;
                        break;
                    case "Shoes":
                        toEdit = CurrentOutfit.Shoes;
                        break;
                    case "Teef":
                        toEdit = CurrentOutfit.Teef;
                        break;
                    case "Accessory":
                        toEdit = CurrentOutfit.Accessory;
                        break;
                    case "Task":
                        toEdit = CurrentOutfit.Task;
                        break;
                    case "Top":
                        toEdit = CurrentOutfit.Top;
                        break;
                }
                if (toEdit != null)
                {
                    Function.Call((Hash)0x262B14F48D29DE80, player, index, type.SelectedItem, 0, 0);
                    toEdit.Type = type.SelectedItem;

                    int length = Function.Call<int>(Hash.GET_NUMBER_OF_PED_TEXTURE_VARIATIONS, player, index, type.SelectedItem);

                    List<int> range2 = Enumerable.Range(0, length).ToList();
                    range2.Add(-1);

                    texture.SelectedIndex = 0;
                    texture.Items = range2;

                    JsonDatas.SaveJson();
                }
            };

            // Resolves the entry again, applies and stores the texture when an entry is found, and
            // saves in every case.
            texture.ItemChanged += (c, d) =>
            {

                switch (componentNames[index])
                {
                    case "Head":
                        toEdit = CurrentOutfit.Head;
                        break;
                    case "Mask":
                        toEdit = CurrentOutfit.Mask;
                        break;
                    case "Hair":
                        toEdit = CurrentOutfit.Hair;
                        break;
                    case "Torso":
                        toEdit = CurrentOutfit.Torso;
                        break;
                    case "Legs":
                        toEdit = CurrentOutfit.Legs;
                        break;
                    case "Hands/Back":
                        toEdit = CurrentOutfit.HandsBack;
                        break;
                    case "Shoes":
                        toEdit = CurrentOutfit.Shoes;
                        break;
                    case "Teef":
                        toEdit = CurrentOutfit.Teef;
                        break;
                    case "Accessory":
                        toEdit = CurrentOutfit.Accessory;
                        break;
                    case "Task":
                        toEdit = CurrentOutfit.Task;
                        break;
                    case "Top":
                        toEdit = CurrentOutfit.Top;
                        break;
                }
                if (toEdit != null)
                {
                    Function.Call((Hash)0x262B14F48D29DE80, player, index, type.SelectedItem, texture.SelectedItem, 0);
                    toEdit.Texture = texture.SelectedItem;
                }

                JsonDatas.SaveJson();
            };
        }


        // Every menu built in this call is registered with the pool, including Decals and Face
        // when isMp is false, even though they are then not linked into the root menu.
        Menu.pool.Add(Decals.Menu);
        Menu.pool.Add(Tattoos.Menu);
        Menu.pool.Add(Back.Menu);
        Menu.pool.Add(Head.Menu);
        Menu.pool.Add(LeftArm.Menu);
        Menu.pool.Add(LeftLeg.Menu);
        Menu.pool.Add(Neck.Menu);
        Menu.pool.Add(RightArm.Menu);
        Menu.pool.Add(RightLeg.Menu);
        Menu.pool.Add(Torso.Menu);
        Menu.pool.Add(Face.Menu);
        Menu.pool.Add(FaceOverlay.Menu);
        Menu.pool.Add(FaceMicroMorph.Menu);
        Menu.pool.Add(FaceBlendData.Menu);
        Menu.pool.Add(Accessories.Menu);
        Menu.pool.Add(Component.Menu);

        // Decals and Face are reachable from the root menu only for the two models isMp accepts.
        // Accessories and Components are always linked.
        if(isMp)
        {
            PlayerMenu.Menu.AddSubMenu(Decals.Menu);
            PlayerMenu.Menu.AddSubMenu(Face.Menu);
        }
        PlayerMenu.Menu.AddSubMenu(Accessories.Menu);
        PlayerMenu.Menu.AddSubMenu(Component.Menu);
        Decals.Menu.AddSubMenu(Tattoos.Menu);
        Tattoos.Menu.AddSubMenu(Back.Menu);
        Tattoos.Menu.AddSubMenu(Head.Menu);
        Tattoos.Menu.AddSubMenu(LeftArm.Menu);
        Tattoos.Menu.AddSubMenu(LeftLeg.Menu);
        Tattoos.Menu.AddSubMenu(Neck.Menu);
        Tattoos.Menu.AddSubMenu(RightArm.Menu);
        Tattoos.Menu.AddSubMenu(RightLeg.Menu);
        Tattoos.Menu.AddSubMenu(Torso.Menu);
        Face.Menu.AddSubMenu(FaceOverlay.Menu);
        Face.Menu.AddSubMenu(FaceMicroMorph.Menu);
        Face.Menu.AddSubMenu(FaceBlendData.Menu);
        // Turns off mouse input for every menu registered in Menu.pool at this point, including
        // menus registered by earlier rebuilds.
        foreach (NativeMenu modMenu in Menu.pool)
        {
            modMenu.MouseBehavior = MenuMouseBehavior.Disabled;
        }
    }
}
