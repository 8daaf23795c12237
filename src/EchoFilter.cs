/// <summary>
/// Five options with implicit values zero (LINEAR) through four (SQRT).
/// </summary>
public enum EchoFilter {LINEAR , SINE, SQUARED, CUBED, SQRT }
