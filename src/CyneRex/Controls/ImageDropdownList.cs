using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CyneRex.Controls;

/// <summary>
/// Owner-drawn drop-down list showing an image and a text per item. Items are ItemData; the
/// designer sets DrawMode to OwnerDrawVariable and DropDownStyle to DropDownList.
/// </summary>
public class ImageDropdownList : ComboBox
{
    /// <summary>
    /// 項目のデータ。Image is drawn scaled to the item height (none when null), Text beside it,
    /// and Data is the value the owner reads back.
    /// </summary>
    public class ItemData
    {
        public ItemData(Image? image, string text, object? data)
        {
            Image = image;
            Text = text;
            Data = data;
        }

        public Image? Image { get; }
        public string Text { get; }
        public object? Data { get; }

        /// <summary>
        /// The combo box uses this for its Text.
        /// </summary>
        public override string ToString() => Text;
    }

    public ImageDropdownList()
    {
        UpdateItemHeight();
    }

    #region properties

    private float _ImageToTextMargin = 0.1f;

    /// <summary>
    /// Gap between image and text, as a share of the item height.
    /// </summary>
    public float ImageToTextMargin
    {
        get => _ImageToTextMargin;
        set
        {
            _ImageToTextMargin = value;
            Invalidate();
        }
    }

    private float _ItemHeightFactor = 1.0f;

    /// <summary>
    /// Item height relative to the font height, without LineMargin.
    /// </summary>
    public float ItemHeightFactor
    {
        get => _ItemHeightFactor;
        set
        {
            _ItemHeightFactor = value;
            UpdateItemHeight();
        }
    }

    private int _LineMargin = 1;

    /// <summary>
    /// Pixels above and below each item.
    /// </summary>
    public int LineMargin
    {
        get => _LineMargin;
        set
        {
            _LineMargin = value;
            UpdateItemHeight();
        }
    }

    #endregion

    #region drawing

    /// <summary>
    /// With a 15-pixel font, factor 1 and margin 1 this is 17.
    /// </summary>
    private int CalcItemHeight() => (int)Math.Ceiling(Font.Height * ItemHeightFactor) + LineMargin * 2;

    /// <summary>
    /// ItemHeight also sets the height of the selected-item (edit) part.
    /// </summary>
    private void UpdateItemHeight()
    {
        ItemHeight = Math.Max(1, CalcItemHeight());
        Invalidate();
    }

    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        UpdateItemHeight();
    }

    protected override void OnMeasureItem(MeasureItemEventArgs e)
    {
        base.OnMeasureItem(e);
        e.ItemHeight = CalcItemHeight();
    }

    /// <summary>
    /// Draws the list items and the chosen item alike: the image scaled to the item height
    /// (keeping its aspect), then the text.
    /// </summary>
    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        e.DrawBackground();

        if (e.Index >= 0 && e.Index < Items.Count)
        {
            var g = e.Graphics;
            var item = Items[e.Index];
            var text = item is ItemData data ? data.Text : item?.ToString() ?? string.Empty;
            var image = (item as ItemData)?.Image;

            int height = Math.Max(1, e.Bounds.Height - LineMargin * 2);
            int x = e.Bounds.Left + LineMargin;

            if (image != null && image.Height > 0)
            {
                int width = (int)Math.Round((float)image.Width * height / image.Height);
                var oldMode = g.InterpolationMode;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, new Rectangle(x, e.Bounds.Top + LineMargin, width, height));
                g.InterpolationMode = oldMode;
                x += width + (int)Math.Round(height * ImageToTextMargin);
            }

            var rectText = new Rectangle(x, e.Bounds.Top, Math.Max(0, e.Bounds.Right - x), e.Bounds.Height);
            TextRenderer.DrawText(g, text, e.Font ?? Font, rectText, e.ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
        }

        e.DrawFocusRectangle();
        base.OnDrawItem(e);
    }

    #endregion
}
