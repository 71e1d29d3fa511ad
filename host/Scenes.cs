// The game's scenes, built in code (the engine's scene files are not written here): each holds just
// the objects, fields, children, colliders, tags and layers that its scripts use. Sprites, textures,
// clips and curves are blank placeholders.
using System;
using System.Linq;
using UnityEngine;

public static class Scenes {
	/// <summary>
	/// Engine.LoadLevel finds the builders by these names, such as the "Splash" that Program.Main
	/// loads by default.
	/// </summary>
	public static void Register() {
		Engine.RegisterScene("Splash", Splash);
		Engine.RegisterScene("Loading", Loading);
		Engine.RegisterScene("MainMenu", MainMenu);
		Engine.RegisterScene("Game", Game);
		Engine.RegisterScene("OnlineScores", OnlineScores);
	}

	/// <summary>
	/// The parent is set before the position, so x, y and z are local to the parent, or world
	/// coordinates when there is none.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// Objects passed through here are the templates the scripts later Instantiate, held in fields
	/// such as basicPrefab and cellPrefab.
	/// </summary>
	static GameObject Prefab(GameObject go) {
		Engine.MarkAsset(go);
		return go;
	}

	static Sprite Art(string name) { return new Sprite { name = name }; }
	/// <summary>
	/// Arts("ship", 4) gives four sprites named ship0 to ship3.
	/// </summary>
	static Sprite[] Arts(string name, int n) { return Enumerable.Range(0, n).Select(i => Art(name + i)).ToArray(); }
	static AudioClip[] Clips(string name, int n) { return Enumerable.Range(0, n).Select(i => new AudioClip(name + i, 0.5f)).ToArray(); }
	/// <summary>
	/// A straight line from "from" at time 0 to "to" at time 1; Curve(1, 3) reads 2 at time 0.5.
	/// </summary>
	static AnimationCurve Curve(float from = 0, float to = 1) { return AnimationCurve.Linear(0, from, 1, to); }
	static int Layer(string name) { return LayerMask.NameToLayer(name); }

	/// <summary>
	/// Fills every public field typed exactly AudioClip by reflection, with a clip named after the
	/// field; MainTheme alone gets 24 instead of 0.5. Array fields such as PlayerScale do not match
	/// the type test and are set separately.
	/// </summary>
	static void SetClips(object script) {
		foreach (var f in script.GetType().GetFields().Where(f => f.FieldType == typeof(AudioClip))) {
			f.SetValue(script, new AudioClip(f.Name, f.Name == "MainTheme" ? 24 : 0.5f));
		}
	}

	static void Sphere(GameObject go, float radius) { Add<SphereCollider>(go).radius = radius; }

	// A sprite with a trigger sphere: the ship, an enemy, a title letter or a power-up.
	static GameObject Body(string name, Transform parent, string tag, string layer) {
		GameObject go = Make(name, parent);
		go.tag = tag;
		go.layer = Layer(layer);
		Add<SpriteRenderer>(go);
		Sphere(go, 0.3f);
		return go;
	}

	static void Box(GameObject go, Vector3 size, Vector3 center = default(Vector3)) {
		BoxCollider box = Add<BoxCollider>(go);
		box.size = size;
		box.center = center;
	}

	/// <summary>
	/// Text sits at z 5 with its own MeshRenderer, the renderer that Show's visibility test and
	/// Mark's letter test read.
	/// </summary>
	static TextMesh Text(string name, Transform parent, float x, float y, string text = "") {
		GameObject go = Make(name, parent, x, y, 5);
		Add<MeshRenderer>(go);
		TextMesh mesh = Add<TextMesh>(go);
		mesh.text = text;
		return mesh;
	}

	/// <summary>
	/// The MainCamera tag lets Camera.main find it for Shell's clicks; only scenes that frame the
	/// grid get CameraScript.
	/// </summary>
	static Transform MakeCamera(bool framesGrid) {
		GameObject go = Make("Main Camera", null, 0, 0, -10);
		go.tag = "MainCamera";
		Add<Camera>(go);
		if (framesGrid) {
			Add<CameraScript>(go);
		}
		return go.transform;
	}

