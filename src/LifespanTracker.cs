/*
 * Tracks a life counted in game years. It stores a birth year and a total lifespan, and computes
 * age and remaining life from GameManager's current year. Each year change and each lifespan
 * change raises RemainingLifeChanged, and LifespanReached fires whenever life is found to be used
 * up. Awake seeds the values from the Inspector fields and subscribes to the year event, and
 * OnDestroy unsubscribes.
 */
using UnityEngine;
using System;

public class LifespanTracker : MonoBehaviour {

    #region Essential Data

    public bool Immortal = false;
    public int InitialLifeSpan = 4;
    public int InitialAge = 0;
    public bool LimitToInitialLifeSpan = false;

    private int _birthYear = 0;
    private int _lifespan = 0;

    #endregion

    #region Events

    public event Action<int> RemainingLifeChanged;
    public event Action<LifespanTracker> LifespanReached;

    #endregion

    #region Properties

    public int BirthYear
    {
        get { return _birthYear; }
        set
        {
            if (_birthYear != value)
            {
                _birthYear = value;
                if (RemainingLifeChanged != null)
                {
                    RemainingLifeChanged(RemainingLife);
                }
            }
        }
    }

    // Total life span, not max remaining.
    public int Lifespan
    {
        get { return _lifespan; }
        set
        {
            if (_lifespan != value)
            {
                _lifespan = value;

                // Example: with InitialLifeSpan 4 and Age 3, setting Lifespan to 10 gives a
                // remaining life of 7. That exceeds 4, so the lifespan is cut to 3 + 4 = 7 and
                // remaining life becomes 4.
                if (LimitToInitialLifeSpan && RemainingLife > InitialLifeSpan)
                {
                    _lifespan = Age + InitialLifeSpan;
                }

                if (_lifespan > TopLifespanReached)
                {
                    TopLifespanReached = _lifespan;
                }

                int remainingLife = RemainingLife;
                if (RemainingLifeChanged != null)
                {
                    RemainingLifeChanged(remainingLife);
                }

                // An immortal tracker's remaining life equals its lifespan, so for it only a
                // lifespan at or below zero triggers this.
                if (_lifespan <= 0 || remainingLife <= 0)
                {
                    if (LifespanReached != null)
                    {
                        LifespanReached(this);
                    }
                }
            }
        }
    }

    // Active life remaining.   Lifespan can be saved to continue life.
    public int Age { get { return GameManager.Instance.CurrentYear - _birthYear; } }
    /// <summary>
    /// Example: Lifespan 6, birth year 8 and current year 10 give an Age of 2 and a remaining life
    /// of 4.
    /// </summary>
    public int RemainingLife { get { int remainingLife = Lifespan; if (!Immortal) { remainingLife -= Age; } return remainingLife; } }

    /// <summary>
    /// This is the highest lifespan the tracker has held. The Lifespan setter raises it and
    /// Initialize resets it.
    /// </summary>
    public int TopLifespanReached { get; private set; }

    #endregion

    #region Methods 

    /// <summary>
    /// Initialize and the subscription both need GameManager.Instance to exist when this component
    /// wakes.
    /// </summary>
    private void Awake()
    {
        Initialize(InitialLifeSpan, InitialAge);
        GameManager.Instance.YearChanged += OnYearChanged;
    }

    private void OnYearChanged(int currentYear)
    {
        int remainingLife = RemainingLife;
        if (RemainingLifeChanged != null)
        {
            RemainingLifeChanged(remainingLife);
        }
        if (remainingLife <= 0)
        {
            if (LifespanReached != null)
            {
                LifespanReached(this);
            }
        }
    }

    /// <summary>
    /// Writes the fields directly, so the limit in the Lifespan setter is not applied. Example:
    /// current year 10 and age 2 give birth year 8. OnYearChanged then reports remaining life at
    /// once and fires LifespanReached if it is already zero or less.
    /// </summary>
    public void Initialize(int lifespan = 4, int age=0)
    {
        _lifespan = lifespan;
        TopLifespanReached = _lifespan;
        int currentYear = GameManager.Instance.CurrentYear;
        _birthYear = currentYear - age;
        OnYearChanged(currentYear);
    }

    public void Repair(int repairDelta)
    {
        
    }

    private void OnDestroy()
    {
        GameManager.Instance.YearChanged -= OnYearChanged;
    }

    #endregion

    #region Save/Load

    /// <summary>
    /// Year and life values are stored as 16-bit shorts, so they must stay within that range.
    /// InitialAge is not saved.
    /// </summary>
    public void Save(System.IO.BinaryWriter writer)
    {
        writer.Write(Immortal);
        writer.Write((short)InitialLifeSpan);
        writer.Write(LimitToInitialLifeSpan);
        writer.Write((short)BirthYear);
        writer.Write((short)Lifespan);
        writer.Write((short)TopLifespanReached);
    }

    /// <summary>
    /// Reads back in Save's order and sets the fields directly, so no events are raised. Listeners
    /// see the loaded values only at the next year change or lifespan change.
    /// </summary>
    public void Load(System.IO.BinaryReader reader)
    {
        Immortal = reader.ReadBoolean();
        InitialLifeSpan = reader.ReadInt16();
        LimitToInitialLifeSpan = reader.ReadBoolean();
        _birthYear = reader.ReadInt16();
        _lifespan = reader.ReadInt16();
        TopLifespanReached = reader.ReadInt16();
    }

    #endregion
}
