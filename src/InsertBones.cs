using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace AcolyteZiggy
{
    /// <summary>
    /// Sits on a prefab that a skin spawns on a model's bone. When it wakes there, it splices the
    /// prefab's bones into the model's skinned renderers.
    /// </summary>
    public class InsertBones : MonoBehaviour
    {
        /// <summary>Paths of the skinned renderers, relative to the model root.</summary>
        public List<string> rendererPaths = new List<string>();

        /// <summary>Path, relative to the model root, of the bone the new bones follow.</summary>
        public string afterPath;

        public List<Transform> newBones = new List<Transform>();

        /// <summary>
        /// The model root is the object of the ModelSkinController above, the root the paths were
        /// built from. A renderer without the afterPath bone is left as it is.
        /// </summary>
        private void Awake()
        {
            Transform root = GetComponentInParent<ModelSkinController>().transform;
            foreach (string rendererPath in rendererPaths)
            {
                SkinnedMeshRenderer renderer = root.Find(rendererPath).GetComponent<SkinnedMeshRenderer>();
                List<Transform> bones = new List<Transform>(renderer.bones);
                int afterIndex = bones.FindIndex(bone => Util.BuildPrefabTransformPath(root, bone) == afterPath);
                if (afterIndex < 0)
                    continue;
                bones.InsertRange(afterIndex + 1, newBones);
                renderer.bones = bones.ToArray();
            }
        }
    }
}
