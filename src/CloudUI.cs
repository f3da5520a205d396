/*
 * Scrolls the texture offsets of two cloud layers along a slowly rotating direction, fades both
 * layers in at start, and offers red and white flashes. Awake stores the layers' starting colours,
 * and the fade-in and the red flash restore them, so those colours must be set before Awake runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CloudUI : MonoBehaviour
{
	private Color frame1W = new Color(1f, 1f, 1f, 0.5f);

	private Color frame2W = new Color(1f, 1f, 1f, 0.33f);

	private Color frame3W = new Color(1f, 1f, 1f, 0f);

	public RawImage cloud1;

	public RawImage cloud2;

	public RawImage FlatColor;

	public Vector2 textureOffset1 = Vector2.zero;

	public Vector2 textureOffset2 = Vector2.zero;

	public float fadeInTime = 3f;

	public float xStartSpeedTex1 = 0.003985f;

	public float yStartSpeedTex1 = 0.003589f;

	public float xStartSpeedTex2 = 0.00734f;

	public float yStartSpeedTex2 = 0.007589f;

	public float timeScale = 0.00038f;

	public float xSpeedMul;

	public float ySpeedMul;

	private float time;

	private float colorTime;

	private Color color1;

	private Color color2;

	private void Awake()
	{
		this.color1 = this.cloud1.color;
		this.color2 = this.cloud2.color;
		this.cloud1.color = this.cloud1.color;
		// Random starting offsets and a random phase in [-2π, 2π] keep instances from scrolling
		// alike, and calling Update here applies the offsets before the first frame.
		this.textureOffset1 = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
		this.textureOffset2 = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
		this.time = (UnityEngine.Random.value - 0.5f) * Mathf.PI * 4f;
		this.Update();
	}

	private IEnumerator Start()
	{
		float startTime = Time.time;
		Color fadeInColor1 = new Color(this.color1.r, this.color1.g, this.color1.b, 0f);
		Color fadeInColor2 = new Color(this.color2.r, this.color2.g, this.color2.b, 0f);
		// Alpha rises linearly from 0 to each layer's stored alpha, so with fadeInTime 3 it is
		// half at 1.5 s; the exact stored colours are set after the loop ends.
		while (Time.time - startTime <= this.fadeInTime)
		{
			float t = (Time.time - startTime) / this.fadeInTime;
			fadeInColor1.a = Mathf.Lerp(0f, this.color1.a, t);
			fadeInColor2.a = Mathf.Lerp(0f, this.color2.a, t);
			this.cloud1.color = fadeInColor1;
			this.cloud2.color = fadeInColor2;
			yield return null;
		}
		this.cloud1.color = this.color1;
		this.cloud2.color = this.color2;
		yield break;
	}

	public void FlashRed()
	{
		base.StartCoroutine(this.FlashR(0.1f));
	}

	public void FlashWhite()
	{
		base.StartCoroutine(this.FlashW());
	}

	/// <summary>
	/// Steps the flat overlay through white at alpha 0.5, then 0.33, then 0 on consecutive frames.
	/// </summary>
	private IEnumerator FlashW()
	{
		this.FlatColor.color = this.frame1W;
		yield return null;
		this.FlatColor.color = this.frame2W;
		yield return null;
		this.FlatColor.color = this.frame3W;
		yield break;
	}

	private IEnumerator FlashR(float duration = 0.1f)
	{
		Color col = new Color(this.color1.r, this.color1.r, this.color1.b, this.color1.a);
		col.b = (col.g = 0f);
		this.cloud1.color = col;
		this.cloud2.color = col;
		// Real time keeps the flash at duration seconds even when Time.timeScale is slowed or
		// zero, while green and blue climb from 0 to 1 to fade the red tint to white.
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < duration)
		{
			float t = (Time.realtimeSinceStartup - startTime) / duration;
			col.b = (col.g = Mathf.Lerp(0f, 1f, t));
			this.cloud1.color = col;
			this.cloud2.color = col;
			yield return null;
		}
		this.cloud1.color = (this.cloud2.color = this.color1);
		yield return null;
		yield break;
	}

	private void Update()
	{
		// Offsets move along the direction computed on the previous frame, and the second layer's
		// speeds are nearly twice the first's.
		this.textureOffset1.x += this.xSpeedMul * this.xStartSpeedTex1 * Time.deltaTime;
		this.textureOffset1.y += this.ySpeedMul * this.yStartSpeedTex1 * Time.deltaTime;
		this.textureOffset2.x += this.xSpeedMul * this.xStartSpeedTex2 * Time.deltaTime;
		this.textureOffset2.y += this.ySpeedMul * this.yStartSpeedTex2 * Time.deltaTime;
		this.time += Time.deltaTime * this.timeScale;
		this.xSpeedMul = Mathf.Cos(this.time);
		this.ySpeedMul = Mathf.Sin(this.time);
		// C# % keeps the sign, so each offset stays within (-1, 1) and negative drift stays
		// negative.
		this.textureOffset1.x = this.textureOffset1.x % 1f;
		this.textureOffset1.y = this.textureOffset1.y % 1f;
		this.textureOffset2.x = this.textureOffset2.x % 1f;
		this.textureOffset2.y = this.textureOffset2.y % 1f;
		this.cloud1.material.SetTextureOffset("_MainTex", this.textureOffset1);
		this.cloud2.material.SetTextureOffset("_MainTex", this.textureOffset2);
	}
}
