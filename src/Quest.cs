/*
 * Holds the shared state of a quest asset: localization keys, fame reward, and the discovered,
 * new-info and complete flags. Each flag raises its change event only when its value actually
 * changes. Marking a quest discovered or complete also sets the new-info flag. Subclasses extend
 * Reset, GetDescription and the two-stage save and load, where object state is written first and
 * connections to world objects afterwards.
 */
using UnityEngine;
using System.IO;

[CreateAssetMenu(menuName = "Hero Generations/Quests/Generic")]
public class Quest : ScriptableObject
{
    public QuestType Type;
    public string NameKey;
    public string DescriptionKey;
    public string DisplayName;
    public string Description;
    public Sprite Icon;
    public int FameReward;
    public int Index { get; set; } //Number appended to the quest name when greater than zero.

    /// <summary>
    /// A value of -1 means unset, so the first read takes FameReward lazily and follows the asset's
    /// value.
    /// </summary>
    private int _currentFameReward = -1;
    public int CurrentFameReward
    {
        get
        {
            if (_currentFameReward < 0)
            {
                _currentFameReward = FameReward;
            }
            return _currentFameReward;
        }
        set
        {
            _currentFameReward = value;
        }
    }

    bool _discovered;
    public bool Discovered
    {
        get { return _discovered; }
        set
        {
            if (_discovered != value)
            {
                _discovered = value;

                if (DiscoveredChanged != null)
                    DiscoveredChanged(this);

                NewInfo = true;
            }
        }
    }

    public event System.Action<Quest> DiscoveredChanged;

    bool _newInfo;
    public bool NewInfo
    {
        get { return _newInfo; }
        set
        {
            if (_newInfo != value)
            {
                _newInfo = value;

                if (NewInfoChanged != null)
                    NewInfoChanged(this);
            }
        }
    }

	public bool AddToWindow = true;

    public event System.Action<Quest> NewInfoChanged;

    bool _complete;
    public bool Complete
    {
        get { return _complete; }
        set
        {
			// A one-time quest that is already complete ignores attempts to clear it, including
			// the one from Reset.
			if ( OneTimeOnly && _complete )
				value = true;

            if (_complete != value)
            {
                _complete = value;

                if (CompleteChanged != null)
                    CompleteChanged(this);

                if (_complete)
                {
                    NewInfo = true;
                }
            }
        }
    }

    public event System.Action<Quest> CompleteChanged;

    public bool OneTimeOnly;

    public string GetName()
    {
        string str = I2.Loc.ScriptLocalization.Get(NameKey);
        
        // For example, an index of 2 appends " 2" to the localized name, while zero or less adds
        // nothing.
        if (Index > 0)
            str += " " + Index.ToString();

        return str;
    }

    public virtual string GetDescription()
    {
        return I2.Loc.ScriptLocalization.Get(DescriptionKey);
    }

    public virtual void Reset()
    {
        Complete = false;
        CurrentFameReward = FameReward;
    }    

    public virtual void SaveObjects(BinaryWriter writer)
    {
        writer.Write(_discovered);
        writer.Write(_complete);
        writer.Write(_newInfo); 
        // Index is stored in one byte, so it loads back unchanged only from 0 to 255.
        writer.Write((byte)Index);
    }

    public virtual void LoadObjects(BinaryReader reader)
    {
        // Loading sets the backing fields directly, so no change events fire and NewInfo is not
        // raised by the flags it restores.
        _discovered = reader.ReadBoolean(); 
        _complete = reader.ReadBoolean(); 
        _newInfo = reader.ReadBoolean();
        Index = reader.ReadByte();
    }

    public virtual void SaveConnections(BinaryWriter writer) {}

    public virtual void LoadConnections(BinaryReader reader) {}
}
