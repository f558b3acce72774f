namespace AnimationOrTween
{
    /// <summary>
    /// What to do when the 'is active' condition doesn't match.
    /// </summary>
    public enum EnableCondition
    {
        /// <summary>
        /// Named that way for backwards compatibility.
        /// </summary>
        DoNothing = 0,

        /// <summary>
        /// Enable the game object and tween it like normal.
        /// </summary>
        EnableThenPlay = 1,

        /// <summary>
        /// Ignore the trigger if the game object is not active.
        /// </summary>
        IgnoreDisabledState = 2,
    }
}
