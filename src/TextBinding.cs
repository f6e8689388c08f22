/*
 * Component that writes a bound value into the Text on its own GameObject. When TextIsLocKey is
 * set, it first treats the value's string form as a key and looks it up through I2 Localization.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the Text component of the attached GameObject.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Text))]
public class TextBinding : DataBinding<object>
{
    private Text _textComponent;

    public bool TextIsLocKey;

    protected override void Awake()
    {
        base.Awake();
        _textComponent = GetComponent<Text>();
    }

    /// <summary>
    /// Set the text value.
    /// </summary>
    /// <param name="value"></param>
    public override void SetTargetValue(object value)
    {
        // _textComponent is only assigned in Awake, so a value set before Awake runs is dropped.
        if(_textComponent != null)
        {
            if(value != null)
            {
                string locText = value.ToString();
                if(TextIsLocKey)
                {

                    locText = I2.Loc.ScriptLocalization.Get(locText);
                }

                _textComponent.text = locText;
            }
            else
            {
                // A null value clears the displayed text instead of showing a key or the word
                // null.
                _textComponent.text = null;
            }
        }
    }
}
