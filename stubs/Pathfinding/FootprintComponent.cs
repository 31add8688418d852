// Replaces the path-finding package: marks its object as an obstacle on the level's grid (read by ObstacleGridComponent.Rasterize).
using UnityEngine;

public class FootprintComponent : MonoBehaviour
{
	void OnEnable()
	{
		ObstacleGridComponent.FootprintsChanged();
	}

	void OnDestroy()
	{
		ObstacleGridComponent.FootprintsChanged();
	}
}
