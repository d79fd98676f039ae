namespace  TELVAREN.EyeRIS.Receiver.FloscEvents
{
   /// <summary>
   /// Up Event for Eyeris
   /// </summary>
   public class FloscUpEventArgs:FloscEventArgs
    {
       public FloscUpEventArgs(FloscPoint p):base(p)
       {}
    }
}
