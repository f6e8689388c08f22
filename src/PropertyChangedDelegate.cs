/// <summary>
/// Handler for a property change, given the property's name and its new value.
/// </summary>
public delegate void PropertyChangedDelegate(string propertyName, object value);
