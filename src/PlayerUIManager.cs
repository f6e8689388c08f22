/*
 * Holds shared static colours for menus and paper-style text, plus inspector references and flash
 * settings for a health bar slider and a damage overlay image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUIManager : MonoBehaviour
{
	public static Color menuColor = Color.white;
    public static Color paperTextColor = new Color(116 / 255f, 58 / 255f, 63 / 255f);

	// For the Health Bar and the associated components
    public Slider healthSlider;             
    public Image damageImage;              
    public float flashSpeed = 5f;          
    /// <summary>
    /// Red at 10% opacity, so a flash only tints the screen.
    /// </summary>
    public Color flashColour = new Color(1f, 0f, 0f, 0.1f);

    private void Awake()
    {
    }

    private void Update()
    {
    }
}
