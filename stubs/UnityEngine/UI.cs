// Stand-in for the Unity engine's UI widgets, written from the game's callers. It lets the
// scripts run; nothing is drawn.
namespace UnityEngine.UI
{
	public class Toggle : Behaviour
	{
		public bool isOn;
	}

	public class Image : Behaviour
	{
		public Color color = new Color(1, 1, 1);
	}

	public class Text : Behaviour
	{
		public string text = "";
	}
}
