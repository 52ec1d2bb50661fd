/*
 * Holds the shared UI font and a set of font sizes scaled to the screen. Load(true) fetches the
 * font from Resources once and rescales every size from its design value by Utils.scaleX.
 * Load(false) drops only the font.
 */
using UnityEngine;

public class CommonFont
{
    public static Font commonFont;
    /// <summary>
    /// These are design sizes in pixels, and they keep these unscaled values until the first
    /// Load(true) runs.
    /// </summary>
    public static int Size50 = 50;
	public static int Size30 = 30;
    public static int Size28 = 28;
    public static int Size26 = 26;
    
    public static int Size24 = 24;
    public static int Size22 = 22;
    public static int Size20 = 20;

    public static int Size18 = 18;
    public static int Size16 = 16;
    public static int Size14 = 14;
   
    public static void Load(bool isLoad)
    {
        if (isLoad)
        {
            // The reference check makes repeated loads reuse the font already fetched.
            if (!commonFont)
            {
                commonFont = (Font)Resources.Load("Font/Font", typeof(Font));
            }
            // Each load scales the design size, so loading again gives the same sizes; at scaleX
            // 1.5 Size50 is 75.
            Size50 = (int)(Utils.scaleX * 50);
			Size30 = (int)(Utils.scaleX * 30);
            Size28 = (int)(Utils.scaleX * 28);
            Size26 = (int)(Utils.scaleX * 26);
            Size24 = (int)(Utils.scaleX * 24);
            Size22 = (int)(Utils.scaleX * 22);
            Size20 = (int)(Utils.scaleX * 20);
            Size18 = (int)(Utils.scaleX * 18);
            Size16 = (int)(Utils.scaleX * 16);
            Size14 = (int)(Utils.scaleX * 14);
        }
        else
        {
            // The sizes keep their last scaled values; only the font reference is cleared.
            commonFont = null;
        }
    }
}
