/*
 * Holds the coroutine list that CoroutineSequencer steps through in order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineSequence
{

    internal List<IEnumerator> ienumerators = new List<IEnumerator>();

}
