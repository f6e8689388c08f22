// Declared in the global namespace so that it is chosen over UnityEngine.EventType.
public enum EventType
{
    Combat,
    Town,
    Shop
}
