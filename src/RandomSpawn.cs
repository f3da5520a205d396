/*
 * Places the hero at a random horizontal point inside the room collider's world bounds on Awake,
 * keeping his height, and gives him a random rotation about the vertical axis.
 */
using UnityEngine;

public class RandomSpawn : MonoBehaviour {

    public TBE_3DCore.TBE_RoomProperties tbeRoom;
    public Hero hero;

    void Awake() {
        // Picks a random XZ point over the room collider's size, offset from its bounds' minimum.
        var rcb = tbeRoom.GetComponent<Collider>().bounds;
        var tbesize = rcb.size;
        var sz = new Vector2(tbesize.x, tbesize.z);
        var randomPoint = new Vector2(sz.x * Random.value, sz.y * Random.value);
        randomPoint += new Vector2(
                  rcb.min.x,
                  rcb.min.z);
        var oldPos = hero.gameObject.transform.position;
        oldPos.x = randomPoint.x;
        oldPos.z = randomPoint.y;
        hero.gameObject.transform.position = oldPos;

        hero.gameObject.transform.rotation = Quaternion.AngleAxis(Random.value *
        360f, Vector3.up);
    }

    void Start () {

    }

    void Update(){

    }
}
