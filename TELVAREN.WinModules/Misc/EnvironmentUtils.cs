/*
 * Declares the StartupReq enumeration inside a static holder class.
 */
namespace TELVAREN.Utils.Misc
{
    public static class EnvironmentUtils
    {
        public enum StartupReq { DRAW, ERASE, MOVE, BACK, BLANK, CLEAR, SELECT, HIDE, RESHOW, DIESTEACHER }
    }
}
