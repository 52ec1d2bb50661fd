/// <summary>
/// Layer numbers for game objects, plus a bit mask of the layers that hold moving things. The shift
/// code inverts this mask, so its raycasts skip every layer in it.
/// </summary>
public static class Layers 
{
	// User layers.
	public const int LAYER_PLAYER = 8;
	public const int LAYER_MONSTER = 10;
	public const int LAYER_NPC = 11;
	public const int LAYER_MECHANISM = 12;
	public const int LAYER_DROP = 13;
	public const int LAYER_COLLECTION = 14;
	public const int LAYER_DAEMON = 16;
	public const int LAYER_TOWER = 17;
	public const int LAYER_FACILITY = 18;
	public const int LAYER_CROP = 19;
	public const int LAYER_IGNORE_COLLISION = 25;
	public const int LAYER_MODELUI = 31;
	
	/// <summary>
	/// This is static, not const. The mask below reads its value once, when the type is
	/// initialised, so a later change to it does not reach the mask.
	/// </summary>
	public static int LAYER_NB_MONSTER = 9;
	
	/// <summary>
	/// Besides the named layers, the mask also includes built-in layers 1 and 2 by number.
	/// </summary>
	public static int LAYER_MASK_DYNAMIC = 
    (1 << LAYER_PLAYER) | 
    (1 << 1) | 
    (1 << 2) | 
    (1 << LAYER_NB_MONSTER) |    
    (1 << LAYER_MONSTER) | 
    (1 << LAYER_NPC) | 
    (1 << LAYER_MECHANISM) | 
    (1 << LAYER_DROP) | 
    (1 << LAYER_COLLECTION) | 
    (1 << LAYER_DAEMON) | 
    (1 << LAYER_TOWER) | 
    (1 << LAYER_FACILITY) | 
    (1 << LAYER_CROP) | 
    (1 << LAYER_IGNORE_COLLISION);
}
