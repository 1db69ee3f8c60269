using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dresses the pet: the meshes of the given clothes are combined into this object's
/// SkinnedMeshRenderer, one submesh and material per source renderer, and their bones are
/// swapped by name for the pet's own skeleton so the clothes follow the pet's animation.
/// </summary>
public class SkinnedMeshCopier : MonoBehaviour
{
	public GameObject[] clothes;

	public void SetClothes(GameObject[] clothesToSet)
	{
		clothes = clothesToSet;
		Refresh();
	}

	public void Refresh()
	{
		SkinnedMeshRenderer target = GetComponent<SkinnedMeshRenderer>();
		if (target == null)
			return;

		Dictionary<string, Transform> skeleton = GetSkeleton(target);
		List<CombineInstance> meshes = new List<CombineInstance>();
		List<Material> materials = new List<Material>();
		List<Transform> bones = new List<Transform>();

		if (clothes != null)
		{
			foreach (GameObject part in clothes)
			{
				if (part == null)
					continue;
				foreach (SkinnedMeshRenderer source in part.GetComponentsInChildren<SkinnedMeshRenderer>(true))
				{
					if (source.sharedMesh == null)
						continue;
					CombineInstance instance = new CombineInstance();
					instance.mesh = source.sharedMesh;
					instance.transform = Matrix4x4.identity;
					meshes.Add(instance);
					materials.AddRange(source.sharedMaterials);
					// A bone the pet lacks keeps the clothes' own bone.
					foreach (Transform bone in source.bones)
					{
						Transform own;
						bones.Add(bone != null && skeleton.TryGetValue(bone.name, out own) ? own : bone);
					}
				}
			}
		}

		Mesh combined = new Mesh();
		combined.name = name + "_clothes";
		combined.CombineMeshes(meshes.ToArray(), false, false);
		target.sharedMesh = combined;
		target.sharedMaterials = materials.ToArray();
		target.bones = bones.ToArray();
	}

	/// <summary>
	/// The pet's bones by name: everything under the renderer's root bone and the bones it is
	/// already bound to.
	/// </summary>
	private Dictionary<string, Transform> GetSkeleton(SkinnedMeshRenderer target)
	{
		Dictionary<string, Transform> skeleton = new Dictionary<string, Transform>();
		if (target.rootBone != null)
		{
			foreach (Transform bone in target.rootBone.GetComponentsInChildren<Transform>(true))
				skeleton[bone.name] = bone;
		}
		if (target.bones != null)
		{
			foreach (Transform bone in target.bones)
			{
				if (bone != null && !skeleton.ContainsKey(bone.name))
					skeleton[bone.name] = bone;
			}
		}
		return skeleton;
	}
}
