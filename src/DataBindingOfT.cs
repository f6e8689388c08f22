/*
 * Typed binding that filters change events by PropertyName and checks the value's type. It then
 * passes the value to SetTargetValue and plays optional pulse and flash effects.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class DataBinding<T> : DataBinding
{
  protected override void Source_PropertyChanged(string propertyName, object value)
  {
    if (propertyName == PropertyName)
    {
      // Null values pass this check; a value of the wrong type is logged and not applied.
      if ((value == null) || (value is T) || (typeof(T).IsAssignableFrom(value.GetType())))
      {
        SetTargetValue((T)value);
        if (Scaler != null)
        {
          Scaler.Pulse();
        }
        // Skipped while the companion text is already fading, so quick repeated changes do not
        // restart the 0.28 second flash. It also needs an active component to start the coroutine.
        if (isActiveAndEnabled && CompanionText != null && !CompanionText.GetComponent<Fader>().isColorFading())
        {
          CompanionText.GetComponent<Scaler>().Pulse();
          StartCoroutine(CompanionText.GetComponent<Fader>().DoColorLerp(0.28f, FlashColor, Color.white));
        }
      }
      else
      {
        Debug.LogError("Source value is not the correct type. Received: " + value.GetType()
            + ", Expected: " + typeof(T));
      }
    }
  }

  public abstract void SetTargetValue(T value);
}
