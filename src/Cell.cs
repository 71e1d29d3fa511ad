/*
 * Runs one grid cell: it flashes when its column is activated, shows a path marker tinted by the
 * player's waypoints and remaining energy, plays warning rings and a shake, and animates its own
 * placement and game-over fade. Awake turns the component off, so Update and the event
 * subscriptions in OnEnable start only once a placement coroutine sets enabled back to true.
 * Update keeps easing the cell's emission toward currentColor, so any direct flash (active column,
 * white, red) fades back by itself. Bomb, player-spawn and game-over reactions are delayed 0.25 s
 * per unit of distance, which makes them ripple outward across the grid.
 */
using UnityEngine;
using System.Collections;

public class Cell : MonoBehaviour
{

    public delegate void CellPlaced(GameObject me);

    /// <summary>
    /// Raised with this cell's GameObject at the end of PlaceIn, FallToPlace and FallToPlaceOld,
    /// after the cell has been re-enabled.
    /// </summary>
    public static event CellPlaced onCellPlaced;

    public delegate void CellTouched(int row);

    /// <summary>
    /// Raised with the cell's row, gridPosition[1], from BombExplosion and Message_TouchCell.
    /// </summary>
    public static event CellTouched onCellTouched;
    public GameObject pathMarkerPrefab; //Referencia al marcador de camino
    public AnimationCurve cellAnimation;//Animacion de las celdas al aparecer
    public AnimationCurve ringAnimation;//Animación de los anillos de alerta

    private GameObject pathMarker; //path marker object
    private Renderer _pathMarkerRenderer; //(caché) renderer del path marker
    /// <summary>
    /// A route can pass through the same cell more than once, so this is a count and not a flag;
    /// the marker is hidden only when it drops to zero.
    /// </summary>
    private int timesMarked = 0; //Num de veces que este cell está marcado en la ruta actual
    /// <summary>
    /// Also the loop condition of UpdatePathMarkerColors: clearing it makes that coroutine leave
    /// its tracking loop and fade the marker out.
    /// </summary>
    private bool paintPathMarker = false;//Activa o desactiva el pintado del marcador de caminos

    private Color baseColor = new Color(0.3f, 0.3f, 0.3f, 1);
    private Color activeColor = new Color(1, 1, 1, 1);

    // colores para el marcador de caminos
    private Color pathReachableColor = new Color(0.5f, 0.5f, 0.5f, 1);
    private Color pathActiveColor = new Color(1, 1, 1, 1);
    /// <summary>
    /// Target colour that UpdatePathMarkerColors eases the marker toward; CheckPathStatus sets it.
    /// </summary>
    private Color pathStatusColor = Color.clear;
    /// <summary>
    /// Target colour that Update eases the cell's emission toward each frame.
    /// </summary>
    private Color currentColor;
    private bool columnActive = false;

    /// <summary>
    /// Only the value 3 has its own behaviour: it starts VibrateCell, which keeps shaking for as
    /// long as the level stays 3.
    /// </summary>
    private float warningLevel = 0;
    /// <summary>
    /// Spawn position with z flattened to 0; VibrateCell jitters around it and puts the cell back
    /// on it.
    /// </summary>
    private Vector3 initpos;

    //Grid position set on initialization
    public int[] gridPosition; //0: column, 1: row

    Transform activationRing;
    SpriteRenderer ringRenderer;

    void Awake()
    {
        // Parented to the cell so it follows the cell through the placement and vibration
        // animations.
        pathMarker = Instantiate(pathMarkerPrefab, transform.position, Quaternion.identity) as GameObject;
        pathMarker.transform.parent = transform;
        _pathMarkerRenderer = pathMarker.renderer;
        _pathMarkerRenderer.material.SetColor("_EmisColor", baseColor);
        _pathMarkerRenderer.enabled = false;

        initpos = new Vector3(transform.position.x, transform.position.y, 0);
        currentColor = baseColor;
        // Column and row are the truncated x and y of the spawn position; for example, a cell
        // spawned at (3.0, 5.0) gets column 3, row 5.
        gridPosition = new int[] { (int)initpos.x, (int)initpos.y };

        enabled = false;

        // Looks up a child named "activationRing"; ringRenderer and the ring hiding below depend
        // on that child being present.
        activationRing = transform.Find("activationRing");
        ringRenderer = activationRing.GetComponent<SpriteRenderer>();
        activationRing.renderer.enabled = false;
    }


