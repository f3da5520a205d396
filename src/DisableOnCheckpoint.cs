/*
 * Registers its object with a checkpoint at start, and activates that object whenever a checkpoint
 * validation reaches it.
 */
using UnityEngine;

[System.Serializable]
public class DisableOnCheckpoint : MonoBehaviour
{
    public CheckPoint checkpoint;

    // Use this for initialization
    void Start()
    {
        if (checkpoint != null)
        {
            checkpoint.RegisterGameObject(gameObject);
        }
    }

    void OnCheckPointValidation(CheckPoint chk)
    {
        gameObject.SetActive(true);
    }
}
