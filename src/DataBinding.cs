/*
 * Base for components that mirror one named property of a change-notifying source. Derived classes
 * handle the change events. Scaler and Fader come from the same object when they are not set.
 */
using UnityEngine;
using UnityEngine.UI;

// A data binding lets a component react to changes in its data source.
public abstract class DataBinding : MonoBehaviour
{
  private IPropertyChangeNotifier _source;
  public IPropertyChangeNotifier Source
  {
    get
    {
      return _source;
    }
    set
    {
      // Reassigning the same source does nothing, so the handler is never subscribed twice. A new
      // source is only subscribed after the old one has been unsubscribed.
      if (_source != value)
      {
        if (_source != null)
        {
          Source.PropertyChanged -= Source_PropertyChanged;
        }

        _source = value;

        if (_source != null)
        {
          Source.PropertyChanged += Source_PropertyChanged;
        }
      }
    }
  }

  public string PropertyName;

  public Color FlashColor = Color.red;

  public Scaler Scaler;

  public Fader Fader;

  public Text CompanionText;

  protected abstract void Source_PropertyChanged(string propertyName, object value);

  protected virtual void Awake()
  {
    if (Scaler == null)
    {
      Scaler = GetComponent<Scaler>();
    }
    if (Fader == null)
    {
      Fader = GetComponent<Fader>();
    }
  }

  public static void SetSourceInChildren(Transform parent, IPropertyChangeNotifier source)
  {
    if (parent != null && source != null)
    {
      // Includes bindings on the parent itself. It skips inactive children, and a null parent or
      // source leaves all bindings unchanged.
      var bindings = parent.GetComponentsInChildren<DataBinding>();
      foreach (var binding in bindings)
      {
        binding.Source = source;
      }
    }
  }
}
