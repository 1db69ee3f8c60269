using UnityEngine;

/// <summary>
/// A player's picture on a quad: the Facebook picture of an id, or of the logged-in player for
/// "me".
/// </summary>
public class Avatar : MonoBehaviour
{
    /// <summary>
    /// Without a Facebook login nothing loads and the picture stays as it is.
    /// </summary>
    public void Init(string facebookIdOrMe) {
        if (!_.fb.IsLoggedIn || string.IsNullOrEmpty(facebookIdOrMe)) {
            return;
        }
        if (facebookIdOrMe == "me") {
            _.fb.LoadMyPicture(SetIcon);
        } else {
            _.fb.LoadPicture(facebookIdOrMe, SetIcon);
        }
    }

    /// <summary>
    /// Puts the texture on this object's own material, as ProfileHeader.SetIcon does.
    /// </summary>
    public void SetIcon(Texture texture) {
        if (texture == null) {
            return;
        }
        Material material = GetComponent<Renderer>().material;
        material.SetTexture("_Diffuse", texture);
        Chui.QuadContent quad = GetComponent<Chui.QuadContent>();
        if (quad != null) {
            quad.material = material;
        }
    }
}
