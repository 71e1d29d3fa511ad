/*
 * A screen overlay reached through a lazily cached singleton. On Start it either fades or sets its
 * alpha to 0, and it can fade to opaque before loading another scene. FadeOutToScene stores the
 * scene name and schedules LoadScene after sceneOutFadeTime, the same duration passed to Fade.
 */
using UnityEngine;

public class Veil : FadeObjectComponent {
    
    public bool fadeOutOnStart;
    private string nextScene;
    public bool fadingOut;
    public float sceneOutFadeTime = 1.0f;
    private static Veil sInstance = null;

    public static Veil Instance {
        get {
            if(sInstance == null){
                sInstance = FindObjectOfType(typeof(Veil)) as Veil;
            }
            if(sInstance == null){
                Debug.Log("Veil no encontrado");
            }
            
            return sInstance;
        } 
    }

    void Start () {
        if(fadeOutOnStart){
            Fade(new float[]{1, 0, 0.5f});
        }else{
            SetAlpha(0);
        }

        renderer.enabled = true;
    }

    public void FadeOutToScene (string nextScene) {
        fadingOut = true;
        this.nextScene = nextScene;
        Fade(new float[]{0, 1, sceneOutFadeTime});
        Invoke("LoadScene", sceneOutFadeTime);
    }

    public void FadeOut () {
        Fade(new float[]{0, 1, sceneOutFadeTime});
    }

    int LoadScene () {
        // Forces full opacity before the load, in case the fade has not quite reached it.
        SendMessage("SetAlpha", 1);
        Application.LoadLevel(nextScene);
        return 0;
    }
}
