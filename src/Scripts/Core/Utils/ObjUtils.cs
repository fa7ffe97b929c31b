/*
 * Puts an object under a root object found or created by name, to group objects in the hierarchy.
 */
using UnityEngine;

namespace Scripts.Core.Utils
{
	public static class ObjUtils
	{
		public static void ToForlder(this GameObject obj, string folder)
		{
			GameObject folderObject = GameObject.Find(folder) ?? new GameObject(folder);
			// worldPositionStays false keeps the local position values, so the world position can
			// change.
			obj.transform.SetParent(folderObject.transform, worldPositionStays: false);
		}
	}
}
