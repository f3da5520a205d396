/*
 * Registers a single spawn point, forces its height to staticAltitude, and looks one up by
 * GameObject name if none has registered yet.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour {

    public float staticAltitude = 1.8f;

    protected static SpawnPoint _current = null;

    public static SpawnPoint current {
        get {
            if(_current == null) {
                var gm = GameObject.Find("SpawnPoint");
                if(gm != null)
                    _current = gm.GetComponent<SpawnPoint>();
            }
            return _current;
        }
    }

    void Awake() {
        _current = this;

        var v3 = transform.position;
        v3.y = staticAltitude;
        transform.position = v3;
    }

    void OnDestroy() {
        if(_current == this) {
            // Clears the handle only when it belongs to this object, so another registered spawn
            // point stays in place.
            _current = null;
        }
    }
}
