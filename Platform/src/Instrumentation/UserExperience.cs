namespace Platform.Instrumentation
{
    /// <summary>
    /// The user-experience value passed with a logged user action (the int argument of
    /// IInstrumentationService.LogUserAction).
    /// </summary>
    public static class UserExperience
    {
        public const int Neutral = 0;
    }
}
