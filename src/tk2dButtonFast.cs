/// <summary>
/// An empty subclass of tk2dButton; it inherits every behavior unchanged.
/// </summary>
public class tk2dButtonFast : tk2dButton
{
}
