// Stand-in for Unity's AudioClip (the engine is not available here): a blank clip that is only a name and a length.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		// Host side: clips are made by the host, the asset bundles and WWW.
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}
}
