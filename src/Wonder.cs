/// <summary>
/// Farm subclass adding no members; its behaviour is entirely Farm's.
/// </summary>
public class Wonder : Farm
{

}
