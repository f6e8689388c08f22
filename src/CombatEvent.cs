using System;

/// <summary>
/// The player fights the character that started the event, or runs from it.
/// </summary>
public class CombatEvent : EventSequence
{
    public event Action EnemyKilled;

    public override void PlaySequence()
    {
        throw new NotImplementedException();
    }
}
