using System.Windows;

namespace TELVAREN.EyeRIS.Receiver
{
   /// <summary>
   /// One contact in one frame. Id and Time are fixed at construction, while Location can be
   /// rewritten.
   /// </summary>
   public  class FloscPoint
    {
       /// <summary>
       /// Gets or sets the location.
       /// </summary>
       /// <value>The location.</value>
       public Point Location { get; set; }

       private long _Id;
       /// <summary>
       /// Gets the id.
       /// </summary>
       /// <value>The id.</value>
       public long Id { get { return _Id; } }

       private long _Time;
       /// <summary>
       /// Gets the time.
       /// </summary>
       /// <value>The time.</value>
       public long Time { get { return _Time; } }

       public FloscPoint(Point p, long id, long time)
       {
           Location = p;
           _Id = id;
           _Time = time;
       }
    }
}
