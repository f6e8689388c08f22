/*
 * A tab that follows one character and asks its owner to remove it when that character dies,
 * unless the character is a Player. Setting TargetCharacter moves the Died subscription from the
 * old character to the new one and passes the character on to the child preview, so Awake must
 * have found that preview first.
 */
using UnityEngine;

public class CharacterInspectionTab : InspectionTab
{
    private Character _targetCharacter;
    private CharacterPreview _characterPreview;

    public CharacterInspectionTab() : base() { }

    public Character TargetCharacter
    {
        get { return _targetCharacter; }
        set
        {
            if (_targetCharacter != value)
            {
                if (_targetCharacter != null)
                    _targetCharacter.Died -= OnTargetCharacterDied;

                _targetCharacter = value;
                _characterPreview.TargetCharacter = _targetCharacter;

                if (_targetCharacter != null)
                    _targetCharacter.Died += OnTargetCharacterDied;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _characterPreview = GetComponentInChildren<CharacterPreview>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_targetCharacter != null)
            _targetCharacter.Died -= OnTargetCharacterDied;
    }

    void OnTargetCharacterDied(Character character)
    {
        // The identity check ties the event to the current target, and a Player's death leaves the
        // tab open.
        if (character == _targetCharacter && !(_targetCharacter is Player) && TabTargetDestroyed != null)
            TabTargetDestroyed(this);
    }
}
