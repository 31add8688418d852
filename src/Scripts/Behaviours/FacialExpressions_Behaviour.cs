/*
 * Swaps the face material on a child skinned mesh: OnChangeFace finds the child at the node_head
 * path, and FaceTypeToMaterial maps the requested expression to one of the three assigned
 * materials.
 */
using UnityEngine;

public class FacialExpressions_Behaviour : MonoBehaviour
{
	public enum FaceType { Normal = 0, Sad = 1, Angry = 2 }
	
	public string node_head;
	
	public Material face_normal;
	public Material face_sad;
	public Material face_angry;
	
	protected void OnChangeFace(FaceType face)
	{
		GameObject face_node = transform.Find(node_head).gameObject;
		
		SkinnedMeshRenderer face_node_skinned_mesh = face_node.GetComponent<SkinnedMeshRenderer>();
		face_node_skinned_mesh.sharedMaterial = FaceTypeToMaterial(face);
	}
	
	Material FaceTypeToMaterial(FaceType face) 
	{
		switch(face)
		{
			case FaceType.Normal:
				return face_normal;
			case FaceType.Sad:
				return face_sad;
			case FaceType.Angry:
				return face_angry;
		}
		
		// Reached only by values outside the enum, which fall back to the normal face.
		return face_normal;
	}
}
