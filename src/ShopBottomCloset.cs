/*
 * Initializes the shop balloon and category chooser with a closet, then forwards each closet
 * category change to the balloon.
 */
using UnityEngine;

public class ShopBottomCloset : MonoBehaviour 
{
    public ShopItemBallon ballon;

    public ShopCategoryChooser chooser;

    private Closet closet;

	public void Init (Closet closet) 
    {
        ballon.Init(closet, closet.getCurrentPetName());
        closet.onCategoryChange += (sender, categoryName) => { ballon.ChangeCategory((Closet.CategoryName)categoryName); };
        chooser.Init(closet, ballon);
	}

}
