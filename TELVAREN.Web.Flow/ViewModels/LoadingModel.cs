/*
 * Holds one flag that tells whether a loading state is active.
 */
namespace TELVAREN.Web.Flow.ViewModels
{
    public class LoadingModel
    {
        public bool IsLoading { get; set; }
    }
}
