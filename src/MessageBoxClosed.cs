/// <summary>
/// Handler called with no arguments when a message box closes.
/// </summary>
public delegate void MessageBoxClosed();
