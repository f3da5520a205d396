/*
 * Keeps the CanvasScaler's width-or-height match in step with the screen. OnResize runs at Start
 * and again whenever Update, which checks only every third frame, sees a new screen size.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In charge of managing the canvas component on the GUICamera/GUI gameobject.
/// </summary>
public class CanvasManager : MonoBehaviour
{

    public Canvas canvas;

    public GraphicRaycaster graphicRaycaster;

    public CanvasScaler scaler;

    void Awake()
    {


    }

    void Start()
    {
        OnResize();
    }

    int frames;

    /// <summary>
    /// These start at -1, so the first check in Update calls OnResize once more.
    /// </summary>
    int lastW = -1, lastH = -1;

    void Update()
    {
        if (frames % 3 == 0)
        {
            if (Screen.height != lastH || Screen.width != lastW)
            {
                OnResize();

                lastW = Screen.width;
                lastH = Screen.height;
                frames = 0;
            }
        }

        frames++;
    }

    void OnResize()
    {
        scaler.matchWidthOrHeight = Screen.width/Screen.height;

    }
}
