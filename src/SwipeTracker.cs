using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * Represents a swipe tracker.
 */


public class SwipeTracker {
    public IEnumerator coroutine;
}


// for single finger track system
public class SingleSwipeTracker : SwipeTracker {
    public int fingerID;
}

// for two finger track system
public class TWoSwipeTracker : SwipeTracker {
    public int finger1ID;
    public int finger2ID;
}
