using UnityEngine;

namespace Views.Ghosts
{
	public class GhostView:MonoBehaviour
	{
		public float OwnBoundarySizeX
		{
			get;
			private set;
		}
		
		// initialization was moved out of Awake, because Instantiate+SetParent -> Awake was too fast to do proper measurements.
		public void Initialize()
		{
			OwnBoundarySizeX = GetComponent<Renderer>().bounds.size.x;
		}
	}
}