	/// <summary>
	/// A button shows its own name as text, so show prints it and click finds it by that name. Its
	/// enabled 1 x 0.4 box collider is what ScreenPoint aims at and what ranks it first in Click.
	/// The press animation is set to None.
	/// </summary>
	static T Button<T>(string name, Transform view, float x, float y) where T : Buttons {
		GameObject go = Make(name, view, x, y, 5);
		go.layer = Layer("Menu");
		Add<MeshRenderer>(go);
		Add<TextMesh>(go).text = name;
		Box(go, new Vector3(1, 0.4f, 0.1f));
		T button = Add<T>(go);
		button.chosenAnimation = Buttons.animations.None;
		return button;
	}

	/// <summary>
	/// The views are reparented under a MenuManager hung from the camera, and the same array
	/// becomes its Views, in the order passed.
	/// </summary>
	static Transform Menu(Transform camera, params GameObject[] views) {
		GameObject go = Make("MenuManager", camera);
		Add<MenuManager>(go).Views = views;
		foreach (GameObject view in views) {
			view.transform.parent = go.transform;
		}
		return go.transform;
	}

	/// <summary>
	/// The veil hangs one unit in front of the camera and is set to fade out on start.
	/// </summary>
	static void MakeVeil(Transform camera) {
		GameObject go = Make("Veil", camera, 0, 0, 1);
		Add<MeshRenderer>(go);
		Add<Veil>(go).fadeOutOnStart = true;
	}

	/// <summary>
	/// With prefab set the system becomes a template for Instantiate; otherwise it stays a single
	/// live system in the scene.
	/// </summary>
	static ParticleSystem Particles(string name, bool prefab) {
		GameObject go = Make(name);
		ParticleSystem particles = Add<ParticleSystem>(go);
		Add<ParticlesController>(go);
		if (prefab) {
			Prefab(go);
		}
		return particles;
	}

	static void Effects() {
		AudioManager audio = Add<AudioManager>(Make("AudioManager"));
		SetClips(audio);
		audio.PlayerScale = Clips("PlayerNote", 8);
		audio.EnemyScale = Clips("EnemyNote", 8);

		FXManager fx = Add<FXManager>(Make("FXManager"));
		string[] pooled = { "enemyDestroyed", "shieldDestroyed", "PowerUpParticles", "BulletDustParticles" };
		// Every public ParticleSystem field of FXManager gets a system named after the field; only
		// the four names in pooled become templates.
		foreach (var f in typeof(FXManager).GetFields().Where(f => f.FieldType == typeof(ParticleSystem))) {
			f.SetValue(fx, Particles(f.Name, pooled.Contains(f.Name)));
		}
		// The explosion template is a sprite with a fader, a 0.5 sphere and an AoEField in
		// explosion mode.
		GameObject explosion = Make("Explosion");
		Add<SpriteRenderer>(explosion);
		Add<FadeObjectComponent>(explosion);
		Sphere(explosion, 0.5f);
		Add<AoEField>(explosion).aoeEffect = AoEField.aoeEffects.explosion;
		fx.explosionPrefab = Prefab(explosion);
		fx.rhombus = Art("rhombus");
	}

	/// <summary>
	/// No cell is placed here: Grid gets its size and the cell template, and Show and OverMind both
	/// wait until width * height cells exist.
	/// </summary>
	static void MakeGrid(int width, int height) {
		GameObject cell = Make("Cell");
		cell.layer = Layer("Grid");
		Add<MeshRenderer>(cell);
		Box(cell, new Vector3(0.9f, 0.9f, 0.1f));
		Add<FadeObjectComponent>(cell);
		Add<SpriteRenderer>(Make("activationRing", cell.transform));
		GameObject marker = Make("PathMarker");
		Add<MeshRenderer>(marker);
		Cell script = Add<Cell>(cell);
		script.pathMarkerPrefab = Prefab(marker);
		// Over one unit of time, cellAnimation runs from 1 to 3 and ringAnimation from 0 to 1.5.
		script.cellAnimation = Curve(1, 3);
		script.ringAnimation = Curve(0, 1.5f);

		Grid grid = Add<Grid>(Make("Grid"));
		grid.width = width;
		grid.height = height;
		grid.cellPrefab = Prefab(cell);
		grid.leftBlackPanel = Make("LeftBlackPanel");
		grid.rightBlackPanel = Make("RightBlackPanel");
	}

