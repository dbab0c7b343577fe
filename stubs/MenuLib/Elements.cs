// A small working replacement of the menu library, written for this mod: screen elements.
// They keep their properties; Draw draws nothing.
using System.Drawing;

namespace LemonUI.Elements
{
    /// <summary>An element with a position, a size and a colour (what a menu banner is).</summary>
    public abstract class BaseElement
    {
        public PointF Position { get; set; }
        public SizeF Size { get; set; }
        public Color Color { get; set; } = Color.White;

        public void Draw()
        {
        }
    }

    public class ScaledRectangle : BaseElement
    {
        public ScaledRectangle(PointF position, SizeF size)
        {
            Position = position;
            Size = size;
        }
    }

    public class ScaledTexture : BaseElement
    {
        public ScaledTexture(string dictionary, string texture)
        {
            Dictionary = dictionary;
            Texture = texture;
        }

        public string Dictionary { get; set; }
        public string Texture { get; set; }
    }

    public class ScaledText
    {
        public ScaledText(PointF position, string text)
        {
            Position = position;
            Text = text;
        }

        public PointF Position { get; set; }
        public string Text { get; set; }
        public float Scale { get; set; } = 1f;
        public GTA.UI.Font Font { get; set; }
        public GTA.UI.Alignment Alignment { get; set; } = GTA.UI.Alignment.Left;

        public void Draw()
        {
        }
    }
}
