/*
 * Plays the game's particle and flash effects in response to static events from enemies, targets,
 * shields, power-ups, bullets, the grid and the game manager. Awake builds fixed pools of ten
 * instances for enemy, power-up, bullet-dust and shield particles, plus ten rhombus sprites.
 * Repeated effects reuse these pools in round-robin order through takeNext, so the eleventh
 * request replays the first instance. Multiplier, combo and game-over effects use single scene
 * particle systems that are simply replayed.
 */
using UnityEngine;

public class FXManager : MonoBehaviour
{
    //Sistemas de partículas y otros efectos usados por el FXManager
    public ParticleSystem enemyDestroyed;
    public ParticleSystem shieldDestroyed;
    public ParticleSystem playerInvulnerable;
    public ParticleSystem PowerUpParticles;
    public ParticleSystem ComboParticles;
    public ParticleSystem MultiplierParticles;
    public ParticleSystem MultiplierLostParticles;
    public ParticleSystem GameOverParticles;
    public ParticleSystem BulletDustParticles;

    public GameObject explosionPrefab; //Animación de la explosión
    public Sprite rhombus; //Rombo que sale cuando hay un cambio de columa


    /// <summary>
    /// Each pool has ten entries and is cycled by its matching index field.
    /// </summary>
    ParticlesController[] enemyParticlesArray;
    ParticlesController[] powerUpParticlesArray;
    ParticlesController[] bulletDustArray;
    ParticlesController[] shieldParticlesArray;
    Transform[] rhombusArray;

    Transform player;

    /// <summary>
    /// The indices start at 0, but takeNext increments before reading, so slot 1 is used first and
    /// slot 0 on the tenth call.
    /// </summary>
    int enemyParticleIndex;
    int powerUpParticleIndex;
    int bulletDustIndex;
    int shieldParticlesIndex;
    int rhombusIndex;

    void Awake()
    {
        enemyParticlesArray = new ParticlesController[10];
        powerUpParticlesArray = new ParticlesController[10];
        bulletDustArray = new ParticlesController[10];
        shieldParticlesArray = new ParticlesController[10];

        rhombusArray = new Transform[10];
        // Pooled instances are created at z −1000, away from the play area.
        var pos = new Vector3(0, 0, -1000);

        for (int i = 0; i < enemyParticlesArray.Length; i++)
        {
            var particle = Instantiate(enemyDestroyed, pos, Quaternion.identity) as ParticleSystem;
            // Each prefab must carry a ParticlesController component, since the pool stores that
            // component and not the ParticleSystem.
            enemyParticlesArray[i] = particle.GetComponent<ParticlesController>();
        }
        for (int i = 0; i < powerUpParticlesArray.Length; i++)
        {
            var particle = Instantiate(PowerUpParticles, pos, Quaternion.identity) as ParticleSystem;
            powerUpParticlesArray[i] = particle.GetComponent<ParticlesController>();
        }
        for (int i = 0; i < bulletDustArray.Length; i++)
        {
            var particle = Instantiate(BulletDustParticles, pos, Quaternion.identity) as ParticleSystem;
            bulletDustArray[i] = particle.GetComponent<ParticlesController>();
        }
        for (int i = 0; i < shieldParticlesArray.Length; i++)
        {
            var particle = Instantiate(shieldDestroyed, pos, Quaternion.identity) as ParticleSystem;
            shieldParticlesArray[i] = particle.GetComponent<ParticlesController>();
        }

        for (int i = 0; i < rhombusArray.Length; i++)
        {
            // One rhombus per slot, built from the rhombus sprite under this transform and named
            // "rhombus".
            rhombusArray[i] = SpriteBuilder.NewSpriteFader(rhombus, Vector3.zero, 0, transform, "Pulse").transform;
            rhombusArray[i].name = "rhombus";
        }

        // Compiles all shaders up front so that the first use of an effect does not hitch.
        Shader.WarmupAllShaders();

        //Busco al player en la escena
        GameObject p = GameObject.Find("Player");
        // Requires a scene object named exactly "Player" when Awake runs.
        player = p.transform;
    }

