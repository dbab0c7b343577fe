// Stand-in of the game's script API (not the game): what the game shows. Notifications, subtitles
// and help text are written through Host.Show; everything drawn draws nothing.
using System.Drawing;
using GTA.Math;

namespace GTA.UI
{
    public static class Screen
    {
        /// <summary>
        /// Always 1920 by 1080, whatever the game's real resolution is.
        /// </summary>
        public static Size Resolution => new Size(1920, 1080);
        public static void FadeOut(int time) { }
        public static void FadeIn(int time) { }
        public static void ShowSubtitle(string message, int duration = 2500) => Host.Show("subtitle", message);
        public static void ShowHelpTextThisFrame(string helpText) => Host.Show("help", helpText);
    }

    public static class Notification
    {
        public static int Show(string message, bool blinking = false)
        {
            Host.Show("notification", message);
            // Always 0 here, where the game returns the notification's own handle.
            return 0;
        }
    }

    public static class Hud
    {
        public static void LockRadarPosition(Vector2 position) { }
        public static void LockRadarDirection(int heading) { }
        public static void UnlockRadarPosition() { }
        public static void UnlockRadarDirection() { }
    }

    public class Sprite
    {
        public Sprite(string textureDict, string textureName, SizeF size, PointF position)
            : this(textureDict, textureName, size, position, Color.White, 0f, false) { }
        public Sprite(string textureDict, string textureName, SizeF size, PointF position, Color color, float rotation, bool centered)
        {
            Size = size;
            Centered = centered;
        }

        public SizeF Size { get; set; }
        public bool Centered { get; set; }
        public void Draw() { }
    }
}
