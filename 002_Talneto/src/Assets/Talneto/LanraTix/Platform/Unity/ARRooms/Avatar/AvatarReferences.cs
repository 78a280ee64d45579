/*
 * Holds inspector references to an avatar's parts and generated assets, and lets a hair object
 * switch to a per-avatar copy of an override material. InitHair builds that copy from
 * HairOverrideMaterial, passes the hair's current shared material and the copy to
 * ColorService.CopyFromTo, and keeps the old main texture. OnDestroy then destroys the generated
 * textures, the meshes and that copy, but only when IsUniqueAvatar is set.
 */
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar
{
    public class AvatarReferences : MonoBehaviour
    {
        public bool IsUniqueAvatar;
        public GameObject Hands;
        public GameObject Neck;
        public GameObject Body;
        public GameObject PlaceholderHead;
        public GameObject InternalHead;
        public Material HairOverrideMaterial;
        

        // GENERATOR ADDED REFERENCES
        [Header("Generator added")]
        public Texture2D FaceTexture;
        public Texture2D Hairtexture;
        public Mesh FaceMesh;
        public Mesh HairMesh;

        private Material HairMaterial; 

        public void OnDestroy()
        {
            // Other avatars return here and destroy nothing, the hair material copy included.
            if (!IsUniqueAvatar)
                return;

            Destroy(FaceTexture);
            Destroy(Hairtexture);
            Destroy(FaceMesh);
            Destroy(HairMesh);

            if (HairMaterial != null)
                Destroy(HairMaterial);
        }


        public void InitHair(GameObject hair, Color col)
        {
            if (HairOverrideMaterial != null)
            {
                var mat = hair.GetComponent<MeshRenderer>().sharedMaterial;

                HairMaterial = new Material(HairOverrideMaterial);
                Generating.ColorService.CopyFromTo(mat, HairMaterial);
                HairMaterial.mainTexture = mat.mainTexture;
                hair.GetComponent<MeshRenderer>().material = HairMaterial;
            }
        }
    }
}
