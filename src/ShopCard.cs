/*
 * Displays one coin or energy pack and starts its purchase. Init fills in the price, translated
 * title and amount, and picks an icon texture by pack type and index. It also sets a click handler
 * that, unless a drag has started, shows a throbber, blocks input and starts a BuyTransaction with
 * openingMethod.
 */
using UnityEngine;
using System;

public class ShopCard : MonoBehaviour {
    public Texture[] energyTextures;
    public Texture[] softCurrencyTextures;
    public Chui.DragListener dragListener;
    public PetTextContent header;
    public Chui.QuadContent icon;
    public PetTextContent price;
    public PetTextContent amount;
    public string openingMethod = "none";

    public void Init(package pack, Chui.DragListener dragListener)
    {
        this.dragListener = dragListener;
        price.text = pack.getStringPrice();

            header.text = @_.lockit.Get(pack.title, @_.language);
        amount.text = pack.getAmountString();

        // The type is compared to "SC" after upper-casing, so "sc" also matches; any other type
        // gets an energy texture.
        if (pack.type.ToUpper() == "SC")
        {
            // The index is 1-based and wraps over the textures. With 3 textures, index 1 and index
            // 4 both pick slot 0; index 0 gives −1 % 3 = −1, which is out of range.
            SetTexture(softCurrencyTextures[(pack.index - 1) % softCurrencyTextures.Length]);
        }
        else
        {
            SetTexture(energyTextures[(pack.index - 1) % energyTextures.Length]);
        }

        Chui.EventHandler<Chui.TouchInfo>.EventHandlerDelegate callback = (Chui.TouchInfo ti) =>
        {
            if (!dragListener.IsDragStarted)
            {
                @_.windowManager.CreateThrobberAndBlockInput();

                BuyTransaction transaction = new BuyTransaction(pack);
                transaction.startTransaction(openingMethod);

            }

            return true;
        };

        Chui.Util.GetEventHandlers(gameObject).onClicked.Set(callback);
    }

    // trocháč prasárna, ale nemať zmysel to escalovať do puru a do objektu packet by som asi dával aj texturu
    private void SetTexture(Texture textureToSet)
    {
        // The texture goes onto the renderer's own material instance, and that same material is
        // handed to the QuadContent so both draw it.
        icon.GetComponent<Renderer>().material.mainTexture = textureToSet;
        icon.GetComponent<Chui.QuadContent>().material = icon.GetComponent<Renderer>().material;
    }

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
    }
    }