	void OnEnable()
	{
		OverMind.onActivateColumn += onActivateColumn;
        PowerUp.onBombActivated += onBombActivated;
        
        Player.onNewWaypoint += onNewWaypoint;
        Player.onRemoveWaypoint += onRemoveWaypoint;
        Player.onPlayerMoves += onTraceFinished;
        Player.onPlayerGenerated += onPlayerGenerated;
		Player.onPlayerArrives += onTraceFinished;
        
		GameManager.onGameOver += onGameOver;

        OverMind.onGridCleared += HandleonGridCleared;
    }
	void OnDisable()
	{
		OverMind.onActivateColumn -= onActivateColumn;
        PowerUp.onBombActivated -= onBombActivated;

        Player.onNewWaypoint -= onNewWaypoint;
        Player.onRemoveWaypoint -= onRemoveWaypoint;
        Player.onPlayerMoves -= onTraceFinished;
        Player.onPlayerGenerated -= onPlayerGenerated;
		Player.onPlayerArrives -= onTraceFinished;
        
		GameManager.onGameOver -= onGameOver;
        
		OverMind.onGridCleared -= HandleonGridCleared;
    }
    /// <summary>
    /// Se activa cuando se cambia de columna. Si esta celda es la de la columna correcta, se ilumina
    /// </summary>
    /// <param name="column">número de la columna que se debe iluminar</param>
	void onActivateColumn(int column)
	{
        // Only the matching column gets activeColor; Update then lerps it back toward
        // currentColor, so the highlight shows as a brief flash.
        if(column==gridPosition[0])
        {
            gameObject.renderer.material.SetColor("_EmisColor", activeColor);
            columnActive = true;
        }
        else {
            columnActive = false;
            
        }
	}

    /// <summary>
    /// Shrinks the cell to 97% and, each frame while warningLevel is 3, offsets it from initpos by
    /// up to ±0.01 × 3 = ±0.03 units on x and y. Once the level changes, it restores the captured
    /// scale and initpos.
    /// </summary>
    IEnumerator VibrateCell()
    {
        Vector3 localScale = transform.localScale;
        transform.localScale = localScale*0.97f;
        while (warningLevel == 3)
        {
            transform.position = initpos+new Vector3(Random.Range(-0.01f, 0.01f), Random.Range(-0.01f, 0.01f), 0)*warningLevel;
            yield return 0;    
        }
        transform.localScale = localScale;
        transform.position = initpos;
        

    }
    /// <summary>
    /// Any level other than 0 plays one ring pulse, and level 3 also starts the shake. Setting the
    /// level to anything else is what ends a running shake.
    /// </summary>
    public void setWarningRings(int level) 
    {
        warningLevel = level;
        if (warningLevel == 3) 
        {
            StartCoroutine(VibrateCell());
        }
        if (level != 0)
        {
            StartCoroutine(GrowRing());
        }
    }

    /// <summary>
    /// A 0.5 s pulse whose scale follows ringAnimation. Alpha holds at 1 until 0.3 s, then falls at
    /// twice the normal rate: at 0.4 s it is 1 − 0.4 = 0.6, at 0.45 s it is 0.4. Multiplying
    /// Vector4.one by the alpha also dims RGB, not just the transparency.
    /// </summary>
    IEnumerator GrowRing()
    {
        float animationTime = 0.5f;
        float elapsedTime = 0f;
        float ringAlpha = 0;

        activationRing.renderer.enabled = true;

        while (elapsedTime < animationTime)
        {
            float t = ringAnimation.Evaluate(elapsedTime / animationTime);
            activationRing.localScale = Vector3.one * t;
            ringAlpha = (elapsedTime>0.3f)?Mathf.Lerp(1, 0, ( (elapsedTime-0.3f) / animationTime)*2):(1);
            ringRenderer.color = Vector4.one* ringAlpha;
            

            elapsedTime += Time.deltaTime;
            yield return 0;
        }

        activationRing.renderer.enabled = false;
        // Resets to opaque white so the next pulse starts from full alpha.
        ringRenderer.color = new Color(1, 1, 1, 1);
    }

