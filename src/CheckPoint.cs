/*
 * Marks a step as done. OnCheckPointDone can be called directly, or, while checkForComponentValue
 * is set, Update reads a public field of component by reflection and completes when it is true
 * (BOOLTRUE) or null (OBJNULL). Completion notifies the linked CheckPointEnd, then sends
 * OnCheckPointValidation to each registered object and clears the list, so a registration serves
 * only one completion. Every checkpoint is listed in masterList from Awake until OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

[System.Serializable]
public class CheckPoint : MonoBehaviour
{
    public enum CheckPointCheckType
    {
        BOOLTRUE, OBJNULL
    }

    public string checkPointName;


    public Component component;

    public bool checkForComponentValue;

    public CheckPointCheckType checkType;

    public string propertyName;

    [HideInInspector]
    public CheckPointEnd checkPointEnd;

    private FieldInfo propinfo;

    /// <summary>
    /// Set by Deactivate; if a receiver deactivates this checkpoint during completion, the
    /// remaining registered objects are not messaged.
    /// </summary>
    public bool breakCurrentCalls;

    List<GameObject> registeredObjects = new List<GameObject>();

    public static List<CheckPoint> masterList = new List<CheckPoint>();

    protected virtual void Awake()
    {
        if(propertyName != string.Empty)
        {
            // GetField finds fields, not properties; when none is found, polling is turned off.
            propinfo = component.GetType().GetField(propertyName);
            if(propinfo == null)
            {
                checkForComponentValue = false;
                Debug.Log("[CheckPoint] could not find property "+propertyName);
            }
        }
        else
        {
            checkForComponentValue = false;
        }

        masterList.Add(this);

    }

    void OnDestroy()
    {
        masterList.Remove(this);
        Deactivate();
    }

    public void Deactivate()
    {
        checkForComponentValue = false;
        breakCurrentCalls = true;
        registeredObjects.Clear();
        checkPointEnd = null;
    }

    // Use this for initialization
    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        if (!checkForComponentValue)
        {
            return;
        }
        if (component == null)
        {
            return;
        }

        if (propinfo == null)
        {
            return;
        }

        switch (checkType)
        {
            case CheckPointCheckType.BOOLTRUE:
                {
                    if ((bool)propinfo.GetValue(component))
                    {
                        OnCheckPointDone();
                    }
                }
                break;
            case CheckPointCheckType.OBJNULL:
                {
                    if (propinfo.GetValue(component) == null)
                    {
                        OnCheckPointDone();
                    }
                }
                break;
        }
    }

    public virtual void RegisterGameObject(GameObject go)
    {
        registeredObjects.Add(go);

    }

    public virtual void Reset()
    {
        checkForComponentValue = true;
    }

    public virtual void OnCheckPointDone()
    {
        breakCurrentCalls = false;
        // Polling stops here, so the checkpoint completes only once until Reset turns it back on.
        checkForComponentValue = false;


        if (checkPointEnd != null)
        {
            checkPointEnd.OnCheckPointValidation(this);
        }
        List<GameObject> buffer = new List<GameObject>(registeredObjects); // BUFFER TO AVOID ENUMERATION MODIFICATION

        foreach (GameObject g in buffer)
        {
            g.SendMessage("OnCheckPointValidation", this, SendMessageOptions.DontRequireReceiver);
            if (breakCurrentCalls)
            {
                break;
            }
        }

        buffer.Clear();
        // Objects registered by receivers during the loop are dropped here as well.
        registeredObjects.Clear();

    }
}
