// Replaces the path-finding package: the level's grid of blocked cells (filled from the footprints) and its path planner.
using System.Collections.Generic;
using UnityEngine;

public class ObstacleGridComponent : MonoBehaviour
{
	// the grid lies on the ground plane: columns along x, rows along z, starting at m_origin (lowest x and z)
	public Vector3 m_origin = Vector3.zero;
	public int m_numCols = 40;
	public int m_numRows = 20;
	public float m_cellSize = 0.5f;
	// a footprint blocks the cells under its bounds grown by this much on every side
	public float m_margin = 0.3f;

	// stepping into a blocked cell costs this much more: a path crosses blocked cells only when it starts or ends among them
	protected const float BlockedCost = 1000f;

	protected bool[] blocked;
	// set by Rasterize and whenever a footprint comes or goes: the grid is rebuilt at the next path request
	// (a footprint destroyed this frame goes at the frame's end, and marks the grid again then)
	protected static bool dirty;

	protected static ObstacleGridComponent current;

	// the grid of the loaded level
	internal static ObstacleGridComponent Current
	{
		get
		{
			if (current == null)
				current = (ObstacleGridComponent)FindObjectOfType(typeof(ObstacleGridComponent));
			return current;
		}
	}

	public void Rasterize()
	{
		dirty = true;
	}

	internal static void FootprintsChanged()
	{
		dirty = true;
	}

	protected void Build()
	{
		dirty = false;
		blocked = new bool[m_numRows * m_numCols];
		foreach (FootprintComponent footprint in FindObjectsOfType(typeof(FootprintComponent)))
		{
			Bounds bounds = footprint.collider.bounds;
			Vector3 min = bounds.min, max = bounds.max;

			int c0 = Mathf.Max(ColumnOf(min.x - m_margin), 0);
			int c1 = Mathf.Min(ColumnOf(max.x + m_margin), m_numCols - 1);
			int r0 = Mathf.Max(RowOf(min.z - m_margin), 0);
			int r1 = Mathf.Min(RowOf(max.z + m_margin), m_numRows - 1);
			for (int r = r0; r <= r1; ++r)
				for (int c = c0; c <= c1; ++c)
					blocked[r * m_numCols + c] = true;
		}
	}

	// waypoints on the ground plane from 'from' (excluded) to 'to' (the last one), around the blocked cells
	internal List<Vector3> FindPath(Vector3 from, Vector3 to)
	{
		if (blocked == null || dirty)
			Build();
		from.y = 0;
		to.y = 0;

		int start = CellOf(from), goal = CellOf(to);
		int count = m_numRows * m_numCols;
		float[] cost = new float[count];
		int[] parent = new int[count];
		bool[] closed = new bool[count];
		for (int i = 0; i < count; ++i)
			cost[i] = float.MaxValue;

		// A* over the 8 neighbours of each cell
		PriorityQueue<int, float> open = new PriorityQueue<int, float>();
		cost[start] = 0;
		parent[start] = -1;
		open.Enqueue(start, Estimate(start, goal));
		while (open.Count > 0)
		{
			int cell = open.Dequeue();
			if (cell == goal)
				break;
			if (closed[cell])
				continue;
			closed[cell] = true;

			int r = cell / m_numCols, c = cell % m_numCols;
			for (int dr = -1; dr <= 1; ++dr)
			{
				for (int dc = -1; dc <= 1; ++dc)
				{
					int nr = r + dr, nc = c + dc;
					if ((dr == 0 && dc == 0) || nr < 0 || nc < 0 || nr >= m_numRows || nc >= m_numCols)
						continue;
					bool diagonal = dr != 0 && dc != 0;
					float step = diagonal ? 1.4142f : 1f;
					// no corner cutting: a diagonal step needs both side cells free
					if (blocked[nr * m_numCols + nc] || (diagonal && (blocked[r * m_numCols + nc] || blocked[nr * m_numCols + c])))
						step += BlockedCost;

					int next = nr * m_numCols + nc;
					if (cost[cell] + step < cost[next])
					{
						cost[next] = cost[cell] + step;
						parent[next] = cell;
						open.Enqueue(next, cost[next] + Estimate(next, goal));
					}
				}
			}
		}

		// the cells' centres between the two ends, then the ends themselves
		List<Vector3> points = new List<Vector3>();
		points.Add(to);
		for (int cell = parent[goal]; cell != start && cell >= 0; cell = parent[cell])
			points.Add(CellCentre(cell));
		if (goal != start)
			points.Add(from);
		points.Reverse();

		// straighten: from each point go on to the farthest one in clear sight
		List<Vector3> path = new List<Vector3>();
		int anchor = 0;
		while (anchor < points.Count - 1)
		{
			int next = points.Count - 1;
			while (next > anchor + 1 && !IsClear(points[anchor], points[next], start, goal))
				--next;
			path.Add(points[next]);
			anchor = next;
		}
		if (path.Count == 0)
			path.Add(to);
		return path;
	}

	protected bool IsClear(Vector3 a, Vector3 b, int start, int goal)
	{
		int samples = (int)((b - a).magnitude / (m_cellSize * 0.1f)) + 1;
		for (int i = 0; i <= samples; ++i)
		{
			Vector3 p = a + (b - a) * ((float)i / samples);
			int r = RowOf(p.z), c = ColumnOf(p.x);
			if (r < 0 || c < 0 || r >= m_numRows || c >= m_numCols)
				continue;
			int cell = r * m_numCols + c;
			if (blocked[cell] && cell != start && cell != goal)
				return false;
		}
		return true;
	}

	protected float Estimate(int a, int b)
	{
		int dr = Mathf.Abs(a / m_numCols - b / m_numCols);
		int dc = Mathf.Abs(a % m_numCols - b % m_numCols);
		return Mathf.Max(dr, dc) + 0.4142f * Mathf.Min(dr, dc);
	}

	protected int ColumnOf(float x)
	{
		return (int)System.Math.Floor((x - m_origin.x) / m_cellSize);
	}

	protected int RowOf(float z)
	{
		return (int)System.Math.Floor((z - m_origin.z) / m_cellSize);
	}

	// the cell under pos, or the nearest border cell when pos is off the grid
	protected int CellOf(Vector3 pos)
	{
		int r = Mathf.Clamp(RowOf(pos.z), 0, m_numRows - 1);
		int c = Mathf.Clamp(ColumnOf(pos.x), 0, m_numCols - 1);
		return r * m_numCols + c;
	}

	protected Vector3 CellCentre(int cell)
	{
		return new Vector3(m_origin.x + (cell % m_numCols + 0.5f) * m_cellSize, 0, m_origin.z + (cell / m_numCols + 0.5f) * m_cellSize);
	}
}
