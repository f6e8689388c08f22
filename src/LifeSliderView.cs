using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the remaining life of a LifespanTracker as a bar, full at the longest lifespan it
/// reached, following it as it changes. Null empties it.
/// </summary>
[RequireComponent(typeof(Slider))]
public class LifeSliderView : DataBinding<LifespanTracker>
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
        }

        OnRemainingLifeChanged(_life != null ? _life.RemainingLife : 0);
    }

    private void OnRemainingLifeChanged(int remainingLife)
    {
        Slider slider = GetComponent<Slider>();
        slider.minValue = 0;
        slider.maxValue = _life != null ? Mathf.Max(_life.TopLifespanReached, remainingLife) : 1;
        slider.value = remainingLife;
    }

    private void OnDestroy()
    {
        SetTargetValue(null);
    }
}
