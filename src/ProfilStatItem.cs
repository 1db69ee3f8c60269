/*
 * Shows one profile statistic as an icon texture with a text value, plus an optional tap action.
 */
using UnityEngine;

public class ProfilStatItem : MonoBehaviour
{
	public Chui.QuadContent icon;
	public PetTextContent valueText;
	public void Init(Texture texture, string value)
	{
		this.setTexture(texture);
		this.valueText.text = value;
	}
	public void SetButtonAction(System.Action action)
	{
		// Set replaces any earlier handler, and a null action still consumes the tap.
		Chui.Util.GetEventHandlers(base.gameObject).onClicked.Set(delegate(Chui.TouchInfo d)
		{
			if (action != null)
			{
				action();
			}
			return true;
		});
	}
	private void setTexture(Texture texture)
	{
		Renderer iconRenderer = this.icon.GetComponent<Renderer>();
		iconRenderer.material.mainTexture = texture;
		this.icon.material = iconRenderer.material;
		// The material is updated even for a null texture, but only a real texture sets the fixed
		// aspect; for example, 64 by 32 pixels gives 2.
		if (null == texture)
		{
			return;
		}
		float width = texture.width;
		float height = texture.height;
		float fixedAspect = width / height;
		this.icon.GetComponent<Chui.AnchoredWidget>().fixedAspect = fixedAspect;
		this.icon.GetComponent<Chui.AnchoredWidget>().Revalidate();
	}
}
