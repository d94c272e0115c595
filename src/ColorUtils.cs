/*
 * Maps a scalar, usually normalized to 0..1, to a color for gradient display, and offers helpers
 * for blending and tinting colors. GetGradationColor clamps the input, reads a gradation
 * descriptor from SysConsts and dispatches on its type: piecewise linear blending between points,
 * a hue sweep through ColorFromHSV, or a color-temperature curve. The helpers are static and keep
 * no state, and each returned color is fully opaque.
 */
using CyneRex.PetiteMonitor.Core;
using System;
using System.Linq;

namespace CyneRex.PetiteMonitor;
public class ColorUtils
{
    public static Color ColorFromHSV(float hue, float saturation, float value)
    {
        // Hue is in degrees and picks one of six 60-degree sectors; f is the position inside that
        // sector, so hue 90 gives hi 1 and f 0.5.
        int hi = Convert.ToInt32(Math.Floor(hue / 60f)) % 6;
        float f = hue / 60f - (float)Math.Floor(hue / 60f);

        // Channels are scaled to 0..255 before rounding. Convert.ToInt32 rounds halves to even, so
        // hue 90 at full saturation and value gives v 255, p 0, q 128 and the color (128, 255, 0).
        value *= 255;
        int v = Convert.ToInt32(value);
        int p = Convert.ToInt32(value * (1f - saturation));
        int q = Convert.ToInt32(value * (1f - f * saturation));
        int t = Convert.ToInt32(value * (1f - (1f - f) * saturation));

        Color color;
        if (hi == 0)
            color = Color.FromArgb(255, v, t, p);
        else if (hi == 1)
            color = Color.FromArgb(255, q, v, p);
        else if (hi == 2)
            color = Color.FromArgb(255, p, v, t);
        else if (hi == 3)
            color = Color.FromArgb(255, p, q, v);
        else if (hi == 4)
            color = Color.FromArgb(255, t, p, v);
        else
            color = Color.FromArgb(255, v, p, q);

        return color;
    }

    public static Color ColorFromNormalizedHue(float t)
    {
        // Sweeps hue from 240 degrees at t 0 down to 0 degrees at t 1, so t 0.5 lands on hue 120.
        return ColorFromHSV(240 * (1f - t), 1f, 1f);
    }

    public static Color ColorFromTemperature(int temperature)
    {
        // https://stackoverflow.com/questions/37307918/from-color-temperature-to-rgb/37351747#37351747

        double convTemp = temperature / 100d;
        double r, g, b;

        // The red and green formulas switch at convTemp 66. For 6500, convTemp is 65, so red is
        // 255, green is about 254.1 and becomes 254, and blue is about 250.
        if (convTemp <= 66f)
        {
            r = 255;
        }
        else
        {
            r = 329.698727446 * Math.Pow(convTemp - 60, -0.1332047592);
        }
        r = Math.Clamp(r, 0, 255);

        if (convTemp <= 66f)
        {
            g = 99.4708025861 * Math.Log(convTemp) - 161.1195681661;
        }
        else
        {
            g = 288.1221695283 * Math.Pow(convTemp - 60, -0.0755148492);
        }
        g = Math.Clamp(g, 0, 255);

        if (convTemp >= 66f)
        {
            b = 255;
        }
        else if (convTemp <= 19f)
        {
            b = 0;
        }
        else
        {
            b = 138.5177312231 * Math.Log(convTemp - 10) - 305.0447927307;
        }
        b = Math.Clamp(b, 0, 255);

        // The int casts truncate the clamped doubles rather than round them.
        return Color.FromArgb((int)r, (int)g, (int)b);
    }

    public static Color ColorFromNormalizedTemperature(float t)
    {
        // Maps t 0 to 2000 and t 1 to 15000 along a power curve. For example, t 0.25 gives 2000 +
        // 0.125 * 13000 = 3625.
        return ColorFromTemperature((int)Math.Round(2000f + Math.Pow(t, 1.5f) * 13000f));
    }