    void Update()
    {
        Color c = renderer.material.GetColor("_EmisColor");
        // Moves 5 × deltaTime of the way each frame, an exponential ease with no fixed end time.
        renderer.material.SetColor("_EmisColor", Color.Lerp(c, currentColor, Time.deltaTime * 5));
    }


    void onNewWaypoint(GameObject cell, int energyLeft)
	{
        // Every cell receives every waypoint, so only the cell that was added reacts here.
        if (cell != this.gameObject) return;
        _pathMarkerRenderer.enabled = true;
        if (!paintPathMarker)
        {
            paintPathMarker = true;
            // The flag guards against starting a second colour coroutine while one is already
            // tracking.
            StartCoroutine(UpdatePathMarkerColors());
        }

        timesMarked++;
        // The distance to itself is 0 and timesMarked is now above 0, so this always picks the
        // active colour.
        CheckPathStatus(cell.transform.position, energyLeft);

	}
	
	void onRemoveWaypoint(GameObject removedCell, GameObject newLastCell, int energyLeft)
	{
        // Every cell runs this, but only the removed cell lowers its count; the status is then
        // recomputed against the route's new last cell.
        if (removedCell == this.gameObject) timesMarked--;

        if (timesMarked == 0)
        {
            paintPathMarker = false;
            _pathMarkerRenderer.enabled = false;
        }
        CheckPathStatus(newLastCell.transform.position, energyLeft);
	}
	
	void onTraceFinished(GameObject go)
	{
        // Used both when the player moves and when it arrives: it clears all route state and sets
        // the cell's target colour back to the base grey.
        currentColor = baseColor;
        paintPathMarker = false;
        _pathMarkerRenderer.enabled = false;
        timesMarked = 0;
	}

    void CheckPathStatus(Vector3 cell, int energyLeft)
    {
        // Manhattan distance rounded up. For example, a waypoint at (2,3) and a cell at (4,4) give
        // 2 + 1 = 3, so the cell counts as reachable when energyLeft is 3 or more.
        float distToWaypoint = Mathf.CeilToInt(Mathf.Abs(cell.x - transform.position.x) + Mathf.Abs(cell.y - transform.position.y));

        if (timesMarked > 0)
        {
            //este cell está en la tirada
            pathStatusColor = pathActiveColor * timesMarked;
        }
        else if (distToWaypoint <= energyLeft)
        {
            //este cell es asequible
            pathStatusColor = pathReachableColor;
        }
        else
        {
            //este cell es inasequible         
            pathStatusColor = baseColor;
        }
    }

    /// <summary>
    /// While the flag is set, the marker eases 10 × deltaTime per frame toward pathStatusColor.
    /// After the flag clears, it fades to the base colour over 0.25 s and then hides. If the flag
    /// is set again during that fade, this coroutine exits, because onNewWaypoint has already
    /// started a fresh one.
    /// </summary>
    IEnumerator UpdatePathMarkerColors()
    {
        while (paintPathMarker)
        {
            var current = _pathMarkerRenderer.material.GetColor("_EmisColor");
            _pathMarkerRenderer.material.SetColor("_EmisColor", Color.Lerp(current, pathStatusColor, Time.deltaTime * 10));
            yield return 0;
        }

        float elapsedTime = 0f;
        float tweenTime = 0.25f;

        while (elapsedTime < tweenTime)
        {
            if (paintPathMarker) yield break;
            var current = _pathMarkerRenderer.material.GetColor("_EmisColor");
            _pathMarkerRenderer.material.SetColor("_EmisColor", Color.Lerp(current, this.baseColor, elapsedTime / tweenTime));
            elapsedTime += Time.deltaTime;     
            yield return 0;
        }

        _pathMarkerRenderer.material.SetColor("_EmisColor", this.baseColor);
        _pathMarkerRenderer.enabled = false;

        paintPathMarker = false;

    }

    void onPlayerGenerated(GameObject go)
    {
        var dist = (go.transform.position - transform.position).magnitude*0.25f;
        // Delay of 0.25 s per unit of distance; a cell 4 units from the new player lights white
        // after 1 s.
        Invoke("PlayerGenerated", dist);
    }

    void HandleonGridCleared()
    {
        renderer.material.SetColor("_EmisColor",Color.white);
    }

    public void IlluminateCell()
    {
        renderer.material.SetColor("_EmisColor",Color.white);
    }

