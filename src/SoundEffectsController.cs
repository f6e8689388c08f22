/*
 * A persistent singleton that plays sound clips, with each SoundType value used as an index into
 * SfxClips. The first instance survives scene loads and every later copy destroys itself. The
 * static helpers pick random variants or map bonus and boss types to clips, and all of them go
 * through Play, which does nothing until an instance exists. The Volume property has no such
 * guard.
 */
using UnityEngine;

public class SoundEffectsController : MonoBehaviour {
	private static SoundEffectsController _instance;
	public AudioSource AudioSource;
	public AudioClip[] SfxClips;

	public static float Volume {
		get { return _instance.AudioSource.volume; }
		set { _instance.AudioSource.volume = value; }
	}
	

	private void Awake(){
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad (gameObject);
			AudioSource = GetComponent<AudioSource>();
		}
		else {
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Skips clips whose index is past the array or whose slot is empty. The final volume is
	/// SettingsMenu.SfxVolume times volume, so 0.5 and 1 give 0.5. Volume and pitch are set on the
	/// shared AudioSource and persist into later calls.
	/// </summary>
	public static void Play(SoundType soundType, float volume = 1f, float pitch = 1f){
		
		if (_instance) {
			int audioIndex = (int)soundType;
			if ((audioIndex < _instance.SfxClips.Length) && _instance.SfxClips [audioIndex]) {
				_instance.AudioSource.volume = SettingsMenu.SfxVolume * volume;
				_instance.AudioSource.pitch = pitch;
				_instance.AudioSource.PlayOneShot (_instance.SfxClips [audioIndex]);
			}
		}

	}


	public static void PlayRandomDmgSound(){
		// The integer Random.Range excludes its upper bound, so 0..2 selects one of three clips.
		// The helpers below use the same pattern with two clips.
		int index = Random.Range(0, 3);
		switch (index){	
			case 0: 
				SoundEffectsController.Play(SoundType.Dmg1);
				break;
			case 1:
				SoundEffectsController.Play(SoundType.Dmg2);
				break;
			case 2:
				SoundEffectsController.Play(SoundType.Dmg3);
				break;
		}
	}

	public static void PlayRandomFootStepSound(){
		int index = Random.Range(0, 2);
		switch (index){	
			case 0: 
				SoundEffectsController.Play(SoundType.FootSteps);
				break;
			case 1:
				SoundEffectsController.Play(SoundType.FootSteps2);
				break;
		}
	}

	public static void PlayRandomCardFlipSound(){
		int index = Random.Range(0, 2);
		switch (index){
		case 0: 
			SoundEffectsController.Play(SoundType.CardFlip1);
			break;
		case 1:
			SoundEffectsController.Play(SoundType.CardFlip2);
			break;
		}
	}

	public static void PlayStatBonusSound(StatBonus statBonus) {
		// Zero and negative bonuses play nothing. Damage is silent, as is any type not listed.
		if (statBonus.Value <= 0) {
			return;
		}
		switch (statBonus.Type)	{
		case StatBonusType.Money:
			SoundEffectsController.Play(SoundType.Money1);
			break;
		case StatBonusType.Fame:
			SoundEffectsController.Play(SoundType.Fame1);
			break;
		case StatBonusType.Damage:
			break;
		case StatBonusType.Lifespan:
			SoundEffectsController.Play(SoundType.Gravestone1);
			break;
		case StatBonusType.Armor:
			SoundEffectsController.Play(SoundType.DefensePing);
			break;
		case StatBonusType.Strength:
			SoundEffectsController.Play(SoundType.Strength);
			break;
		}
	}

	public static void PlayBossSound(Character.BossType type) {
		switch (type) {
		case Character.BossType.Dragon:
			SoundEffectsController.Play(SoundType.Boss1Roar);
			break;
		case Character.BossType.SandWurm:
			SoundEffectsController.Play(SoundType.Boss2Roar);
			break;
		case Character.BossType.Crab:
			SoundEffectsController.Play(SoundType.Boss3Roar);
			break;
		case Character.BossType.SpiritStatue:
			SoundEffectsController.Play(SoundType.Boss4Roar);
			break;
		case Character.BossType.ShadowKing:
			SoundEffectsController.Play(SoundType.Boss5Roar);
			break;
		case Character.BossType.Demon:
			SoundEffectsController.Play(SoundType.Boss6Roar);
			break;
		}
	}
	public void UIButtonClicked(){
		float pitch = 1f;
		// Half the clicks get a pitch jitter of up to ±5%, and the rest play at normal pitch.
		if (Random.Range (0, 2) == 1) pitch = Random.Range (.95f, 1.05f);
		SoundEffectsController.Play (SoundType.ButtonClick, 1f, pitch);
	}

	/// <summary>
	/// true plays Swipe and false plays OpenWindow.
	/// </summary>
	public void TogglePanelSound(bool on = true){
		if (on) SoundEffectsController.Play (SoundType.Swipe);
		else SoundEffectsController.Play (SoundType.OpenWindow);
	}

}
