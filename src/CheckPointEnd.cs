/*
 * Counts completions from the checkpoints that name it as their end, linked in Start, and sends
 * OnCheckPointEnd to its own object once the count reaches the array length.
 */
using UnityEngine;

public class CheckPointEnd : MonoBehaviour
{

    public CheckPoint[] checkpoints;

    private int counter;

    private bool triggered;

    void Start()
    {
        foreach (CheckPoint c in checkpoints)
        {
            if (c != null)
            {
                c.checkPointEnd = this;
            }
        }
    }

    public void OnCheckPointValidation(CheckPoint checkpoint)
    {
        Debug.Log(checkpoint.ToString() + " is done. ");
        // Counts calls, so one checkpoint completing twice counts twice.
        counter++;

        if (!triggered && counter >= checkpoints.Length)
        {
            this.gameObject.SendMessage("OnCheckPointEnd", null, SendMessageOptions.DontRequireReceiver);
            triggered = true;
        }
    }

}
