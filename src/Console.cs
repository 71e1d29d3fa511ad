using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Console : MonoBehaviour
{
	public AnimationCurve transition;
	public Transform[] entries;
	
    //Frases de estado y sus respectivos sonidos que saldrán por la consola
    public AudioClip EnergyCritical;
    public AudioClip HighScore;
	public AudioClip LevelUp;
	public AudioClip ShieldActive;
	public AudioClip ShieldDepleted;
    public AudioClip MultiplierUp;
    public AudioClip MultiplierLost;
    public AudioClip Healed;
    public AudioClip Bomb;
    public AudioClip GameOver;

    public AudioClip[] EndingSentences; //Saldrán cuando el jugador fracase

    //Cola de estados que salen por consola y otras variables 
    Queue<string> queue;
	private bool busy;
	int index;
	int logLength;

	Vector3[] positions;
	Vector3[] scales;
	float[][] fades;


	void Awake ()
	{
        queue = new Queue<string>();

		positions = new Vector3[entries.Length];
		scales = new Vector3[entries.Length];
		
		fades = new float[][] {new float[]{0.0f,1.0f,0.5f},
			new float[]{1.0f,0.5f,0.5f},
			new float[]{0.5f,0.15f,0.5f},
			new float[]{0.15f,0.0f,0.5f}
		};

		for(int i=0; i<entries.Length; i++)
		{
			SetAlpha(entries[i], 0.0f);

			positions[i] = entries[i].localPosition;
			scales[i] = entries[i].localScale;
		}
	}
    //FUNCIONES DE AYUDA PARA EL SONIDO

    void SetAlpha(Transform t, float alpha)
    {
        t.renderer.material.SetColor("_Color", new Color(1, 1, 1, alpha));
    }

    void PlaySound(AudioClip s, bool force = false)
    {
        if (!force)
        {
            if (audio.isPlaying)
                return;
        }
        audio.clip = s;
        audio.Play();
    }

	void OnEnable() 
	{
        GameManager.onNewMultiplier += HandleNewMultiplier;
        GameManager.onMultiplierLost += HandleonMultiplierLost;
        Player.onPlayerInvulnerable += HandleonPlayerInvulnerable;
		Player.onPlayerChangesHP += HandleonPlayerChangesHP;
        OverMind.onLevelUp += HandleonLevelUp;
        GameManager.onWorseScore += HandleWorseScore;

        GameManager.onNewHighScore += HandleonNewHighScore;
        GameManager.onNewHighscoreInGame += HandleonNewHighScore;
        PowerUp.onBombActivated += HandleonBombActivated;
    }

	void OnDisable() 
	{

        GameManager.onNewMultiplier -= HandleNewMultiplier;
        GameManager.onMultiplierLost -= HandleonMultiplierLost;
        Player.onPlayerInvulnerable -= HandleonPlayerInvulnerable;
		Player.onPlayerChangesHP -= HandleonPlayerChangesHP;
        OverMind.onLevelUp -= HandleonLevelUp;
        GameManager.onWorseScore -= HandleWorseScore;

        GameManager.onNewHighScore -= HandleonNewHighScore;
        GameManager.onNewHighscoreInGame -= HandleonNewHighScore;
        PowerUp.onBombActivated -= HandleonBombActivated;
	}

    void HandleonBombActivated(Vector3 position)
    {
        AddEntry("Bomb");  
        PlaySound(Bomb);
    }

    void HandleWorseScore() //Cuando el jugador fracasa sale una frase
    {
        var random = UnityEngine.Random.Range(0, EndingSentences.Length);
        Debug.Log(random);
        PlaySound(EndingSentences[random],true);
        switch (random)
        {
            case 0: AddEntry("You can do it better"); AddEntry("I know it"); break;
            case 1: AddEntry("Watch Out!"); AddEntry("Oops, a bit late"); break;
            case 2: AddEntry("Try again"); break;
            case 3: AddEntry("This is your fault"); AddEntry("It didn't have to be like this"); break;
            default: break;
        }
    }

	void HandleonPlayerChangesHP(int p, bool moving = false) 
	{
		if(p>0) {
			AddEntry("Hull Repaired");	
            PlaySound(Healed);   
		}
		else if(Player.Instance.HP ==1)
		{
			AddEntry("Warning, Hull Critical");
            PlaySound(EnergyCritical);   
		}
	}

	void HandleonLevelUp(int lvl) 
	{
		AddEntry("Level Up");
        PlaySound(LevelUp);   
	}

    void HandleNewMultiplier(int n) 
    {
        AddEntry("Multiplier Up");  
        PlaySound(MultiplierUp);    
    }

    void HandleonMultiplierLost() 
    {
        AddEntry("Multiplier Lost");
        PlaySound(MultiplierLost);      
    }

	void HandleonPlayerInvulnerable(bool status) 
	{
		if(status)
		{
			AddEntry("Shield Raised");		
		}
		else 
		{
			AddEntry("Shield Down");
		}
	}

    void HandleonNewHighScore() 
    {
        AddEntry("New highscore!");
        PlaySound(HighScore,true);
    }

	void AddEntry(string text) 
	{
		queue.Enqueue(text);

		if(!busy)
		{
			busy=true;

			StartCoroutine(ShowEntry());
		}
	}

	void Update()
	{
#if UNITY_EDITOR
		if(Input.GetKeyDown(KeyCode.R))
			AddEntry("TEST");
#endif
	}
	
   	IEnumerator ShowEntry() 
	{
		float animationTime = 1;

		float t=0;
		
        while (queue.Count > 0)
        {
            float elapsedTime = 0f;
            t = 0;

            entries[index].GetComponent<TextMesh>().text = queue.Dequeue();
            while (elapsedTime < animationTime)
            {
                for (int i = 0; i <= logLength; i++)
                {
                    entries[(index + i) % 5].localPosition = Vector3.Lerp(positions[i], positions[(i + 1) % 5], t);
                    entries[(index + i) % 5].localScale = Vector3.Lerp(scales[i], scales[(i + 1) % 5], t);
                    SetAlpha(entries[(index + i) % 5],Mathf.Lerp(fades[i % 5][0], fades[i % 5][1], t));
                }

                t = transition.Evaluate((elapsedTime / animationTime));
                elapsedTime += Time.deltaTime;
                yield return 0;
            }

            index = (index - 1) < 0 ? 4 : index - 1;
            logLength = (logLength < 3) ? logLength + 1 : logLength;
        }
		busy=false;
   
	}

}
