using Microsoft.Win32;
using System;
using System.Linq;

namespace TELVAREN.License.Activater.Activation
{
    public class Trial
    {
        /// <summary>
        /// Shared root for the registry paths below; Trial and ValidationBackup both build their
        /// paths from this prefix.
        /// </summary>
        public static readonly string KeyPrefix = TELVAREN.License.Activater.Utils.Globals.ENB.KeyPrefix;

        /// <summary>
        /// Checkes if the Trial has expired
        /// </summary>
        /// <param name="maxDays">The maximum days the trial shall last</param>
        /// <param name="timeLeft">contains the time the customer can still use the program</param>
        /// <returns></returns>
        public static bool IsExpired(int maxDays, out int timeLeft)
        {
            // Get the registry key
            RegistryKey RKey = Registry.CurrentUser.CreateSubKey("Software\\" + KeyPrefix + "\\PR\\GR\\Ex");

            // Get Datetimes            
            Object oDate = RKey.GetValue("ds", "0");
            // "0" is the fallback for a missing value, so either value being absent means
            // BeginExpire has not run yet.
            Object oDateC = RKey.GetValue("dc", "0");

            string date = oDate.ToString();
            string datec = oDateC.ToString();

            if (date == "0" || datec == "0")
                throw new ApplicationException("Trial not started");

            // get start time and last usage from registry
            DateTime start = DateTime.Parse(date);
            DateTime previousUsage = DateTime.Parse(datec);

            // get current Time
            DateTime actual = DateTime.Now;

            // Check if clock has been moved back
            TimeSpan clockDiff = actual.Subtract(previousUsage);

            // A current time earlier than the last recorded use means the clock was moved back;
            // this throws before "dc" is rewritten, so the stored last use stays as it was.
            if (clockDiff.TotalDays < 0)
            {
                timeLeft = 0;
                throw new ApplicationException("Clock Corrupt");
            }

            TimeSpan diff = actual.Subtract(start);

            // Last use is stored after the clock check but before the expiry decision, so it is
            // updated even when the trial turns out to be expired.
            RKey.SetValue("dc", DateTime.Now);

            // Example: maxDays 30 and a start 10.5 days ago give TotalDays 10 after the cast and
            // Days 10, so timeLeft is 20. A start in the future gives negative days and counts as
            // expired.
            if ((int)diff.TotalDays <= maxDays && diff.Days >= 0)
            {
                timeLeft = maxDays - diff.Days;
                Console.WriteLine("[License Control] Days left till expiration of trial: " + timeLeft);
                return false;
            }
            else
            {
                timeLeft = 0;
                return true;

            }
        }

        /// <summary>
        /// Sets start and last use to now, so calling it again restarts the trial. Errors are only
        /// written to the console.
        /// </summary>
        public static void BeginExpire()
        {
            // Get the registry key
            try
            {
                Console.WriteLine("Being expire");
                RegistryKey RKey = Registry.CurrentUser.CreateSubKey("Software\\" + KeyPrefix + "\\PR\\GR\\Ex");
                RKey.SetValue("ds", DateTime.Now);
                RKey.SetValue("dc", DateTime.Now);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }
                
        }

        public static void RemoveExpire()
        {
            // Get the registry key
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree("Software\\" + KeyPrefix + "\\PR\\GR\\Ex");
            }
            catch { }
        }

        /// <summary>
        /// A missing "ds" starts the trial, and the recursive call then reads the value BeginExpire
        /// just wrote.
        /// </summary>
        public static bool IsTrial()
        {
            // Get the registry key
            RegistryKey RKey = Registry.CurrentUser.CreateSubKey("Software\\" + KeyPrefix + "\\PR\\GR\\Ex");

            if (RKey.GetValueNames().Contains("ds"))
            {
                if (RKey.GetValue("ds", null) == null)
                    return false;
                else return true;
            }
            else
            {
                BeginExpire();
                return IsTrial();
            }
        }
    }
}
