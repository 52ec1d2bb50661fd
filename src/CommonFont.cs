using UnityEngine;

public class CommonFont
{
    /// <summary>
    /// Shared font and text sizes; sizes are scaled by Utils.scaleX when loaded.
    /// </summary>
    public static Font commonFont;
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
            if (!commonFont)
            {
                commonFont = (Font)Resources.Load("Font/Font", typeof(Font));
            }
            // Each load multiplies the current value again, so loading twice scales twice; at
            // scaleX 1.5 Size50 becomes 75 and then 112.
            Size50 = (int)(Utils.scaleX * Size50);
			Size30 = (int)(Utils.scaleX * Size30);
            Size28 = (int)(Utils.scaleX * Size28);
            Size26 = (int)(Utils.scaleX * Size26);
            Size24 = (int)(Utils.scaleX * Size24);
            Size22 = (int)(Utils.scaleX * Size22);
            Size20 = (int)(Utils.scaleX * Size20);
            Size18 = (int)(Utils.scaleX * Size18);
            Size16 = (int)(Utils.scaleX * Size16);
            Size14 = (int)(Utils.scaleX * Size14);
        }
        else
        {
            commonFont = null;
        }
    }
}
