namespace Multimedia
{
    /// <summary>
    /// Whether a timer raises Tick once or every period.
    /// </summary>
    public enum TimerMode
    {
        OneShot,
        Periodic
    }
}