    public static Color ColorFromLinearGradation(float t, Color color1, Color color2)
    {
        t = Math.Clamp(t, 0, 1);

        // Math.Round also rounds halves to even, so t 0.5 between channel values 0 and 255 gives
        // 127.5, which becomes 128. Alpha is not blended.
        int r = Math.Clamp((int)Math.Round(color1.R + (color2.R - color1.R) * t), 0, 255);
        int g = Math.Clamp((int)Math.Round(color1.G + (color2.G - color1.G) * t), 0, 255);
        int b = Math.Clamp((int)Math.Round(color1.B + (color2.B - color1.B) * t), 0, 255);
        return Color.FromArgb(r, g, b);
    }

    public static Color AddColor(Color color1, Color color2)
    {
        // Adds channel by channel and saturates at 255, so (200, 0, 0) plus (100, 0, 0) gives
        // (255, 0, 0).
        int r = Math.Clamp(color1.R + color2.R, 0, 255);
        int g = Math.Clamp(color1.G + color2.G, 0, 255);
        int b = Math.Clamp(color1.B + color2.B, 0, 255);
        return Color.FromArgb(r, g, b);
    }

    public static Color CalcLitColor(Color colorBase, Color colorLight, float lightness)
    {
        // colorの明度を求める
        float r1 = colorBase.R;
        float g1 = colorBase.G;
        float b1 = colorBase.B;
        // The weights 0.299, 0.587 and 0.114 give a luma for the base color, which the tint must
        // not exceed.
        float ly1 = 0.299f * r1 + 0.587f * g1 + 0.114f * b1;

        float r0 = colorLight.R;
        float g0 = colorLight.G;
        float b0 = colorLight.B;

        // lightnessを明度として色を足す
        float r = r1 + r0 * lightness;
        float g = g1 + g0 * lightness;
        float b = b1 + b0 * lightness;

        float ly = 0.299f * r + 0.587f * g + 0.114f * b;

        // 明るくなっていたら明度を増分だけ下げる
        if (ly > ly1)
        {
            // Scales all three channels so that luma returns to the base value. With base (100,
            // 100, 100), light (255, 0, 0) and lightness 0.5, the sum is (227.5, 100, 100) with
            // luma 138.1. Scaling by 0.724 gives (164, 72, 72).
            float ratio = ly1 / ly;
            r *= ratio;
            g *= ratio;
            b *= ratio;
        }

        // クリップ
        r = Math.Clamp(r, 0, 255);
        g = Math.Clamp(g, 0, 255);
        b = Math.Clamp(b, 0, 255);

        return Color.FromArgb((int)r, (int)g, (int)b);
    }

    public static Color GetGradationColor(GradationTypes type, float t)
    {
        t = Math.Clamp(t, 0f, 1f);
        var gradDesc = SysConsts.GradationDescriptions[type];
        if (gradDesc.GradationColorType == GradationColorTypes.Linear)
        {
            if (gradDesc.Points.Length == 2)
            {
                return ColorFromLinearGradation(t, gradDesc.Points[0].Color, gradDesc.Points[1].Color);
            }
            else if (gradDesc.Points.Length > 2)
            {
                int i;
                for (i = 0; i < gradDesc.Points.Length - 1; i++)
                {
                    // The search expects Points ordered by Position. It picks the first segment
                    // whose end is at or past t.
                    if (t <= gradDesc.Points[i + 1].Position)
                    {
                        break;
                    }
                }
                float t0 = gradDesc.Points[i].Position;
                float t1 = gradDesc.Points[i + 1].Position;
                // Rescales t to 0..1 inside the segment. With points at 0, 0.5 and 1 and t at
                // 0.75, i is 1 and the local t is 0.5.
                return ColorFromLinearGradation((t - t0) / (t1 - t0), gradDesc.Points[i].Color, gradDesc.Points[i + 1].Color);
            }
            else
            {
                throw new ArgumentException("Invalid GradationDescription, Points.Length < 2");
            }
        }
        else if (gradDesc.GradationColorType == GradationColorTypes.HSV)
        {
            return ColorFromNormalizedHue(t);
        }
        else if(gradDesc.GradationColorType == GradationColorTypes.ColorTemperature)
        {
            return ColorFromNormalizedTemperature(t);
        }
        throw new ArgumentException($"Invalid GradationDescription \"{gradDesc.GradationColorType}\"");
    }
}
