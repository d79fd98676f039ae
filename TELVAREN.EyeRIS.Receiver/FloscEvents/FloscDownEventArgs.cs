namespace TELVAREN.EyeRIS.Receiver.FloscEvents
{
    /// <summary>
    /// Down Event for Eyeris
    /// </summary>
   public class FloscDownEventArgs:FloscEventArgs
    {
        /// <summary>
        /// Carries the point of a contact that was not present in the previous frame.
        /// </summary>
        public FloscDownEventArgs(FloscPoint p):base(p){}
    }
}
