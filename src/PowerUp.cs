/*
 * Collectible grid target whose kind, set through SetType, picks its sprite and what happens when
 * the player smashes it. Message_Smashed applies the effect once, raises onPowerUpTaken and
 * destroys the object. If a timer renderer is assigned, an unclaimed power-up frees its cell after
 * five seconds.
 */
using UnityEngine;
using System.Collections;

public class PowerUp : Target {
	public enum PowerupKind {heal,scoreMultiplier,invulnerable,energy, bomb};
	private PowerUp.PowerupKind type;
	private EffectEntity effect;
	public Sprite MultiplierTexture;
	public Sprite ShieldTexture;
	public Sprite BombTexture;
	public Sprite HealTexture;
	public Sprite ExtenderTexture;
	public MeshRenderer timer;
	private bool taken;

	public delegate void PowerUpTaken(GameObject placedCell, PowerUp.PowerupKind kind);
	public static event PowerUpTaken onPowerUpTaken;
	public delegate void BombActivated(Vector3 position);
	public static event BombActivated onBombActivated;
	public delegate void IncreaseMultiplier();
	public static event IncreaseMultiplier onIncreaseMultiplier;

	protected override void Awake () {
		base.Awake();
		activatedTimes = 2;
		targetType = TargetTypes.PowerUp;
	}

	public void SetType(PowerUp.PowerupKind t) {
		type = t;
		// A fresh EffectEntity is made here, so SetType must run before Message_Smashed uses it.
		effect = new EffectEntity();
		switch (t) {
			case PowerUp.PowerupKind.heal :
				spriteRenderer.sprite = HealTexture;
				break;

			case PowerUp.PowerupKind.scoreMultiplier :
				spriteRenderer.sprite = MultiplierTexture;
				break;
			
			case PowerUp.PowerupKind.invulnerable :
				spriteRenderer.sprite = ShieldTexture;
				break;
			
			case PowerUp.PowerupKind.energy :
				spriteRenderer.sprite = ExtenderTexture;
				// Player counts this tag for extra route energy and smashes objects that carry it
				// on contact.
				tag = "EnergyBonus";
				break;
			case PowerUp.PowerupKind.bomb :
				spriteRenderer.sprite = BombTexture;
				break;
		}
		if (timer) {
			StartCoroutine(TimeToLive());
		}
	}

	IEnumerator TimeToLive () {
		float elapsedTime = 0.0f;
		float ttl = 5.0f;
		while (elapsedTime < ttl) {
			elapsedTime += Time.deltaTime;
			// The timer material's _Cutoff rises linearly from 0 toward 1 across the five seconds.
			timer.material.SetFloat("_Cutoff",elapsedTime/ttl);
			yield return 0;
		}
		renderer.material.SetFloat("_Cutoff",1.0f);
		DestroyAndFreeCell();
	}

	protected override void onActivateColumn(int column) {
	}

	protected override void Message_Smashed() {
		// taken makes repeated smash messages do nothing.
		if (taken) {
			return;
		}
		taken = true;
		switch(type){
			case PowerUp.PowerupKind.heal :
				effect.lifeModifier = 1;
				Player.Instance.Message_NewEffect(effect);
				break;
			
			case PowerUp.PowerupKind.scoreMultiplier :
				onIncreaseMultiplier();
				break;
			
			case PowerUp.PowerupKind.invulnerable :
				effect.invulnerable = true;
				Player.Instance.Message_NewEffect(effect);
				break;
			
			case PowerUp.PowerupKind.energy :
				// Nothing is applied here; the energy is credited by Player.AddWaypoint when a
				// route crosses this cell.
				break;
			
			case PowerUp.PowerupKind.bomb :
				// The bomb only passes its position to listeners, and it is up to the subscribers
				// to act on it.
				if (onBombActivated != null) {
					onBombActivated(transform.position);
				}
				break;
			default :
				Debug.Log("PowerUp sin accion: " + type);
				break;
		} 
		onPowerUpTaken(placedCell,type);
		Destroy(myTransform.gameObject);
	}
}
