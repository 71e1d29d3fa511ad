/*
 * Plays the game's music and sound effects by listening to static events from the game, enemies,
 * player, shield, cells and power-ups, and raises onBeat at a regular interval of the looping
 * theme. Handlers subscribe in OnEnable and unsubscribe in OnDisable, so a disabled manager
 * neither receives events nor plays sounds. Most effects go through PlaySound, which drops a clip
 * that is repeated within 0.01 s, while the note-scale clips chosen by row are played directly.
 * The music uses the required AudioSource on this object; its volume is raised at game start and
 * lowered at game over.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{
    public AudioClip PewSound;
    public AudioClip HomingMissileSound;
    public AudioClip HitSound;
    public AudioClip PowerUpSound;
    public AudioClip MainTheme;
    public AudioClip KillSound;
    public AudioClip ShieldBrokenSound;
    public AudioClip BlupSound;
    public AudioClip PlayerGenerated;
    public AudioClip EnergyCritical;
    public AudioClip HighScore;
    public AudioClip LevelUp;
    public AudioClip ShieldActive;
    public AudioClip ShieldDepleted;
    public AudioClip MultiplierUp;
    public AudioClip MultiplierLost;
    public AudioClip Healed;
    public AudioClip Bomb;

    /// <summary>
    /// Notes chosen by grid row or position. EndMelody indexes PlayerScale up to 4, so that array
    /// needs at least five clips.
    /// </summary>
    public AudioClip[] PlayerScale;
    public AudioClip[] EnemyScale;

    public delegate void MusicBeat();
    public static event MusicBeat onBeat;
    AudioClip lastSound;
    float lastSoundTime;
    float lastMusicTime;
    /// <summary>
    /// Music time of the last beat. Beats fire every 0.8 s after it, starting from this small
    /// offset.
    /// </summary>
    float lastBeatTime = 0.015f;


    void OnEnable()
    {
		TitleEnemy.onTitleEnemySmashed += HandleonTitleEnemySmashed;

		TitleEnemy.onTitleEnemyActivated += HandleonTitleEnemyActivated;


        GameManager.onGameStart += onGameStart;
        GameManager.onGameOver += onGameOver;
        GameManager.onEngaging += onEngaging;
        GameManager.onGamePaused += HandleonGamePaused;
        GameManager.onGameResumed += HandleonGameResumed;

        Enemy.onEnemySmashed += onEnemySmashed;
        Enemy.onEnemyAction += onEnemyAction;
        Player.onPlayerChangesHP += onPlayerChangesHP;
        Player.onPlayerInvulnerable += onPlayerInvulnerable;
        Shield.onShieldExplodes += onShieldExplodes;
        Cell.onCellPlaced += onCellPlaced;
        Cell.onCellTouched += onCellTouched;
        PowerUp.onPowerUpTaken += onPowerUpTaken;
    }

    void OnDisable()
    {

		TitleEnemy.onTitleEnemySmashed -= HandleonTitleEnemySmashed;
		
		TitleEnemy.onTitleEnemyActivated -= HandleonTitleEnemyActivated;

        GameManager.onGameStart -= onGameStart;
        GameManager.onGameOver -= onGameOver;
        GameManager.onEngaging -= onEngaging;
        GameManager.onGamePaused -= HandleonGamePaused;
        GameManager.onGameResumed -= HandleonGameResumed;

        Enemy.onEnemySmashed -= onEnemySmashed;
        Enemy.onEnemyAction -= onEnemyAction;
        Player.onPlayerChangesHP -= onPlayerChangesHP;
        Player.onPlayerInvulnerable -= onPlayerInvulnerable;
        Shield.onShieldExplodes -= onShieldExplodes;
        Cell.onCellPlaced -= onCellPlaced;
        Cell.onCellTouched -= onCellTouched;
        PowerUp.onPowerUpTaken -= onPowerUpTaken;
    }

	void HandleonTitleEnemySmashed (Vector3 position, Color c)
	{
		PlaySound(KillSound);
	}

	void HandleonTitleEnemyActivated (Vector3 position)
	{
		// The title enemy's x position is used as the note index, so it must fall within
		// PlayerScale. The cast drops any fraction.
		PlaySound(PlayerScale[(int)position.x]);
	}

   void onPlayerInvulnerable(bool status)
    {
        if (status)
        {
            PlaySound(ShieldActive);
        }
        else
        {
            PlaySound(ShieldDepleted);
        }
    }

    void onGameStart()
    {
        // On the first start the theme is set up from silence. On later starts the music is
        // already looping, so only the volume is faded back up from its current level, for example
        // 0.25 after a game over.
        if (!audio.isPlaying)
        {
            audio.volume = 0;
            // The coroutine's first step runs now and reads volume 0 as its starting level, so the
            // volume must be set before this call.
            StartCoroutine(FadeInAudio());
            audio.loop = true;
            audio.clip = MainTheme;
            audio.Play();
            audio.pitch = 1;
        }
        else
        {
            StartCoroutine(FadeInAudio());
        }
    }

    void Update()
    {

        // A music time earlier than the time at the last beat means the loop wrapped to the start.
        // The beat grid then restarts at 0.015 s and a beat fires at once.
        if (audio.time < lastMusicTime)
        {
            lastBeatTime = 0.015f;
            lastMusicTime = audio.time;
            onBeat();
        }
        else if (audio.time > lastBeatTime + 0.8f)
        {
            lastBeatTime = lastBeatTime + 0.8f;
            lastMusicTime = audio.time;
            onBeat();
        }
    }

    /// <summary>
    /// Raises the music volume from its current level to 0.6 over a quarter second of scaled time.
    /// It then sets 0.6 exactly, because the loop stops before reaching the end.
    /// </summary>
    IEnumerator FadeInAudio()
    {
        float elapsedTime = 0;
        float totalTime = 0.25f;
        float initVolume = audio.volume;
        while (elapsedTime < totalTime)
        {
            audio.volume = Mathf.Lerp(initVolume, 0.6f, elapsedTime / totalTime);
            elapsedTime += Time.deltaTime;
            yield return 0;
        }
        audio.volume = 0.6f;

    }

    void onGameOver()
    {
        audio.volume = 0.25f;
        StartCoroutine(EndMelody());
    }

    /// <summary>
    /// A falling three-note phrase, PlayerScale 4, 3 then 2, a quarter second apart.
    /// </summary>
    IEnumerator EndMelody()
    {
        PlaySound(PlayerScale[4]);
        yield return new WaitForSeconds(0.25f);
        PlaySound(PlayerScale[3]);
        yield return new WaitForSeconds(0.25f);
        PlaySound(PlayerScale[2]);
    }

    void PlaySound(AudioClip s)
    {

        // The same clip requested twice within 0.01 s, for example by several enemies dying in one
        // frame, plays only once. A different clip always plays.
        if (lastSound == s && Time.timeSinceLevelLoad - lastSoundTime < 0.01f)
        {
            return;
        }
        lastSound = s;
        lastSoundTime = Time.timeSinceLevelLoad;
        // PlayClipAtPoint plays a one-shot at the manager's position apart from the music source,
        // so pausing the music does not pause effects that are already playing.
        AudioSource.PlayClipAtPoint(lastSound, transform.position);
    }
    void onEngaging()
    {
        PlaySound(PlayerGenerated);
    }

    void onCellPlaced(GameObject c)
    {
        PlaySound(BlupSound);
    }

    void onPowerUpTaken(GameObject cell, PowerUp.PowerupKind kind)
    {
        PlaySound(PowerUpSound);
    }

    void onShieldExplodes(Vector3 position, Vector3 forward)
    {
        PlaySound(ShieldBrokenSound);
    }

    void onEnemySmashed(int points, GameObject placedCell, Enemy.Actions a, bool bombExploded,Color c)
    {
        PlaySound(KillSound);
    }

    void onPlayerChangesHP(int p,bool moving = false)
    {
        // Only HP losses make a sound; gains and zero are silent.
        if (p < 0)
        {
            PlaySound(HitSound);
        }
    }

    void onEnemyAction(Enemy.Actions action, int row)
    {
        // The row note bypasses PlaySound, so it is never deduplicated. Taking the row modulo the
        // clip count wraps rows, for example row 7 with five clips plays note 2. Rows must be zero
        // or more, because C# keeps the sign of the remainder.
        AudioSource.PlayClipAtPoint(EnemyScale[row % EnemyScale.Length], transform.position);
        switch (action)
        {
            case Enemy.Actions.pew:
            PlaySound(PewSound);
            break;
            case Enemy.Actions.homingMissile:
            PlaySound(HomingMissileSound);
            break;
        }

    }

    void onCellTouched(int row)
    {
        // Wraps rows to notes the same way as the enemy scale, using the player's clips.
        AudioSource.PlayClipAtPoint(PlayerScale[row % PlayerScale.Length], transform.position);
    }

    void HandleonGamePaused()
    {
        // Pausing keeps the theme's playback position, so HandleonGameResumed continues from that
        // point.
        audio.Pause();
    }
    void HandleonGameResumed()
    {
        audio.Play();
    }
}
