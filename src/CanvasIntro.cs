using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

/// <summary>
/// Properly fades in and out a sequence of images.
/// Simply add the images in the "images" property, and then call "StartAnimation" to begin.
/// </summary>
public class CanvasIntro : MonoBehaviour
{
    /// <summary>
    /// The images to fade in and out.
    /// </summary>
    public Image[] images;

    /// <summary>
    /// Time to fade in.
    /// </summary>
    public float fadeInTime;

    /// <summary>
    /// Time to fade out.
    /// </summary>
    public float fadeOutTime;

    /// <summary>
    /// Time to stay out of visibility.
    /// </summary>
    public float outTime;

    /// <summary>
    /// Time to stay on screen.
    /// </summary>
    public float stayTime;

    /// <summary>
    /// If true, the last image will also fade out. If false, it will stay on screen.
    /// </summary>
    public bool fadeOutLast;

    /// <summary>
    /// The event that is fired off at the end of the image sequence.
    /// </summary>
    public Action onComplete;

    /// <summary>
    /// The event thats is fired off on every image in the sequence.
    /// </summary>
    public Action<string> onChange;

    /// <summary>
    /// The checkpoint marked as completed once the sequence has ended.
    /// </summary>
    public CheckPoint endCheckpoint;

    /// <summary>
    /// Time to automatically call onComplete once the sequence has ended.
    /// </summary>
    public float timeToEnd = 1f;

    private GameController game;

    /// <summary>
    /// If true, the sequence can be skipped.
    /// </summary>
    private bool canSkip;

    /// <summary>
    /// If true, the sequence has ended. This flag exists to avoid multiple calls to onComplete.
    /// </summary>
    private bool done;

    void Start()
    {
        game = GameController.current;
    }

    /// <summary>
    /// Starts the animation sequence.
    /// </summary>
    public void StartAnimation()
    {
        // The coroutine is started before canSkip is set, so a tap can only skip from the next
        // Update onward.
        StartCoroutine(FadeInOut());
        canSkip = true;
    }

    void Update()
    {
        if (done)
        {
            return;
        }

        if (!canSkip)
        {
            return;
        }

        // Skipping stops FadeInOut mid-fade and hands over to Final, which resets the images
        // itself.
        if (game.input.justDid(InputActionName.DRAW) != null)
        {
            StopAllCoroutines();
            StartCoroutine(Final(true));
        }
    }

    IEnumerator FadeInOut()
    {
        // Real time is used so the sequence keeps running while Time.timeScale is zero.
        float time = Time.realtimeSinceStartup;

        for (int i = 0; i < images.Length; i++)
        {
            time = Time.realtimeSinceStartup;

            // The blank gap comes before each image, including the first, so the sequence always
            // starts with outTime of nothing shown.
            while (Time.realtimeSinceStartup - time < outTime)
            {
                yield return null;
            }

            Image logo = images[i];
            logo.gameObject.SetActive(true);

            Color cl = new Color(1, 1, 1, 0);
            cl.a = 0;
            logo.color = cl;

            time = Time.realtimeSinceStartup;

            while (Time.realtimeSinceStartup - time < fadeInTime)
            {
                float t = Time.realtimeSinceStartup - time;
                cl.a = (float)Easing.CubicEaseIn(t, 0, 1, fadeInTime);
                logo.color = cl;
                yield return null;
            }

            // The loop can exit with alpha just short of 1 on the last frame, so the image is left
            // fully opaque.
            cl.a = 1f;
            logo.color = cl;

            if (onChange != null)
            {
                onChange.Invoke(logo.name);
            }

            time = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - time < stayTime)
            {
                yield return null;
            }

            // Every image but the last fades out; the last one fades only when fadeOutLast is set.
            if (i < images.Length - 1 || (i >= images.Length - 1 && fadeOutLast))
            {
                time = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup - time < fadeOutTime)
                {
                    // Time runs backwards here, so the same ease-in curve drives alpha from 1 down
                    // to 0.
                    float t = fadeOutTime - (Time.realtimeSinceStartup - time);
                    cl.a = (float)Easing.CubicEaseIn(t, 0, 1, fadeOutTime);
                    logo.color = cl;
                    yield return null;
                }
                logo.color = cl;
                logo.gameObject.SetActive(false);
            }
        }

        // A negative timeToEnd skips the closing wait entirely; zero also waits no frames.
        if (timeToEnd >= 0)
        {
            time = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - time < timeToEnd)
            {
                yield return null;
            }
        }

        yield return StartCoroutine(Final());
        yield return null;
    }

    IEnumerator Final(bool skipped = false)
    {
        // The done flag makes Final run its checkpoint and onComplete at most once, even if skip
        // and normal end race.
        if (!done)
        {
            done = true;
            if (skipped)
            {
                
                foreach (Image logo in images)
                {
                    logo.gameObject.SetActive(false);
                }

                // This assumes images is not empty; an empty array throws here on skip.
                Image lastimage = images [images.Length - 1];

                // On skip, the last image is shown fully opaque when it would have stayed on
                // screen at the normal end.
                if(!fadeOutLast)
                {
                    lastimage.color = Color.white;
                    images [images.Length-1].gameObject.SetActive(true);
                }

                float time = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup - time < timeToEnd)
                {
                    yield return null;
                }

            }

            if (endCheckpoint != null)
            {
                endCheckpoint.OnCheckPointDone();
            }

            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        }
    }

}
