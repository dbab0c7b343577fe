using System.Drawing;
using LemonUI.Elements;

/// <summary>
/// A bar of three rectangles, as Fuel builds by hand: a background, and inside it at Inset the
/// back of the bar with the filled part over it. Callers size MainRect from Value (0 to 100) and
/// set the colours.
/// </summary>
public class GTAProgressBar
{
    public float Value { get; set; } = 0;
    /// <summary>
    /// Size of the background.
    /// </summary>
    public SizeF Scale { get; set; } = new SizeF(207.7f, 18f);
    /// <summary>
    /// Gap between the background and the inner rectangles.
    /// </summary>
    public float Inset { get; set; } = 4;

    public ScaledRectangle BackgroundRec { get; } = new ScaledRectangle(PointF.Empty, SizeF.Empty);
    public ScaledRectangle MainRectBack { get; } = new ScaledRectangle(PointF.Empty, SizeF.Empty);
    public ScaledRectangle MainRect { get; } = new ScaledRectangle(PointF.Empty, SizeF.Empty);

    public GTAProgressBar()
    {
    }

    /// <summary>
    /// Places the background at position with size Scale, and both inner rectangles Inset inside
    /// it.
    /// </summary>
    public void InitBar(PointF position)
    {
        BackgroundRec.Position = position;
        BackgroundRec.Size = Scale;

        PointF innerPosition = new PointF(position.X + Inset, position.Y + Inset);
        SizeF innerSize = new SizeF(Scale.Width - (Inset * 2), Scale.Height - (Inset * 2));
        MainRectBack.Position = innerPosition;
        MainRectBack.Size = innerSize;
        MainRect.Position = innerPosition;
        MainRect.Size = innerSize;
    }

    public void Draw()
    {
        BackgroundRec.Draw();
        MainRectBack.Draw();
        MainRect.Draw();
    }
}
