/*
 * Pushes an int from DataBinding into the Slider that RequireComponent guarantees on the same
 * object, which Awake caches after base setup.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider)), DisallowMultipleComponent]
public class SliderBinding : DataBinding<int> {
	public override void SetTargetValue(int value) {
		_sliderComponent.value = value;
	}

	private Slider _sliderComponent;

	protected override void Awake() {
		base.Awake();
		_sliderComponent = GetComponent<Slider>();
	}
}
