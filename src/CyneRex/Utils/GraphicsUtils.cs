/*
 * Paints an image in one flat colour through a GDI+ colour matrix, keeping each pixel's alpha.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace CyneRex.Utils
{
    public static class GraphicsUtils
    {
        /// <summary>
        /// 画像を単色で描画する. Every pixel takes the colour and keeps its own alpha.
        /// </summary>
        public static void DrawColoredImage(Graphics g, Image image, Rectangle rect, Color color)
        {
            // The zeroed diagonal drops the source RGB and row 4 adds the target as constants, so
            // 255,128,0 gives 1, 0.502, 0; Matrix33 stays at its identity 1, which keeps alpha.
            var matrix = new ColorMatrix
            {
                Matrix00 = 0,
                Matrix11 = 0,
                Matrix22 = 0,
                Matrix40 = color.R / 255f,
                Matrix41 = color.G / 255f,
                Matrix42 = color.B / 255f,
            };
            using var attributes = new ImageAttributes();
            attributes.SetColorMatrix(matrix);
            g.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
        }
    }
}
