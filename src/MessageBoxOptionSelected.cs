/// <summary>
/// Handler given the index of the option picked in a message box.
/// </summary>
public delegate void MessageBoxOptionSelected(int index);
