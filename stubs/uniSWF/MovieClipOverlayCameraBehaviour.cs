// Stand-in for uniSWF (pumpkin.display): the overlay camera that holds the stage and plays its clips.
using UnityEngine;

namespace pumpkin.display
{
	public class MovieClipOverlayCameraBehaviour : MonoBehaviour
	{
		public static string overlayCameraName = "UICamera";

		private static MovieClipOverlayCameraBehaviour current;

		public Stage stage = new Stage();

		public static MovieClipOverlayCameraBehaviour instance
		{
			get
			{
				if (current == null)
				{
					GameObject go = new GameObject(overlayCameraName);
					DontDestroyOnLoad(go);
					current = go.AddComponent<MovieClipOverlayCameraBehaviour>();
				}
				return current;
			}
		}

		private void Awake()
		{
			current = this;
		}

		private void Update()
		{
			stage.Advance(Time.deltaTime);
		}
	}
}
