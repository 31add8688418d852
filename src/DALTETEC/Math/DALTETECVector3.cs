/*
 * A static shortcut returning Unity's Vector3.zero, the vector (0, 0, 0).
 */
using UnityEngine;

namespace DALTETEC.Math
{
	public static class DALTETECVector3
	{
		public static Vector3 zero { get { return Vector3.zero; } }
	}
}
