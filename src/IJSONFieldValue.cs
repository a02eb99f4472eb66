/// <summary>
/// Lets a field value write itself out as a string through Serialize.
/// </summary>
public interface IJSONFieldValue
{
    string      Serialize();
}
