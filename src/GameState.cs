using UnityEngine;

/// <summary>
/// Base of the game states. GameController creates one by class name, hands it its objects with
/// init, then calls Initialize once, Update every frame and Destroy when it leaves the state.
/// </summary>
public class GameState : ScriptableObject {

	protected GameObject gameObject;
	protected InputController input;
	protected GameObject cameraObject;
	protected AudioSource audioSelf;
	protected GameController game;

	public void init(GameObject gameObject, InputController input, GameObject cameraObject, AudioSource audioSelf, GameController game)
	{
		this.gameObject = gameObject;
		this.input = input;
		this.cameraObject = cameraObject;
		this.audioSelf = audioSelf;
		this.game = game;
	}

	public virtual void Initialize()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void Destroy()
	{
	}
}
