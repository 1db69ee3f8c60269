using System;
using UnityEngine;
using Chui;

/// <summary>
/// This class is for accessing values from the prefab we are using as the head of the buttons. The goal is to
/// have a clean way to speak with the head of the buttons and give it enough freedom to influence its behaviour or
/// looks.
/// </summary>
public class ButtonPrefab : MonoBehaviour
{

    /// <summary>
    /// label is the only component of the head, which we are using as the field of a class.
    /// </summary>
    public PetTextContent label;
    /// <summary>
    /// head is the whole thing as its a gameObject, so you can access things like Transform.
    /// </summary>
    public GameObject head;
    /// <summary>
    /// colorPrefab is the prefab with the styles attached to it for normal color of the font.
    /// </summary>
    public GameObject colorPrefab;
    /// <summary>
    /// pressedColorPrefab is the prefab with the styles attached to it for the font being pressed.
    /// </summary>
    public GameObject pressedColorPrefab;
    /// <summary>
    /// pressed is true if the button has been pressed and is false if it is not pressed.
    /// </summary>
    public bool pressed;
    /// <summary>
    /// pressedScale is the value of how small the button prefab head is in the dimensions XY when its pressed.
    /// </summary>
    [Range(0f, 1f)]
    public float pressedScale = .9f;
    /// <summary>
    /// fontSize is the value of the fontsize of the text written on the button.
    /// </summary>
    public int fontSize = 50;

    /// <summary>
    /// SetPressed is a function which you can call to set the pressed field of the class and bring the button in a new state:
    /// Pressed or Not pressed.
    /// </summary>
    /// <param name="value"></param>
    public void SetPressed(bool value)
    {
        // Both branches swap the label style first and then the head scale; the style swap is
        // skipped unless the label, the prefab and its OutlineColorsContainer all exist, so a
        // partly wired prefab only changes scale.
        pressed = value;
        if (pressed)
        {
            if (label != null && pressedColorPrefab != null && pressedColorPrefab.GetComponent<OutlineColorsContainer>() != null)
            {
                label.colorPrefab = pressedColorPrefab.GetComponent<OutlineColorsContainer>();
                label.SetAll();
            }
            if (head != null)
            {
                // Z stays at 1 so only X and Y shrink; with the default pressedScale of .9 the
                // head becomes 90% wide and high.
                head.transform.localScale = new Vector3(pressedScale, pressedScale, 1f);
            }
        }
        else
        {
            if (label != null && colorPrefab != null && colorPrefab.GetComponent<OutlineColorsContainer>() != null)
            {
                label.colorPrefab = colorPrefab.GetComponent<OutlineColorsContainer>();
                label.SetAll();
            }
            if (head != null)
            {
                // Releasing always restores the full scale of one, whatever pressedScale was.
                head.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Takes effect right away only while pressed; otherwise the new scale waits for the next
    /// SetPressed(true).
    /// </summary>
    public void SetScale(float value)
    {
        pressedScale = value;
        if (pressed && head != null)
        {
            head.transform.localScale = new Vector3(pressedScale, pressedScale, 1f);
        }
    }

    public void SetPressedColorPrefab(GameObject value)
    {
        pressedColorPrefab = value;
        // The new pressed style is applied only if the button is currently pressed; otherwise it
        // is picked up on the next press.
        UpdatePressedColorPrefab();
    }
    public void SetColorPrefab(GameObject value)
    {
        colorPrefab = value;
        // The normal style is applied at once only while not pressed, mirroring the pressed case.
        UpdateColorPrefab();
    }

    private void UpdatePressedColorPrefab()
    {
        if(pressed && label != null && pressedColorPrefab != null && pressedColorPrefab.GetComponent<OutlineColorsContainer>() != null)
            {
                label.colorPrefab = pressedColorPrefab.GetComponent<OutlineColorsContainer>();
                label.SetAll();
            }

    }
    private void UpdateColorPrefab()
    {
        if (!pressed && label != null && colorPrefab != null && colorPrefab.GetComponent<OutlineColorsContainer>() != null)
            {
                label.colorPrefab = colorPrefab.GetComponent<OutlineColorsContainer>();
                label.SetAll();
            }
    }

    /// <summary>
    /// Stored even when label is null, but only pushed to the label here; SetPressed does not
    /// reapply it.
    /// </summary>
    public void SetFontSize(int value)
    {
        fontSize = value;
        if (label != null)
        {
            label.fontSize = value;
        }
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
