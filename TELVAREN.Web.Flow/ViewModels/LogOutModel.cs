/*
 * Holds one flag that tells whether logout should also exit.
 */
namespace TELVAREN.Web.Flow.ViewModels
{
    public class LogOutModel
    {
        public bool IsLogoutAndExit { get; set; }        
    }
}