	/// <summary>
	/// The ship gets four visual states and a shield child; Mark reads the player's renderer to
	/// decide whether to draw P.
	/// </summary>
	static void MakePlayer() {
		GameObject go = Body("Player", null, "Player", "Player");
		GameObject shield = Make("shield", go.transform);
		Add<SpriteRenderer>(shield);
		Add<SparkleComponent>(shield);
		Player player = Add<Player>(go);
		player.visualState = Arts("ship", 4);
		player.shield = shield;
	}

	/// <summary>
	/// The Splash camera has no CameraScript, and of the three child transforms only logoB gets a
	/// renderer.
	/// </summary>
	static void Splash() {
		MakeCamera(false);
		GameObject go = Make("SplashScreen");
		SplashScreen splash = Add<SplashScreen>(go);
		Add<AudioSource>(go).clip = new AudioClip("SplashSound", 1);
		splash.logoA = Make("logoA", go.transform).transform;
		splash.logoB = Make("logoB", go.transform).transform;
		Add<MeshRenderer>(splash.logoB.gameObject);
		splash.pulse = Make("pulse", go.transform).transform;
		splash.curve = Curve();
	}

	static void Loading() {
		Add<LoadGame>(Make("LoadGame"));
	}

	static void MainMenu() {
		Transform camera = MakeCamera(true);
		// TitleManager's object is made first so it can be given to slideToPlay; its TitleManager
		// component is added later, once the letter template exists.
		GameObject title = Make("TitleManager");
		GameObject view = Make("Main");
		ViewMainMenu main = Add<ViewMainMenu>(view);
		main.highscore = Text("Highscore", view.transform, 0, 2.4f);
		main.slideToPlay = title;
		Button<MainMenuButtons>("Play", view.transform, -0.7f, -2.2f).chosenAction = MainMenuButtons.actions.Engage;
		Button<MainMenuButtons>("Records", view.transform, 0.7f, -2.2f).chosenAction = MainMenuButtons.actions.OnlineRecords;
		Menu(camera, view);
		MakeGrid(7, 5);
		MakePlayer();

		// A Letter holds the title enemy body and a text child whose renderer starts hidden.
		// TitleManager writes one character into each copy, Mark prints '?' while the text stays
		// hidden, and Show skips it because its parent is named Letter.
		GameObject letter = Make("Letter");
		GameObject body = Body("titleEnemy", letter.transform, "Enemy", "Targets");
		TitleEnemy titleEnemy = Add<TitleEnemy>(body);
		titleEnemy.visualState = new Sprite[0];
		titleEnemy.growCurve = Curve();
		Text("text", letter.transform, 0, 0).renderer.enabled = false;
		Add<TitleManager>(title).titleEnemyPrefab = Prefab(letter);

		Effects();
		GameObject fader = Make("ScreenFader", camera, 0, 0, 1);
		Add<MeshRenderer>(fader);
		Add<FadeObjectComponent>(fader);
		Add<ScreenFader>(fader).fadeOnStart = true;
		MakeVeil(camera);
	}

	/// <summary>
	/// Bullet templates use a 0.15 sphere, half the radius of a Body.
	/// </summary>
	static GameObject MakeBullet(string name, Bullet.modes mode) {
		GameObject go = Make(name);
		Add<SpriteRenderer>(go);
		Sphere(go, 0.15f);
		Add<Bullet>(go).mode = mode;
		return Prefab(go);
	}

	// A container with the enemy (tag Enemy) and its shield; every child of a container has a collider.
	static T MakeEnemy<T>(string name, string shield, out GameObject container) where T : Enemy {
		container = Make(name);
		GameObject body = Body("enemy", container.transform, "Enemy", "Targets");
		if (shield != null) {
			GameObject wall = Make(shield, container.transform);
			wall.tag = "Wall";
			wall.layer = Layer("Targets");
			// The wall is a thin box whose centre sits 0.45 to the +x side, at the edge of a 0.9
			// cell.
			Box(wall, new Vector3(0.1f, 0.9f, 0.5f), new Vector3(0.45f, 0, 0));
			if (shield == "Shield") {
				Add<Shield>(wall);
			} else {
				Add<RotatingShield>(wall);
			}
		}
		T enemy = Add<T>(body);
		// Five sprites per enemy kind, such as Basic0 to Basic4.
		enemy.visualState = Arts(name, 5);
		return enemy;
	}

