/*
 * An enemy whose action fires a single reusable homing rocket. It spawns the rocket prefab once,
 * and each Action re-aims the rocket at the player from the launcher's position. The rocket is
 * destroyed along with the launcher.
 */
using UnityEngine;

public class RocketLauncher : Enemy {
    public GameObject rocketPrefab;
    private GameObject rocket;

    protected override void Awake(){
        base.Awake();
        points = 20;
        action = Actions.homingMissile;
    }

    protected override void Configure () {
        base.Configure();
    }

    protected override void Action () {
        if(rocket == null){
            rocket = Instantiate(rocketPrefab) as GameObject;
        }//end if

        if(exploding) return;

        rocket.SendMessage("Message_SetTarget", Player.Instance.transform);
        rocket.transform.position = transform.position;
        
        ActionDone();
    }

    void OnDestroy () {
        if(rocket != null){
            Destroy(rocket);
        }
    }
}
