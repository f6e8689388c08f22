/// <summary>
/// Implementers raise PropertyChanged with a property's name and its new value.
/// </summary>
public interface IPropertyChangeNotifier
{
    event PropertyChangedDelegate PropertyChanged;
}
