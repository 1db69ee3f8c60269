/*
 * Keeps body and eye materials for each pet variant and puts them on the pet's child renderers.
 * ChangeMaterial uses the variant's enum value as the list index and picks the eye or body
 * material by renderer name. It skips clothes, turtle and shadow-plane renderers, and it skips the
 * whole call when the variant is unchanged unless forced. ChangeTextures either edits the first
 * entry's materials in place or replaces them with textured copies and reapplies them. The other
 * setters write floats straight onto the stored materials.
 */
using System.Collections.Generic;
using UnityEngine;

public class PetMaterialsContainer : MonoBehaviour
{
    [System.Serializable]
    public class MaterialArray
    {
        public Material bodyMat;
        public Material eyesMat;
    }

    public enum PetMaterial
    {
        Normal
    }

    /// <summary>
    /// Starts as Normal, the enum's default, so a first ChangeMaterial(Normal) without forceReload
    /// returns before touching any renderer.
    /// </summary>
    private PetMaterial currentMaterial;

    public List<MaterialArray> materials;

    public void ChangeMaterial(PetMaterial material, bool forceReload=false)
    {
        if (currentMaterial == material && !forceReload)
            return;

        currentMaterial = material;

        // Normal is 0, so it reads materials[0]; the list needs an entry for every enum value that
        // is passed in.
        int usedMaterial = (int)material;
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (var rend in renderers)
        {
            if (rend.name.Contains("Clothes") || rend.name.Contains ("_turtle"))
                continue;
            
            // The eye test ignores case because of ToUpper, while the Clothes, _turtle and
            // shadowPlane tests are case-sensitive.
            if(rend.name.ToUpper().Contains("EYE"))
            {
                rend.material = materials[usedMaterial].eyesMat;
            }
            else if (!rend.name.Contains("shadowPlane"))
            {
                rend.material = materials[usedMaterial].bodyMat;
            }

            
        }
    }

    public void SetDirty(bool dirty)
    {
        materials[0].bodyMat.SetFloat("_Dirt", dirty ? 1 : 0);
    }

    public void SetMaterialBlackValue(int materialIndex, float value)
    {
        materials[materialIndex].eyesMat.SetFloat("_Black", value);
        materials[materialIndex].bodyMat.SetFloat("_Black", value);
    }

    public void ChangeTextures(Texture diffuseTexture, Texture eyesTexture, bool forceNewMaterial)
    {
        if(forceNewMaterial)
        {
            Debug.LogError("creating new mat");
            // The copy keeps the old material's other property values; only _BaseRGB and the name
            // change.
            Material newMat = new Material(materials[0].bodyMat);
            newMat.SetTexture("_BaseRGB", diffuseTexture);
            newMat.name = diffuseTexture.name + "Mat";

            materials[0].bodyMat = newMat;

            Material newMatEyes = new Material(materials[0].eyesMat);
            newMatEyes.SetTexture("_BaseRGB", eyesTexture);
            newMatEyes.name = eyesTexture.name + "Mat";

            materials[0].eyesMat = newMatEyes;

            // currentMaterial is already Normal here, so without forceReload the new copies would
            // never reach the renderers.
            ChangeMaterial(PetMaterial.Normal, true);
        }
        else
        {
            // No copy is made, so these textures change on every renderer already using these
            // material objects.
            materials[0].bodyMat.SetTexture("_BaseRGB", diffuseTexture);
            materials[0].eyesMat.SetTexture("_BaseRGB", eyesTexture);
        }
    }

    public void SetShirt(bool enable)
    {
        materials[0].bodyMat.SetFloat("_Shirt", enable ? 1 : 0);
    }


}
