/*
 * Registers its object with a checkpoint at start, and deactivates it when a checkpoint validation
 * arrives.
 */
using UnityEngine;

[System.Serializable]
public class EnableOnCheckpoint : MonoBehaviour
{
    public CheckPoint checkpoint;

    void Start()
    {
        if (checkpoint != null)
        {
            checkpoint.RegisterGameObject(gameObject);
        }
    }

    void OnCheckPointValidation(CheckPoint chk)
    {
        gameObject.SetActive(false);
    }
}
