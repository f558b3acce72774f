namespace AnimationOrTween
{
    /// <summary>
    /// Conditions for disabling the game object when tween ends.
    /// </summary>
    public enum DisableCondition
    {
        /// <summary>
        /// Nonzero values match the Direction values of the same sense.
        /// </summary>
        DoNotDisable = 0,
        DisableAfterForward = 1,
        DisableAfterReverse = -1,
    }
}
