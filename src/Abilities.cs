/*
 * Runs three survival stats as on-screen bars. Stamina drains while sprinting, jumping or fighting
 * and recovers at rest. Hunger and thirst fall on fixed timers and cost health once either reaches
 * zero. The bars are static and shared, and InitRectangles must fill AllBars and set the insets
 * before ReplaceBars places the inner rectangles from them. Each tick handles only the enabled
 * stats, retunes stamina timing from hunger plus thirst, then clamps and recolours every bar.
 * Every 20 seconds it copies the values into the saved player data and writes the JSON file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using static GTA.Native.Function;
using GTA.NaturalMotion;
using GTA.UI;
using LemonUI.Elements;
using LemonUI.Menus;
using Newtonsoft.Json;
using ScaledRectangle = LemonUI.Elements.ScaledRectangle;
using System.Drawing.Drawing2D;
using static JsonDatas;
using static DracarysModHelper;



public class Abilities : Script
{


    public static GTAProgressBar Stamina = new GTAProgressBar();
    public static GTAProgressBar Hunger = new GTAProgressBar();
    public static GTAProgressBar Thirst = new GTAProgressBar();
    public static bool BlockJump = false;
    public static List<GTAProgressBar> AllBars = new List<GTAProgressBar>();
    public NativeStatsInfo testbar = new NativeStatsInfo("aname");



    /// <summary>
    /// Periods are in Game.GameTime milliseconds: one hunger point every 46 s and one thirst point
    /// every 30 s, so a full bar of 100 empties in about 77 and 50 minutes.
    /// </summary>
    public int HungerInterval = 46000;
    public int ThirstInterval = 30000;
    public int LastHungerDecrease = Game.GameTime;
    public int LastThirstDecrease = Game.GameTime;


    /// <summary>
    /// Once hunger or thirst is empty, health drops by one point at most every 3 s.
    /// </summary>
    public int HungerThirstDamageInterval = 3000;
    public int LastHungerThirstDamage = Game.GameTime;


    public int StaminaDecreaseInterval = 550;
    public int StaminaIncreaseInterval = 800;
    public int LastStaminaDecrease = Game.GameTime;
    public int LastStaminaIncrease = Game.GameTime;

    /// <summary>
    /// Latch so that a jump or melee action is charged once, not on every frame it lasts.
    /// </summary>
    public bool IsJumping = false;


    private int LastUpdateTime = Game.GameTime;

   
    private float ColMult = 0.25f;
    public float Y = 0f;
    public float X = 0f;
    public float mult = 0.0001f;

    private bool Positif = false;

    public Abilities()
    {
        Stamina.Value = ZombiModDatas.Player.Stamina;
        Thirst.Value = ZombiModDatas.Player.Thirst;
        Hunger.Value = ZombiModDatas.Player.Hunger;

        InitRectangles();
        ReplaceBars();

        Tick += OnTick;
    }

    /// <summary>
    /// Turning stamina off restores sprinting and clears the jump block, so a lockout set while it
    /// was on does not stay. With hunger and thirst off, stamina takes the bottom slot; otherwise
    /// hunger, thirst and stamina stack upward.
    /// </summary>
    public static void ReplaceBars()
    {
        if (!ZombiModDatas.Settings.EnableStamina)
        {
            Function.Call(Hash.SET_PLAYER_SPRINT, Game.Player, true);
            BlockJump = false;
        }

        float screenWidth = Screen.Resolution.Width;
        float screenHeight = Screen.Resolution.Height;

        float offsetYBase = 5f;

        SizeF barsize = new SizeF(207.7f, 18);

        // On 1920x1080 the bottom slot is at X 307.2, Y 1047.6, and each next slot is 18 + 5 = 23
        // higher, at Y 1024.6 and 1001.6.
        PointF firstBar = new PointF(screenWidth / 2 - screenWidth * 0.34f, screenHeight / 2 + screenHeight * 0.47f); //down left
        PointF secondBar = new PointF(firstBar.X, firstBar.Y - barsize.Height + -offsetYBase);
        PointF thirdBar = new PointF(secondBar.X, secondBar.Y - barsize.Height + -offsetYBase);







        if (!ZombiModDatas.Settings.EnableHungerThirst)
        {
            Stamina.BackgroundRec.Position = firstBar;
            Hunger.BackgroundRec.Position = secondBar;
            Thirst.BackgroundRec.Position = thirdBar;
        }
        else
        {
            Hunger.BackgroundRec.Position = firstBar;
            Thirst.BackgroundRec.Position = secondBar;
            Stamina.BackgroundRec.Position = thirdBar;
        }

        foreach (var bar in AllBars)
        {
            // Hunger.Inset serves every bar because InitRectangles copies the same inset to all
            // three.
            bar.MainRect.Position = new PointF(bar.BackgroundRec.Position.X + Hunger.Inset, bar.BackgroundRec.Position.Y + Hunger.Inset);
            bar.MainRectBack.Position = new PointF(bar.BackgroundRec.Position.X + Hunger.Inset, bar.BackgroundRec.Position.Y + Hunger.Inset);
        }
    }
    /// <summary>
    /// Clearing first keeps AllBars at three entries however often this runs; the order Hunger,
    /// Thirst, Stamina is the order UpdateBars walks.
    /// </summary>
    public static void InitRectangles()
    {
        AllBars.Clear();

        float screenWidth = Screen.Resolution.Width;
        float screenHeight = Screen.Resolution.Height;

        float offsetYBase = 5f;

        Hunger.Scale = new SizeF(207.7f, 18f);
        Hunger.Inset = 4;
        Thirst.Scale = Hunger.Scale;

        Thirst.Inset = Hunger.Inset;
        Stamina.Scale = Hunger.Scale;
        Stamina.Inset = Hunger.Inset;

        PointF firstBar = new PointF(screenWidth / 2 - screenWidth * 0.34f, screenHeight / 2 + screenHeight * 0.47f); //down left
        PointF secondBar = new PointF(firstBar.X, firstBar.Y - Hunger.Scale.Height + -offsetYBase);
        PointF thirdBar = new PointF(secondBar.X, secondBar.Y - Hunger.Scale.Height + -offsetYBase);







        Hunger.InitBar(firstBar);
        Thirst.InitBar(secondBar);
        Stamina.InitBar(thirdBar);


        Color BackBarsColor = Color.FromArgb(100, 0, 0, 0);

        Hunger.BackgroundRec.Color = BackBarsColor;
        Thirst.BackgroundRec.Color = BackBarsColor;
        Stamina.BackgroundRec.Color = BackBarsColor;

        AllBars.Add(Hunger);
        AllBars.Add(Thirst);
        AllBars.Add(Stamina);
    }

    /// <summary>
    /// Three exclusive cases. Sprinting above speed 5 drains one point per StaminaDecreaseInterval.
    /// A jump costs 5 and a melee action 3, once per action. Otherwise, after 3 s without a drain
    /// and while neither sprinting nor running, one point returns per StaminaIncreaseInterval.
    /// </summary>
    private void DoWhenStaminaEnabled()
    {
        if (!ZombiModDatas.Settings.EnableStamina) return;

        if (player.IsSprinting && player.Speed > 5)
        {
            if (Game.GameTime - LastStaminaDecrease > StaminaDecreaseInterval)
            {
                LastStaminaDecrease = Game.GameTime;
                Stamina.Value--;
            }
        }
        else if (player.IsJumping || player.IsPerformingMeleeAction)
        {
            if (!IsJumping)
            {
                // Restarting the drain timer makes recovery wait the full 3 s after the action.
                LastStaminaDecrease = Game.GameTime;
                // This can go below zero (2 - 5 = -3); UpdateBars clamps it to 0 later in the same
                // tick.
                Stamina.Value = Stamina.Value - (player.IsPerformingMeleeAction ? 3 : 5);
                IsJumping = true;
            }
        }
        else
        {
            IsJumping = false;
            if (Game.GameTime - LastStaminaDecrease > 3000)
            {
                if (Game.GameTime - LastStaminaIncrease > StaminaIncreaseInterval && (!player.IsSprinting && !player.IsRunning))
                {
                    LastStaminaIncrease = Game.GameTime;
                    Stamina.Value++;
                }
            }
        }



        // Sprint and jump are cut at 0 and restored only when stamina climbs back to 30; from 1 to
        // 29 the previous state holds.
        if (Stamina.Value <= 0)
        {
            Function.Call(Hash.SET_PLAYER_SPRINT, Game.Player, false);
            BlockJump = true;
        }
        else if (Stamina.Value >= 30)
        {
            Function.Call(Hash.SET_PLAYER_SPRINT, Game.Player, true);
            BlockJump = false;
        }

        if(BlockJump)
        {
            Game.DisableControlThisFrame(GTA.Control.Jump);
        }
    }

    private void DoWhenHungerThirstEnabled()
    {
        if (!ZombiModDatas.Settings.EnableHungerThirst) return;

        if (Game.GameTime - LastHungerDecrease > HungerInterval)
        {
            LastHungerDecrease = Game.GameTime;
            Hunger.Value--;
        }

        if (Game.GameTime - LastThirstDecrease > ThirstInterval)
        {
            LastThirstDecrease = Game.GameTime;
            Thirst.Value--;
        }

        // While starving, RESET_PLAYER_STAMINA runs every tick, but health loss is throttled by
        // the damage interval and skipped for an invincible ped.
        if (Hunger.Value <= 0 || Thirst.Value <= 0)
        {
            Function.Call(Hash.RESET_PLAYER_STAMINA, Game.Player);

            if (Game.GameTime - LastHungerThirstDamage > HungerThirstDamageInterval)
            {
                if (!player.IsInvincible)
                {
                    player.Health--;
                }

                LastHungerThirstDamage = Game.GameTime;
            }
        }
    }

    private void OnTick(object sender, EventArgs e)
    {
        if (ZombiModDatas.Settings.EnableStamina)
        {
            Stamina.Draw();
            DoWhenStaminaEnabled();
        }

        if (ZombiModDatas.Settings.EnableHungerThirst)
        {
            Hunger.Draw();
            Thirst.Draw();
            DoWhenHungerThirstEnabled();
        }

        // This runs even with hunger and thirst off, when their saved values stay fixed. The
        // ranges passed put a full sum of 200 at a 600 ms drain step and a 500 ms recovery step,
        // and a sum of 0 at 100 ms and 800 ms. Low hunger and thirst therefore make stamina drain
        // faster and recover slower.
        StaminaDecreaseInterval = (int)MapRange((Hunger.Value + Thirst.Value), 0, 200, 100, 600);
        StaminaIncreaseInterval = (int)MapRange((Hunger.Value + Thirst.Value), 0, 200, 800, 500);


        UpdateBars();



        if (Game.GameTime - LastUpdateTime > 20000)
        {
            ZombiModDatas.Player.Stamina = (int)Stamina.Value;
            ZombiModDatas.Player.Thirst = (int)Thirst.Value;
            ZombiModDatas.Player.Hunger = (int)Hunger.Value;
            JsonDatas.SaveJson();
            LastUpdateTime = Game.GameTime;
        }
    }

    /// <summary>
    /// Each value is clamped to 0..100, and the fill width becomes that share of the back
    /// rectangle's width; for example, 40 fills 40%.
    /// </summary>
    private void UpdateBars()
    {
        foreach (var bar in AllBars)
        {
            if (bar.Value > 100) bar.Value = 100;
            if (bar.Value < 0) bar.Value = 0;

            float maxWidth = bar.MainRectBack.Size.Width;
            float newWidth = maxWidth * bar.Value / 100;

            bar.MainRect.Size = new SizeF(newWidth, bar.MainRect.Size.Height);

            // Normaliser la valeur pour le dégradé (entre 0 et 1)
            float normalizedValue = bar.Value / 100;

            // Couleur de transition nette en fonction de la valeur actuelle
            Color startColor = GetOriginalBarColor(bar);

            // The empty colour is the bar colour at a quarter brightness, so hunger's (171,98,34)
            // becomes (42,24,8). Lerp goes from it toward the full colour, weighted by value/100.
            Color endColor = Color.FromArgb((int)(startColor.R * ColMult), (int)(startColor.G * ColMult), (int)(startColor.B * ColMult));

            int r = (int)Lerp(endColor.R, startColor.R, normalizedValue);
            int g = (int)Lerp(endColor.G, startColor.G, normalizedValue);
            int b = (int)Lerp(endColor.B, startColor.B, normalizedValue);

            bar.MainRect.Color = Color.FromArgb(r, g, b);
            bar.MainRectBack.Color = Color.FromArgb((int)(r * 0.75f), (int)(g * 0.75f), (int)(b * 0.75f));
        }
    }

    /// <summary>
    /// Bars are matched by reference against the three static bars, and any other bar gets white.
    /// </summary>
    private Color GetOriginalBarColor(GTAProgressBar bar)
    {
        if (bar == Hunger) return Color.FromArgb(171, 98, 34);
        if (bar == Thirst) return Color.FromArgb(34, 93, 171);
        if (bar == Stamina) return Color.FromArgb(34, 171, 48);

        return Color.White;
    }
}
