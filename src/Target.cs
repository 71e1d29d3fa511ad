/*
 * Base for targets placed on grid cells that react to column activations. Initialize parents the
 * target to its cell and runs Generate. After the scale-in, Configure subscribes to column events
 * and enables the collider. Each activation of its column advances the sprite and the cell's
 * warning rings, and going past maxActivations raises onTargetNonSmashed and blows the target up.
 * OnDisable removes all subscriptions and resets the rings.
 */
using UnityEngine;
using System.Collections;

public class Target : GameEntity {
    public delegate void TargetNonSmashed (GameObject placedCell, TargetTypes t);
    public static event TargetNonSmashed onTargetNonSmashed;

    public delegate void TargetCancelled (GameObject placedCell, TargetTypes t);
    public static event TargetCancelled onTargetCancelled;

    protected GameObject placedCell;
    protected int[] gridPos;
    
    protected int placedRow;
    protected int maxActivations;
    protected int activatedTimes;
    protected bool exploding = false;
    protected Cell cellScript;
    
    public Sprite[] visualState;
    protected SpriteRenderer spriteRenderer;
    protected Animator animator;
    public Color myColor;

    public enum TargetTypes{
        unInit, PowerUp, Enemy
    }
    protected TargetTypes targetType = TargetTypes.unInit;

    protected override void Awake () {
        base.Awake();
        spriteRenderer = transform.GetComponent<SpriteRenderer>();
        SetVisualState(0);
        // The collider stays off until Configure, so the target cannot be hit while it scales in.
        collider.enabled = false;

        animator = GetComponent<Animator>();
    }

    protected virtual void Configure () {
        OverMind.onActivateColumn += onActivateColumn;
        TitleManager.onActivateTitleColumn += onActivateColumn;
        collider.enabled = true;
    }

    protected virtual void OnEnable () {
        GameManager.onGameOver += onGameOver;
    }

    /// <summary>
    /// Removing a handler that was never added does nothing in C#, so this also works for targets
    /// disabled before Configure ran; cellScript must already be set by Initialize.
    /// </summary>
    protected virtual void OnDisable(){
        OverMind.onActivateColumn -= onActivateColumn;
        TitleManager.onActivateTitleColumn -= onActivateColumn;
        GameManager.onGameOver -= onGameOver;
        cellScript.setWarningRings(0);
    }

    public virtual void Initialize (GameObject cell, int[] gridp, int maxActivations, Cell cellScript) {
        placedCell = cell;
        gridPos = gridp;
        myTransform.parent = cell.transform;
        this.cellScript = cellScript;
        this.maxActivations = maxActivations;
        StartCoroutine(Generate());
    }

    protected void onGameOver () {
        StartCoroutine(BlowUp());
    }

    protected virtual void onActivateColumn (int column) {
        // gridPos[0] is the column index. With maxActivations 2, the first and second activations
        // only advance the state; the third makes activatedTimes 3 and destroys the target.
        if(column == gridPos[0] && !exploding){
            activatedTimes++;
            SetVisualState(activatedTimes);
            cellScript.setWarningRings(activatedTimes);

            if(activatedTimes > maxActivations){
                DestroyAndFreeCell();
            }
        }
    }

    private void SetVisualState (int state) {
        // Callers pass activatedTimes, so the guard checks the same index that is read. With three
        // sprites, a state of 3 or more leaves the last sprite showing.
        if(visualState.Length > 0 && state < visualState.Length){
            spriteRenderer.sprite = visualState[activatedTimes];
        }
    }

    protected void DestroyAndFreeCell () {
        // The exploding flag makes this run once, so the event fires a single time even if more
        // activations arrive.
        if(!exploding){
            exploding = true;
            collider.enabled = false;

            onTargetNonSmashed(placedCell, targetType);
            StartCoroutine(BlowUp());
            cellScript.setWarningRings(-1);
        }
    }

    protected override bool CheckIfCellIsFree () {
        if(Player.Instance.IsInWaypoints(placedCell)){
            onTargetCancelled(placedCell, targetType);
            Destroy(gameObject);
            return false;
        }//Si en estos momentos es un waypoint el player, entonces mejor no generar destello

        return true;
    }

    protected IEnumerator Generate () {
        myTransform.position = placedCell.transform.position;
        yield return StartCoroutine(LinearScale());
        // When completed is false after the scale-in, Configure is skipped, which leaves the
        // collider off and the target with no column subscriptions.
        if(completed){
            Configure();
        }
    }

    protected virtual void Message_Smashed () {
        Debug.Log("Message_Smashed Method undefined");
    }
}
