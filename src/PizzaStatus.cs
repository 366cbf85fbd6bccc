// Animation state of the lobby carousel (PizzaScrollView).
public enum PizzaStatus
{
    /// <summary>
    /// None is first, so a default-initialised field reads as None.
    /// </summary>
    None,
    Normal,
    Emerging,
    Disappearing
}
