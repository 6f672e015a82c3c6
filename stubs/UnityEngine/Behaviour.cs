// Stands in for the Unity engine: Behaviour, a component that can be enabled and disabled.
using UnityEngine.Hosting;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_GameObject != null) Engine.Refresh(this);
			}
		}
	}
}
