// Stand-in for Unity's Behaviour (the engine is not available here): enabling sends OnEnable/OnDisable.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool enabledSelf = true;

		public bool enabled
		{
			get { return enabledSelf; }
			set
			{
				if (enabledSelf == value)
					return;
				enabledSelf = value;
				if (!awoken || destroyed || go == null || !go.activeInHierarchy)
					return;
				if (value)
					Engine.Enable(this);
				else
					Engine.Disable(this);
			}
		}

		internal override bool isEnabled { get { return enabledSelf; } }
	}
}
