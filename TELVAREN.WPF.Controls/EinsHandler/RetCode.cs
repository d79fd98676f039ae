/*
 * Outcome codes, with success as zero and failure as one.
 */
namespace TELVAREN.WPF.Controls.EinsHandler
{
    public enum RetCode
    {
        success = 0,
        failure = 1
    }
}
