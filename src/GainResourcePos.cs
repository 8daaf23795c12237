/// <summary>
/// Argument of UnitHero.ResourceGainHandler; the event is never raised.
/// </summary>
public class GainResourcePos
{
}