    void OnEnable()
    {
        TitleEnemy.onTitleEnemySmashed += HandleonTitleEnemySmashed;
        GameManager.onGameOver += onGameOver;
        GameManager.onNewCombo += onNewCombo;
        GameManager.onNewMultiplier += onNewMultiplier;
        GameManager.onMultiplierLost += onMultiplierLost;
        Enemy.onEnemySmashed += onEnemySmashed;
        Target.onTargetNonSmashed += onTargetNonSmashed;
        Shield.onShieldExplodes += onShieldExplodes;
        PowerUp.onPowerUpTaken += onPowerUpTaken;
        Bullet.onBulletDestroyed += onBulletDestroyed;
        OverMind.onActivateColumn += HandleonActivateColumn;
    }

    void OnDisable()
    {
        TitleEnemy.onTitleEnemySmashed -= HandleonTitleEnemySmashed;
        GameManager.onGameOver -= onGameOver;
        GameManager.onNewCombo -= onNewCombo;
        GameManager.onNewMultiplier -= onNewMultiplier;
        GameManager.onMultiplierLost -= onMultiplierLost;
        Enemy.onEnemySmashed -= onEnemySmashed;
        Target.onTargetNonSmashed -= onTargetNonSmashed;
        Shield.onShieldExplodes -= onShieldExplodes;
        PowerUp.onPowerUpTaken -= onPowerUpTaken;
        Bullet.onBulletDestroyed -= onBulletDestroyed;
        OverMind.onActivateColumn -= HandleonActivateColumn;
    }

	void HandleonActivateColumn(int n) 
	{
		// One rhombus per row from 0 to height − 2, each centred in its cell and fading from alpha
		// 1 to 0 over 0.5 s. For example, height 8 and column 2 place rhombi at x 2.5, y 0.5 to
		// 6.5. The grid height minus one must not exceed the ten pooled sprites.
		for(int i=0; i<Grid.Instance.height-1 ; i++)
		{
			rhombusArray[i].position = new Vector3(n + 0.5f, i + 0.5f, 0); 
			rhombusArray[i].SendMessage("Fade",new float[]{1f,0,0.5f}); //Alpha inicial, alpha final, tiempo de fade
			rhombusIndex = (rhombusIndex + 1) % rhombusArray.Length;
		}
	}

    void HandleonTitleEnemySmashed(Vector3 position,Color c)
    {
        takeNext(enemyParticlesArray, ref enemyParticleIndex).playAt(position,c);
    }

    void onBulletDestroyed(Vector3 pos,Color c) 
    {
        takeNext(bulletDustArray,ref bulletDustIndex).playAt(pos,c);   
    }

    void onNewMultiplier(int m)
    {
        MultiplierParticles.Play();
    }

    void onMultiplierLost() 
    {
        MultiplierLostParticles.Play();
    }

    void onGameOver()
    {
        // Moved to the player's current position before playing, so the burst appears where the
        // player ended.
        GameOverParticles.transform.position = Player.Instance.transform.position;
        GameOverParticles.Play();
    }

    void onNewCombo(int n)
    {
        ComboParticles.Play();
    }

    void onPowerUpTaken(GameObject placedCell, PowerUp.PowerupKind kind)
    {
        takeNext(powerUpParticlesArray,ref powerUpParticleIndex).playAt(placedCell.transform.position,Color.yellow);
    }

    void onTargetNonSmashed(GameObject placedCell, Target.TargetTypes t)   
    {
        // Only enemy-type targets produce an explosion, and each one is a new instance rather than
        // a pooled one.
        if(t==Target.TargetTypes.Enemy)
        {
            var explosion = Instantiate(explosionPrefab,placedCell.transform.position,Quaternion.identity) as GameObject;
            explosion.SendMessage("Animate");
        }

    }

    /// <summary>
    /// Advances the index before reading and wraps with modulo; with ten entries, index 9 becomes
    /// 0.
    /// </summary>
    ParticlesController takeNext(ParticlesController[] array,ref int index) 
    {
        index = (index + 1) % array.Length;
        return array[index];
    }

    void onEnemySmashed(int points, GameObject placedCell, Enemy.Actions action, bool bombExploded,Color c)
    {
        // Uses the same pool and index as title-enemy hits, so both share the ten enemy bursts.
        takeNext(enemyParticlesArray,ref enemyParticleIndex).playAt(placedCell.transform.position,c);    
    }

    void onShieldExplodes(Vector3 pos,Vector3 forward)
    {
        // Shield bursts are always tinted yellow at the explosion position.
        takeNext(shieldParticlesArray,ref shieldParticlesIndex).playAt(pos,Color.yellow);
    }
}
