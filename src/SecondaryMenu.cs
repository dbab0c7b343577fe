/*
 * Builds and draws a row of item icons over a backdrop sprite, each with a count read from
 * JsonDatas. The constructor sizes everything from the screen resolution, and BuildMenu picks a
 * starting X for one to five items, spacing them 70 units apart. Draw refreshes each label's text
 * every frame before drawing. In recipe mode a label can instead show a ratio against a recipe
 * amount or the backpack limit, or fixed text.
 */
using GTA;
using GTA.UI;
using LemonUI.Elements;
using System.Collections.Generic;
using System.Drawing;

public class SecondaryMenu
{
    private float baseWidth;
    private float baseHeight;

    public Sprite MenuSprite { get; set; }
    public List<SM_Element> Elements { get; private set; } = new List<SM_Element>();
    /// <summary>
    /// When true, UpdateTextCount formats labels by each element's ShowType instead of a plain
    /// count.
    /// </summary>
    public bool IsRecipe = false;
    float scaleDivisor = 1.5f;

    /// <summary>
    /// Sizes come from the screen resolution at build time, and every size is divided by scaleDivisor (1.5).
    /// </summary>
    public SecondaryMenu(params string[] sources)
    {
        baseWidth = Screen.Resolution.Width;
        baseHeight = Screen.Resolution.Height;
        BuildMenu(sources);
    }

    private void BuildMenu(string[] sources)
    {
        // The backdrop texture is chosen by item count; for example, three sources load
        // "SecondaryMenu 3" from the zombimod dictionary.
        MenuSprite = new Sprite("zombimod", $"SecondaryMenu {sources.Length}", new SizeF(baseWidth / scaleDivisor, baseHeight / scaleDivisor), PointF.Empty);
        var firstPos = GetFirstElementPosition(sources.Length);
        CreateElements(sources, firstPos);
    }

    /// <summary>
    /// Example at 1920×1080 with three items: X = 1920 × 0.44635 / 1.5 ≈ 571.3 and Y = 1080 × 0.05
    /// / 1.5 = 36. Steps of 70 then give 571.3, 641.3 and 711.3, centred near 640. A count of 0 or
    /// above 5 starts at the top-left corner.
    /// </summary>
    private PointF GetFirstElementPosition(int count)
    {
        float height = 0.05f;
        switch (count)
        {
            case 1:
                return new PointF((baseWidth * 0.5f) / scaleDivisor, (baseHeight * height) / scaleDivisor);
            case 2:
                return new PointF((baseWidth * 0.47343f) / scaleDivisor, (baseHeight * height) / scaleDivisor);
            case 3:
                return new PointF((baseWidth * 0.44635f) / scaleDivisor, (baseHeight * height) / scaleDivisor);
            case 4:
                return new PointF((baseWidth * 0.41875f) / scaleDivisor, (baseHeight * height) / scaleDivisor);
            case 5:
                return new PointF((baseWidth * 0.3921f) / scaleDivisor, (baseHeight * height) / scaleDivisor);
            default:
                return PointF.Empty;
        }
    }

    private void CreateElements(string[] sources, PointF firstPos)
    {
        float xOffset = firstPos.X;
        float yOffset = firstPos.Y;
        float firstX = xOffset;

        foreach (string item in sources)
        {
            var newElement = new SM_Element
            {
                Source = item,
                LogoSprite = new Sprite("zombimod", item, new SizeF(55, 55), new PointF(xOffset, yOffset)) { Centered = true },
            };

            // The text X is multiplied by scaleDivisor back to full scale, and its Y is 2.3 times the logo
            // Y.
            var text = new ScaledText(new PointF(xOffset * scaleDivisor, yOffset * 2.3f), JsonDatas.GetSourceCount(item).ToString())
            {
                Alignment = GTA.UI.Alignment.Center,
                Scale = 0.4f,
            };
            newElement.Text = text;

            Elements.Add(newElement);

            // 105 / 1.5 = 70 units between icon centres.
            xOffset += 105 / scaleDivisor;
            firstX += 105 / scaleDivisor;
        }
    }

    public void UpdateElements(string[] newSources)
    {
        // Rebuilding makes fresh elements, so any ShowType, RecipeCount or CustomText set on the
        // old ones falls back to the defaults and must be set again.
        Elements.Clear();
        BuildMenu(newSources);
    }

    public void Draw()
    {
        // With no elements, even the backdrop is skipped.
        if (Elements.Count == 0) return;
        MenuSprite.Draw();
        UpdateTextCount();
        foreach (var el in Elements)
        {
            el.LogoSprite.Draw();
            // Labels whose text is exactly "-1" are not drawn.
            if(el.Text.Text != "-1")
            {
                el.Text.Draw();
            }
        }
    }

    private void UpdateTextCount()
    {
        foreach(var el in Elements)
        {
            // The plain count is always written first; recipe mode then overwrites it according to
            // ShowType.
            el.Text.Text = JsonDatas.GetSourceCount(el.Source).ToString();
            if(IsRecipe)
            {
                switch (el.ShowType)
                {
                    case ElementShowType.Full:
                        // Full shows have/need; for example, 2 owned against a RecipeCount of 5
                        // reads "2/5".
                        el.Text.Text = JsonDatas.GetSourceCount(el.Source).ToString() + "/" + el.RecipeCount.ToString();
                        break;
                    case ElementShowType.BackpackMax:
                        el.Text.Text = JsonDatas.GetSourceCount(el.Source).ToString() + "/" + JsonDatas.GetBackpackMax().ToString();
                        break;
                    case ElementShowType.CountOnly:
                        el.Text.Text = JsonDatas.GetSourceCount(el.Source).ToString();
                        break;
                    case ElementShowType.CustomText:
                        el.Text.Text = el.CustomText;
                        break;
                }
            }
        }
    }
}

public class SM_Element
{
    public Sprite LogoSprite { get; set; }
    public ScaledText Text { get; set; }
    public string Source { get; set; }
    public int RecipeCount { get; set; }
    /// <summary>
    /// New elements default to the have/need format in recipe mode, with a recipe count of 0 until
    /// set.
    /// </summary>
    public ElementShowType ShowType { get; set; } = ElementShowType.Full;
    public string CustomText { get; set; } = string.Empty;
}
