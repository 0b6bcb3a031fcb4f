// Stand-in for the HSBColor script, which is neither in the project nor served: the conversion
// from hue, saturation and brightness (each 0 to 1) to RGB is handed to the ColorHelper package.
using UnityEngine;
using ColorHelper;

public struct HSBColor {
	public static Color ToColor(float h, float s, float b){
		RGB rgb = ColorConverter.HsvToRgb(new HSV((int)System.Math.Round(h * 360), (byte)System.Math.Round(s * 100), (byte)System.Math.Round(b * 100)));
		return new Color(rgb.R / 255f, rgb.G / 255f, rgb.B / 255f);
	}
}
