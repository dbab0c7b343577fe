// Stand-in for the game's script API: the script base class and the game clock and input,
// plus the hooks (Host) through which the stand-in host runner drives them. Not the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;
        public event EventHandler Aborted;

        /// <summary>Blocks the script: here the game clock moves on by that time.</summary>
        public static void Wait(int ms) => Game.GameTime += System.Math.Max(0, ms);

        public void HostTick() => Tick?.Invoke(this, EventArgs.Empty);
        public void HostKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
        public void HostAbort() => Aborted?.Invoke(this, EventArgs.Empty);
    }

    public static partial class Game
    {
        public static int GameTime { get; set; }
        /// <summary>Seconds the last frame took.</summary>
        public static float LastFrameTime => Host.FrameMs / 1000f;
        public static int FrameCount { get; private set; }

        internal static HashSet<Control> pressed = new HashSet<Control>();
        internal static HashSet<Control> pressedBefore = new HashSet<Control>();
        internal static HashSet<Control> disabled = new HashSet<Control>();

        public static bool IsControlPressed(Control control) => pressed.Contains(control) && !disabled.Contains(control);
        public static bool IsControlJustPressed(Control control) => IsControlPressed(control) && !pressedBefore.Contains(control);
        public static void DisableControlThisFrame(Control control) => disabled.Add(control);

        internal static void NextFrame()
        {
            FrameCount++;
            GameTime += Host.FrameMs;
            // A control pressed again by the host counts as newly pressed, even if it was down last frame.
            pressedBefore = new HashSet<Control>(pressed.Except(Host.queued));
            pressed = new HashSet<Control>(Host.queued);
            Host.queued.Clear();
            foreach (var held in Host.held)
                if (held.Value > GameTime) pressed.Add(held.Key);
            disabled.Clear();
            Player.Character.EndVehicleExit();
            // The player on foot fires one round a frame of the weapon in hand while Attack is down.
            Weapon inHand = Player.Character.Weapons.Current;
            if (pressed.Contains(Control.Attack) && !Player.Character.IsInVehicle() && inHand.Group != WeaponGroup.Melee && inHand.Ammo > 0) inHand.Ammo--;
        }
    }

    /// <summary>
    /// The stand-in host's side of the game: frames, input and what the game shows. The runner and
    /// the tests call it; the mod never does.
    /// </summary>
    public static class Host
    {
        public static int FrameMs = 33;
        internal static readonly List<Control> queued = new List<Control>();
        internal static readonly Dictionary<Control, int> held = new Dictionary<Control, int>();
        /// <summary>Text the on-screen keyboard answers with, once it is shown; null cancels.</summary>
        public static readonly Queue<string> KeyboardAnswers = new Queue<string>();
        /// <summary>Where the shown text goes; standard output unless a test sets it.</summary>
        public static Action<string> Output = Console.WriteLine;
        /// <summary>Whether the player switched on the flashlight of the weapon in hand.</summary>
        public static bool FlashLightOn;

        private static HashSet<string> shownThisFrame = new HashSet<string>();
        private static HashSet<string> shownLastFrame = new HashSet<string>();

        /// <summary>Starts a new frame: the clock moves on and queued or held controls are pressed.</summary>
        public static void BeginFrame()
        {
            shownLastFrame = shownThisFrame;
            shownThisFrame = new HashSet<string>();
            Game.NextFrame();
        }
        public static void Press(Control control) => queued.Add(control);
        /// <summary>The decorations (tattoos) the ped wears, as collection and name hashes.</summary>
        public static IReadOnlyList<(uint Collection, uint Name)> DecorationsOf(Ped ped) => Native.Natives.Decorations(ped.Handle);
        /// <summary>The ped's head overlay (0 blemishes, 1 facial hair, 2 eyebrows...); variation 255 is none.</summary>
        public static (int Variation, float Opacity, int MainColor, int SecondaryColor) HeadOverlayOf(Ped ped, int overlay) =>
            Native.Natives.HeadOverlay(ped.Handle, overlay);
        public static void Hold(Control control, int ms) => held[control] = Game.GameTime + Host.FrameMs + ms;

        /// <summary>Writes one line of what the game shows, unless the same line was shown in the last frame.</summary>
        public static void Show(string kind, string text)
        {
            string line = "[" + kind + "] " + text;
            if (shownThisFrame.Add(line) && !shownLastFrame.Contains(line))
                Output(line);
        }
    }
}