	/// <summary>
	/// MakeEnemy returns the script on the body, but the container is what becomes the OverMind
	/// template, so each Instantiate copies the enemy together with its shield.
	/// </summary>
	static void Game() {
		Transform camera = MakeCamera(true);
		MakeGrid(5, 5);
		MakePlayer();

		OverMind overMind = Add<OverMind>(Make("OverMind"));
		GameObject container;
		MakeEnemy<Basic>("Basic", null, out container);
		overMind.basicPrefab = Prefab(container);
		MakeEnemy<BasicPew>("BasicPew", "Shield", out container).laserPrefab = MakeBullet("Laser", Bullet.modes.laser);
		overMind.basicPewPrefab = Prefab(container);
		MakeEnemy<RocketLauncher>("RocketLauncher", "Shield", out container).rocketPrefab = MakeBullet("Rocket", Bullet.modes.rocket);
		overMind.rocketLauncherPrefab = Prefab(container);
		GameObject plane = Make("AoEPlane");
		Add<MeshRenderer>(plane);
		Box(plane, new Vector3(1, 1, 0.2f));
		Add<AoEField>(plane).aoeEffect = AoEField.aoeEffects.damage;
		MakeEnemy<AoEDamage>("AoEDamage", "RotatingShield", out container).AoEPlanePrefab = Prefab(plane);
		overMind.aoeDamagePrefab = Prefab(container);
		LineBarrier barrier = MakeEnemy<LineBarrier>("LineBarrier", null, out container);
		// The laser and sparks hang from the enemy body, not the container.
		barrier.laser = Make("laser", barrier.transform);
		Add<MeshRenderer>(barrier.laser);
		Add<ParticleSystem>(Make("sparks", barrier.transform));
		overMind.lineBarrierPrefab = Prefab(container);

		GameObject powerUp = Body("PowerUp", null, "PowerUp", "Targets");
		GameObject timer = Make("timer", powerUp.transform);
		PowerUp script = Add<PowerUp>(powerUp);
		script.visualState = new Sprite[0];
		script.timer = Add<MeshRenderer>(timer);
		script.MultiplierTexture = Art("multiplier");
		script.ShieldTexture = Art("shield");
		script.BombTexture = Art("bomb");
		script.HealTexture = Art("heal");
		script.ExtenderTexture = Art("energy");
		overMind.powerUpPrefab = Prefab(powerUp);

		Effects();
		GameManager manager = Add<GameManager>(Make("GameManager"));
		GameObject indicator = Make("ScoreIndicator", camera, 0, 2.2f, 5);
		Add<MeshRenderer>(indicator);
		manager.ScoreIndicator = indicator.transform;
		manager.fullScoreTexture = new Texture2D();
		manager.scoreBrokenParticles = Particles("scoreBrokenParticles", false);

		GameObject console = Make("Console", camera, 0, 0, 0);
		Console log = Add<Console>(console);
		Add<AudioSource>(console);
		SetClips(log);
		log.EndingSentences = Clips("EndingSentence", 4);
		log.transition = Curve();
		// Five entry lines step down by 0.25 from y 1.8: 1.8, 1.55, 1.3, 1.05 and 0.8.
		log.entries = Enumerable.Range(0, 5).Select(i => Text("entry" + i, console.transform, -1.5f, 1.8f - i * 0.25f).transform).ToArray();

		GameObject highlight = Make("HighlightBg", null, 0, 0, 1);
		// The highlight mesh gets four vertices, all at the origin.
		Add<MeshFilter>(highlight).mesh = new Mesh { vertices = new Vector3[4] };
		Add<MeshRenderer>(highlight);
		Add<HighlightBg>(highlight);

		DecorationLines lines = Add<DecorationLines>(Make("DecorationLines", camera));
		// Each decoration line is a fading mesh at z 5 under DecorationLines, one per array.
		Func<string, Transform> line = n => {
			GameObject go = Make(n, lines.transform, 0, 0, 5);
			Add<MeshRenderer>(go);
			Add<FadeObjectComponent>(go);
			return go.transform;
		};
		lines.PadLines = new[] { line("PadLine") };
		lines.LeftLines = new[] { line("LeftLine") };
		lines.RightLines = new[] { line("RightLine") };
		lines.animation = Curve();

		MakeVeil(camera);
		Add<Interstitials>(Make("Interstitials"));

		GameObject hud = Make("HUD");
		Add<View>(hud);
		Button<GameViewButtons>("Pause", hud.transform, -1.2f, 2.6f).chosenAction = GameViewButtons.actions.Pause;
		Button<GameViewButtons>("Restart", hud.transform, 0, 2.6f).chosenAction = GameViewButtons.actions.Retry;
		Button<GameViewButtons>("Quit", hud.transform, 1.2f, 2.6f).chosenAction = GameViewButtons.actions.Quit;
		GameObject pause = Make("PauseView");
		Add<View>(pause);
		Button<PauseMenuButtons>("Resume", pause.transform, -1.2f, -2.2f).chosenAction = PauseMenuButtons.actions.Resume;
		// Two objects are named Retry, in PauseView and GameOverView; Click only looks at active
		// ones, so the view on show decides which is pressed.
		Button<PauseMenuButtons>("Retry", pause.transform, 0, -2.2f).chosenAction = PauseMenuButtons.actions.Retry;
		Button<PauseMenuButtons>("Exit", pause.transform, 1.2f, -2.2f).chosenAction = PauseMenuButtons.actions.Exit;
		GameObject over = Make("GameOverView");
		ViewGameOver gameOver = Add<ViewGameOver>(over);
		EndingMenuButtons retry = Button<EndingMenuButtons>("Retry", over.transform, -1.2f, -2.6f);
		retry.chosenAction = EndingMenuButtons.actions.Retry;
		gameOver.retryButton = retry.gameObject;
		Button<EndingMenuButtons>("Tweet", over.transform, 0, -2.6f).chosenAction = EndingMenuButtons.actions.Tweet;
		// The game-over view's way back uses a MainMenuButtons action, and both it and Retry are
		// handed to ViewGameOver as plain objects.
		MainMenuButtons back = Button<MainMenuButtons>("Main menu", over.transform, 1.2f, -2.6f);
		back.chosenAction = MainMenuButtons.actions.BackToMainMenu;
		gameOver.mainMenuButton = back.gameObject;
		Menu(camera, hud, pause, over);
	}

