/*
 * Applies one material to every MeshRenderer in this object's hierarchy, given either directly or
 * as an id that is resolved through AirportManager and TextureCache.
 */
using UnityEngine;

public class Motorcycle_Fake : MonoBehaviour
{
    public Motorcycle_Fake()
    {
    }

    public void setTexture(int inID)
    {
        Material material = TextureCache.getTexture(AirportManager.airplaneFromId(inID).myTextureString);
        setTexture(material);
    }

    public void setTexture(Material inMaterial)
    {
        Motorcycle_Fake.setMaterialsOnSubTransforms(transform, inMaterial);
    }

    private static void setMaterialsOnSubTransforms(Transform inTransform, Material inMaterial)
    {
        // The exact type check skips every renderer kind that is not MeshRenderer.
        if (inTransform.renderer != null && inTransform.renderer.GetType() == typeof(MeshRenderer))
        {
            inTransform.renderer.sharedMaterial = inMaterial;
        }
        foreach (Transform child in inTransform)
        {
            Motorcycle_Fake.setMaterialsOnSubTransforms(child, inMaterial);
        }
    }
}
