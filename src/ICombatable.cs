/// <summary>
/// Something that is combatable.
/// </summary>
public interface ICombatable
{
    /// <summary>
    /// Tell something that it was hit by another.
    /// </summary>
    /// <param name="other">The obj that hit this.</param>
    void ReceiveHit(ICombatable other);

    /// <summary>
    /// Pushes this back by something.
    /// </summary>
    /// <param name="other">The object that hit us.</param>
    /// <param name="amount">The amount will be pushed back.</param>
    void PushBack(ICombatable other, float amount);

    /// <summary>
    /// Read-only in this contract: callers can read the stats but cannot replace them through it.
    /// </summary>
    CharacterCombatStats combatStats { get; }
}
