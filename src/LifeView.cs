using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the remaining life of a LifespanTracker as text, following it as it changes. Null clears
/// it.
/// </summary>
[RequireComponent(typeof(Text))]
public class LifeView : DataBinding<LifespanTracker>
{
    private LifespanTracker _life;

    public override void SetTargetValue(LifespanTracker value)
    {
        if (_life != null)
        {
            _life.RemainingLifeChanged -= OnRemainingLifeChanged;
        }

        _life = value;

        if (_life != null)
        {
            _life.RemainingLifeChanged += OnRemainingLifeChanged;
            OnRemainingLifeChanged(_life.RemainingLife);
        }
        else
        {
            GetComponent<Text>().text = null;
        }
    }

    private void OnRemainingLifeChanged(int remainingLife)
    {
        GetComponent<Text>().text = remainingLife.ToString();
    }

    private void OnDestroy()
    {
        SetTargetValue(null);
    }
}
