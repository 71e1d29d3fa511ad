using UnityEngine;

/// <summary>
/// Some effects may modify the behaviour of the game substantially
/// Global variables shared between game objects doesn't
/// look good so an entity is required.
/// Most of the time it will be passed just to turn some things on or off.
/// If I need to share the effect, I will create a singleton.
/// </summary>
public class EffectEntity {
	public int lifeModifier;
	public bool invulnerable;
	public bool shield;
	
	public EffectEntity() 
	{
		lifeModifier = 0;
		invulnerable = false;
		shield = false;
	}
}