	static void OnlineScores() {
		Transform camera = MakeCamera(false);
		GameObject board = Make("Leaderboard");
		Add<ViewLeaderboards>(board);
		Button<HighscoreButtons>("Back", board.transform, 0, -2.4f).chosenAction = HighscoreButtons.actions.BackToMainMenu;
		GameObject submit = Make("SubmitView");
		Add<View>(submit);
		Button<HighscoreButtons>("Submit", submit.transform, -0.7f, -2.2f).chosenAction = HighscoreButtons.actions.SubmitHighscore;
		Button<HighscoreButtons>("Nickname", submit.transform, 0.7f, -2.2f).chosenAction = HighscoreButtons.actions.ChangeNickname;
		Menu(camera, board, submit);

		HighscoreTable table = Add<HighscoreTable>(Make("HighscoreTable"));
		table.table = Text("Table", board.transform, 0, 1);
		table.inputTextMesh = Text("NicknameInput", submit.transform, 0, 0.5f);
		table.highscoreTextMesh = Text("NewHighscore", submit.transform, 0, 0);
		// Each setting comes from its environment variable, else from the local default given
		// here.
		table.serverURL = Setting("LEADERBOARD_URL", "http://127.0.0.1:8642");
		table.secretString = Setting("LEADERBOARD_SECRET", "local-leaderboard-secret");
		table.gameId = Setting("LEADERBOARD_GAME", "grid-arcade");
		MakeVeil(camera);
	}

	/// <summary>
	/// Only an unset variable falls back; one that is set but empty is returned as the empty
	/// string.
	/// </summary>
	static string Setting(string name, string fallback) {
		return Environment.GetEnvironmentVariable(name) ?? fallback;
	}
}
