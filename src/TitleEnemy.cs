/*
 * A title-screen variant of Target that turns into a letter. When its column activates, it counts
 * like the base, then RevealLetter shrinks its tile along growCurve, hides its renderer, shows the
 * TextMesh under its parent and grows that text, taking 0.25 seconds for each step. A Smashed
 * message disables its colliders and reports the position and the SetColor color through
 * onTitleEnemySmashed. BlowUp then shrinks the tile and the text together over 0.35 seconds before
 * destroying the object.
 */
using UnityEngine;
using System.Collections;

public class TitleEnemy : Target {
    public delegate void TitleEnemySmashed (Vector3 position, Color c);
    public static event TitleEnemySmashed onTitleEnemySmashed;

    public delegate void TitleEnemyActivated (Vector3 position);
    public static event TitleEnemyActivated onTitleEnemyActivated;

    public AnimationCurve growCurve;

    private TextMesh text;

    protected override void Awake () {
        base.Awake();
        // The text is looked up under the parent at Awake, so the object must already sit under a
        // parent that holds a TextMesh.
        text = transform.parent.gameObject.GetComponentInChildren<TextMesh>();
    }

    public override void Initialize (GameObject cell, int[] gridp, int maxActivations, Cell cellScript) {
        base.Initialize(cell, gridp, maxActivations, cellScript);
    }

    public void SetColor (Color c) {
        myColor = c;
    }

    protected override void OnEnable () {
        base.OnEnable();
    }

    protected override void OnDisable () {
        base.OnDisable();
    }

    protected virtual void Action () {
        exploding = false;
        StartCoroutine(RevealLetter());
    }

    IEnumerator RevealLetter () {
        onTitleEnemyActivated(transform.position);
        float tweenTime = 0.25f;
        float elapsedTime = 0.0f;
        Vector3 scale = transform.localScale;
        // The tile is scaled by one minus the curve value and the text by the curve value itself,
        // so with a curve from 0 to 1 the tile shrinks to nothing while the text grows to its
        // saved scale.
        while(elapsedTime < tweenTime){
            float t = growCurve.Evaluate(elapsedTime/tweenTime);
            transform.localScale = scale * (1.0f -t);
            
            elapsedTime += Time.deltaTime;
            yield return 0;
        }//end while

        renderer.enabled = false;
        text.renderer.enabled = true;

        elapsedTime = 0.0f;
        scale = text.transform.localScale;
        while(elapsedTime < tweenTime){
            float t = growCurve.Evaluate(elapsedTime/tweenTime);
            text.transform.localScale = scale * t;
            
            elapsedTime += Time.deltaTime;
            yield return 0;
        }//end while
    }

    protected override void onActivateColumn (int column) {
        if(column == gridPos[0] && !exploding){
            base.onActivateColumn(column);
            Action();
        }
    }

    protected override void Message_Smashed () {
        // The exploding guard keeps repeat messages from restarting BlowUp or raising the event
        // twice.
        if(exploding) return;

        collider.enabled = false;
        exploding = true;
        foreach(Transform child in myTransform){
            if(child.collider != null){
                child.collider.enabled = false;
            }
        }
        Debug.Log("Blow");
        StartCoroutine(BlowUp());
        onTitleEnemySmashed(transform.position, myColor);
    }

    protected void Explodes () {
        if(exploding) return;
        
        collider.enabled = false;
        exploding = true;
        foreach(Transform child in myTransform){child.collider.enabled = false;}
        StartCoroutine(BlowUp());
    }

    protected IEnumerator BlowUp () {
        float animationTime = 0.35f;
        float elapsedTime = 0.0f;

        while(elapsedTime < animationTime){
            // The curve is read backwards from 1 to 0, and the text copies the same scale each
            // frame.
            transform.localScale = Vector3.one * growCurve.Evaluate
                                        (1.0f - elapsedTime/animationTime);
            text.transform.localScale = transform.localScale; //This is the child not mytransform!
            
            elapsedTime += Time.deltaTime;
            yield return 0;
        }

        Destroy(myTransform.gameObject);
    }
}
