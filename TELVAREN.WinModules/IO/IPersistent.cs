/*
 * Declares three serialization lifecycle methods and a JSON conversion for implementers.
 */
namespace TELVAREN.Utils.IO
{
    public interface IPersistent
    {
        void PrepareForSerialization();
        void FinishPreparation();
        void InitAfterDeserialization();

        string ToJson();
    }
}