    void PlayerGenerated()
    {
        renderer.material.SetColor("_EmisColor",Color.white);
    }

    void onBombActivated(Vector3 pos)
    {
        var delay = (pos - transform.position).magnitude*0.25f;
        // Same distance delay as the player spawn, so the red flash spreads outward from the bomb
        // position.
        Invoke("BombExplosion", delay);
    }

    void BombExplosion()
    {
        // Reports the row before flashing red; Update then fades the red back to currentColor.
        onCellTouched(gridPosition[1]);
        renderer.material.SetColor("_EmisColor", Color.red);
    }

    /// <summary>
    /// The Message_ methods have no callers here and are reached by name through SendMessage.
    /// </summary>
    void Message_SetPosition(Vector3 position)
    {
        StartCoroutine(PlaceIn(position));
    }

    void Message_FallToPlace()
    {
        StartCoroutine(FallToPlace());
    }

    void Message_TouchCell()
    {
        onCellTouched(gridPosition[1]);
    }

    IEnumerator FallToPlaceOld()
    {
        // Stays on the FX layer while animating and moves to the Grid layer once it has landed.
        gameObject.layer = LayerMask.NameToLayer("FX");
        float animationTime = 1f;
        float elapsedTime = 0f;

        var endPosition = new Vector3(transform.position.x, transform.position.y, 0);

        Vector3[] route =
        {
            endPosition - Vector3.forward * 10,           
            endPosition
        };

        while (elapsedTime < animationTime)
        {
            FreeTweening.Interpolate(route, elapsedTime / animationTime);
            elapsedTime += Time.deltaTime;
            yield return 0;
        }

        transform.position = endPosition;
        enabled = true;
        gameObject.layer = LayerMask.NameToLayer("Grid");

        onCellPlaced(gameObject);
    }



    /// <summary>
    /// Fades the cell in over 0.25 s while its scale follows cellAnimation read backwards (1 − t)
    /// over 0.5 s. It then sets scale 1, re-enables the component, switches to the Grid layer and
    /// raises onCellPlaced.
    /// </summary>
    IEnumerator FallToPlace()
    {
        float elapsedTime = 0;

        float animationTime = 0.25f;

        //E inicial, alpha final, tiempo de fade
        float[] values = new float[3] { 0, 1, animationTime };
        // The array follows the Fade message order: start alpha 0, end alpha 1, duration 0.25 s.
        SendMessage("Fade", values);

        var position = transform.position;
        transform.position = new Vector3(position.x, position.y, 0);
        while (elapsedTime < animationTime*2)
        {
            var t = elapsedTime / (animationTime*2);
            transform.localScale = Vector3.one*cellAnimation.Evaluate(1-t);

            elapsedTime += Time.deltaTime;
            yield return 0;
        }

        transform.localScale = Vector3.one;
        enabled = true;
        gameObject.layer = LayerMask.NameToLayer("Grid");

        onCellPlaced(gameObject);
    }

    IEnumerator PlaceIn(Vector3 position)
    {
      
        // Starts one unit toward negative z from the target and slides in while scaling from 0 to
        // 1 over 0.5 s.
        var initialPosition = position - Vector3.forward;
        transform.position = initialPosition;

        float animationTime = 0.5f;
        float elapsedTime = 0f;

        while (elapsedTime < animationTime)
        {

            transform.position = Vector3.Lerp(initialPosition, position, elapsedTime / animationTime);
            transform.localScale = Vector3.one*elapsedTime/animationTime;
            elapsedTime+=Time.deltaTime;
            yield return 0;
        }
        transform.position = position;
        transform.localScale = Vector3.one;
        // Unlike FallToPlace, this path does not set the layer before raising onCellPlaced.
        enabled = true;
        onCellPlaced(gameObject);
    }


    void onGameOver()
    {
        StartCoroutine(FadeCell());
    }

    IEnumerator FadeCell()
    {
        // Delay of 0.25 s per unit of distance from the player, so the grid fades out in a ring
        // spreading from the player.
        var time = ((Player.Instance.transform.position -transform.position).magnitude)*0.25f;
        //E inicial, alpha final, tiempo de fade
        float[] values = new float[3] { 1, 0, 0.4f };
        yield return new WaitForSeconds(time);
        gameObject.SendMessage("Fade", values);

        yield return new WaitForSeconds(0.5f);
    }
}
