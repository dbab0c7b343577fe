/*
 * Keeps a fuel or charge level from 0 to 100 for each vehicle in the static Vehicles map. Entries
 * are dropped when their vehicle is gone or its engine health is below zero, and this code never
 * adds any. On foot by a tracked vehicle's rear-left wheel, the player refuels with the equipped
 * petrol can or recharges an electric model with a Battery from the saved loot. Each petrol step
 * can start a jerrycan animation run by a small state machine. While the player drives a tracked
 * vehicle with the engine on, fuel drains faster at higher speed, and the engine is cut at zero.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LemonUI.Elements;
using static DracarysModHelper;
using System.Collections.Generic;
using static JsonDatas;
using System.Linq;
using GTA.NaturalMotion;
using System.Drawing;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;




public class Fuel : Script
{
    private readonly ScaledRectangle background;
    private readonly ScaledRectangle bar;
    private readonly ScaledRectangle backbar;
    private readonly ScaledText text;

    /// <summary>
    /// The machine moves None to Start on a refuel step, Start to Loop once the intro plays, Loop
    /// to Stop on release or a stalled refuel, and Stop to None after starting the outro.
    /// </summary>
    enum RefuelState { None,TurnTo, Start, Loop, Stop }

    public static bool IsFuelSystemEnabled => ZombiModDatas.Settings.EnableFuelSystem;

    public System.Random RandomFuel = new System.Random();

    /// <summary>
    /// A single drain timer is shared by every tracked vehicle.
    /// </summary>
    private int consommationTime = Game.GameTime;
    /// <summary>
    /// These bounds, in ms, apply to the drain step before it is doubled and scaled by the
    /// consumption multiplier.
    /// </summary>
    private int minimumT = 500;
    private int maximumT = 10000;
    /// <summary>
    /// Set again each driving tick from the vehicle type, in km/h.
    /// </summary>
    private int maxSpeed = 100;


    private int padding = 0;



    SecondaryMenu RechargeSMenu = new SecondaryMenu(new string[]{"Battery"});



    private int LastRefuelTime = Game.GameTime;
    /// <summary>
    /// Base ms per one-point refuel step, scaled by the RefuelSpeed setting; a setting of 1.5 gives
    /// 1500 ms.
    /// </summary>
    private int RefuelInterval = 1000;

    private RefuelState refuelState = RefuelState.None;



    private CrClipAsset startSet = new CrClipAsset("weapons@misc@jerrycan@", "fire_intro");
    private CrClipAsset loopSet = new CrClipAsset("weapons@misc@jerrycan@", "fire");
    private CrClipAsset endSet = new CrClipAsset("weapons@misc@jerrycan@", "fire_outro");
    private int animTime = Game.GameTime;
    public static Dictionary<Vehicle, int> Vehicles = new Dictionary<Vehicle, int>();
  

    public Fuel()
    {
        // On 1920x1080 the centre is (163.2, 1071.36), so the 260x16 frame starts at (33.2,
        // 1063.36). The inner bars, inset by 4, are 252x8 at (37.2, 1067.36).
        float screenWidth = Screen.Resolution.Width;
        float screenHeight = Screen.Resolution.Height;
        int barWidth = 260;
        int barHeight = 16;
        padding = 4;

        float centerX = screenWidth * 0.085f;
        float centerY = screenHeight * 0.992f;

        float x = centerX - barWidth / 2f;
        float y = centerY - barHeight / 2f;



        background = new ScaledRectangle(new PointF(x, y), new SizeF(barWidth, barHeight))
        {
            Color = Color.FromArgb(100, 0, 0, 0)
        };

        float innerX = x + padding;
        float innerY = y + padding;
        float innerWidth = barWidth - (padding * 2);
        float innerHeight = barHeight - (padding * 2);




        bar = new ScaledRectangle(new PointF(innerX, innerY), new SizeF(innerWidth, innerHeight))
        {
            Color = Color.FromArgb(255, 44, 176, 55)
        };

        backbar = new ScaledRectangle(new PointF(innerX, innerY), new SizeF(innerWidth, innerHeight));



        text = new ScaledText(new PointF(x + barWidth + 5, y - 5), "")


        {
            Scale = 0.25f
        };

        // Loads the clip dictionary that all three jerrycan clips come from.
        Function.Call(Hash.REQUEST_ANIM_DICT, "weapons@misc@jerrycan@");

        Tick += OnTick;
    }




    void OnTick(object sender, EventArgs e)
    {
        if(!IsFuelSystemEnabled) return;

        if (Vehicles.Count > 0)
        {
            // Iterates over a copy so that entries can be removed inside the loop.
            foreach (var Veh in Vehicles.Keys.ToList())
            {
                if (!Veh.Exists() || Veh.EngineHealth < 0f)
                {
                    Vehicles.Remove(Veh);
                    continue;
                }

                if (!player.IsInVehicle())
                {
                    // Near means within 1.2 of the wheel_lr bone, so vehicles without that bone
                    // cannot be serviced on foot.
                    if (Veh.Bones.Contains("wheel_lr") && player.Position.DistanceTo(Veh.Bones.FirstOrDefault(b => b.Name == "wheel_lr").Position) < 1.2f)
                    {
                        float fuelLevel = Vehicles[Veh] / 100.0f;

                        UpdateFuelDisplay(fuelLevel, Veh);

                        if (!Veh.Model.IsElectricVehicle)
                        {
                            if (Game.IsControlPressed(GTA.Control.Context) && player.Weapons.HasWeapon(WeaponHash.PetrolCan))
                            {
                                if (Vehicles[Veh] < 100)
                                {
                                    // Holding the key adds one point per interval, but only with
                                    // the can equipped; owning it is not enough.
                                    if (Game.GameTime - LastRefuelTime > (RefuelInterval * ZombiModDatas.Settings.RefuelSpeed))
                                    {
                                        if (player.Weapons.Current.Hash == WeaponHash.PetrolCan)
                                        {
                                            int refuelStep = 1;
                                            Vehicles[Veh] += refuelStep;
                                            Vehicles[Veh] = Math.Min(100, Vehicles[Veh]);
                                            // The label shows the can's ammo as a percentage of
                                            // 4500. It is read before this step's deduction, so it
                                            // lags by one step.
                                            RechargeSMenu.Elements.First().Text.Text = ((int)MapRange(player.Weapons[WeaponHash.PetrolCan].Ammo, 0, 4500, 0, 100)).ToString();
                                            LastRefuelTime = Game.GameTime;
                                            if (refuelState == RefuelState.None)
                                            {
                                                refuelState = RefuelState.Start;
                                            }
                                            // 4500 ammo stands for a full tank, and the arguments
                                            // charge one fuel point as a hundredth of that, 45
                                            // ammo.
                                            player.Weapons[WeaponHash.PetrolCan].Ammo -= (int)MapRange(refuelStep, 0, 100, 0, 4500);
                                            if (player.Weapons[WeaponHash.PetrolCan].Ammo <= 0)
                                            {
                                                player.Weapons.Remove(WeaponHash.PetrolCan);
                                            }
                                        }
                                        else
                                        {
                                            ShowSubtitle("You need to take your Petrol can to refuel", 2500);
                                        }
                                    }
                                }
                                else
                                {
                                    ShowSubtitle("Your fuel level is at maximum", 2500);
                                }
                            }
                            else
                            {
                                if (Vehicles[Veh] != 100 && player.Weapons.HasWeapon(WeaponHash.PetrolCan))
                                {
                                    HelpTextThisFrame("Hold ~INPUT_CONTEXT~ to refuel");
                                }
                                if (refuelState == RefuelState.Loop) refuelState = RefuelState.Stop;
                            }
                        }
                        else
                        {
                            if (Veh.Bones.Contains("wheel_lr") && player.Position.DistanceTo(Veh.Bones.FirstOrDefault(b => b.Name == "wheel_lr").Position) < 1.2f)
                            {
                                // The prompt is drawn only while no menu in the shared pool is
                                // open.
                                if (!Menu.pool.AreAnyVisible)
                                {
                                    RechargeSMenu.Draw();
                                }

                                // One press fills the battery to 100 for one Battery. Because the
                                // key is read as held, keeping it down afterwards shows the
                                // maximum message.
                                if (Game.IsControlPressed(GTA.Control.Context) && JsonDatas.GetSourceCount("Battery") > 0)
                                {
                                    if (Vehicles[Veh] < 100)
                                    {
                                        Vehicles[Veh] = 100;
                                        JsonDatas.AddRemoveLoot("Battery", 1, false);
                                    }
                                    else
                                    {
                                        ShowSubtitle("Your battery level is at maximum", 2500);
                                    }
                                }
                                else
                                {
                                    if (Vehicles[Veh] != 100 && JsonDatas.GetSourceCount("Battery") > 0)
                                    {
                                        HelpTextThisFrame("Press ~INPUT_CONTEXT~ to recharge");
                                    }
                                    if (refuelState == RefuelState.Loop) refuelState = RefuelState.Stop;
                                }
                            }
                        }
                    }
                }
            }
        }

        switch (refuelState)
        {

            case RefuelState.None:

                break;

            case RefuelState.Start:
                // Waits until the ped's task with this hash reports Finished, then plays the
                // intro, which stays on its last frame.
                if (player.GetScriptTaskStatus(unchecked((ScriptTaskNameHash)0xCBCE4595)) == ScriptTaskStatus.Finished)
                {
                    player.Task.PlayAnimation(startSet.ClipDictionary.Name, startSet.ClipName, 4.0f, -1, AnimationFlags.UpperBodyOnly | AnimationFlags.StayInEndFrame);
                    animTime = Game.GameTime;
                    refuelState = RefuelState.Loop;
                }

                break;

            case RefuelState.Loop:

                // GET_ANIM_DURATION gives seconds, hence the factor of 1000; each replay of the
                // loop clip is timed by the intro clip's length.
                if (Game.GameTime - animTime >= Function.Call<float>(Hash.GET_ANIM_DURATION, startSet.ClipDictionary.Name, startSet.ClipName) * 1000)
                {
                    animTime = Game.GameTime;
                    player.Task.PlayAnimation(loopSet.ClipDictionary.Name, loopSet.ClipName, 4.0f, -1, AnimationFlags.UpperBodyOnly);


                    // If no refuel step has landed within the interval plus 10 ms, refuelling has
                    // stalled and the outro follows.
                    if (Game.GameTime - LastRefuelTime > (RefuelInterval * ZombiModDatas.Settings.RefuelSpeed) + 10)
                    {
                        refuelState = RefuelState.Stop;
                    }
                }

                break;

            case RefuelState.Stop:
                player.Task.PlayAnimation(endSet.ClipDictionary.Name, endSet.ClipName, 4.0f, -1, AnimationFlags.UpperBodyOnly);
                refuelState = RefuelState.None;

                break;



        }

        if (player.IsInVehicle() && Vehicles.ContainsKey(player.CurrentVehicle))
        {
            Vehicle vehicle = player.CurrentVehicle;
            if (vehicle.IsEngineRunning)
            {
                // Top speeds in km/h by type: planes 400, helicopters 320, bikes and quads 120.
                // Other vehicles get 130 if super or sports, otherwise 150.
                switch (vehicle.Type)
                {
                    case VehicleType.Plane:
                        maxSpeed = 400;
                        break;
                    case VehicleType.Heli:
                        maxSpeed = 320;
                        break;
                    case VehicleType.QuadBike:
                    case VehicleType.Bike:
                        maxSpeed = 120;
                        break;
                    default:
                        switch (vehicle.ClassType)
                        {
                            case VehicleClass.Super:
                            case VehicleClass.Sports:
                                maxSpeed = 130;
                                break;
                            default:
                                maxSpeed = 150;
                                break;
                        }
                        break;
                }

                // Speed is in m/s; times 3.6 gives km/h, capped at maxSpeed.
                float currentSpeed = Math.Min(vehicle.Speed * 3.6f, maxSpeed);
                // The arguments put 0 km/h at 10000 ms and maxSpeed at 500 ms, and the clamp keeps
                // the result within those bounds. With the doubling and a multiplier of 1, a point
                // lasts 20 s when idle and 1 s at top speed.
                int consommation = (int)MapRange(currentSpeed, 0, maxSpeed, maximumT, minimumT);
                consommation = Math.Max(minimumT, Math.Min(maximumT, consommation));

                if (Game.GameTime - consommationTime > (consommation * 2 * ZombiModDatas.Settings.ConsumptionMultiplier))
                {
                    consommationTime = Game.GameTime;
                    // Values above 100 are capped before one is subtracted, and the floor keeps
                    // fuel from going negative.
                    Vehicles[vehicle] = Math.Min(100, Vehicles[vehicle]);
                    Vehicles[vehicle] = Math.Max(0, Vehicles[vehicle] - 1);
                }
            }

            float fuelLevel = Vehicles[vehicle] / 100.0f;
            UpdateFuelDisplay(fuelLevel);
            // While the tank is empty, the engine is switched off again on every tick.
            if (fuelLevel <= 0f)
            {
                if (vehicle.IsEngineRunning) vehicle.IsEngineRunning = false;
            }
        }
    }

    /// <summary>
    /// Uses the current vehicle when none is passed. The fill width scales with fuelLevel from 0 to
    /// 1. Petrol fades from red to green, giving (127,127,0) at half, and electric runs from red to
    /// (0,160,255) at full, both at alpha 150.
    /// </summary>
    void UpdateFuelDisplay(float fuelLevel, Vehicle veh = null)
    {
        if (veh == null) veh = player.CurrentVehicle;
        float MaxWidth = background.Size.Width - (padding * 2);
        bar.Size = new SizeF(MaxWidth * fuelLevel, bar.Size.Height);

        bool isElectric = veh.Model.IsElectricVehicle;

        int red = (int)(255 * (1 - fuelLevel));
        int green = isElectric ? ((int)(160 * fuelLevel)) : ((int)(255 * fuelLevel));
        int blue = isElectric ? ((int)(255 * fuelLevel)) : 0;

        bar.Color = Color.FromArgb(150, red, green, blue);

        double colorMod = 0.5;
        // The back bar spans the full inner width at half brightness, and drawing it before the
        // fill keeps the fill on top.
        backbar.Color = Color.FromArgb(bar.Color.A, (int)(red * colorMod), (int)(green * colorMod), (int)(blue * colorMod));

        background.Draw();
        backbar.Draw();
        bar.Draw();
    }
}
