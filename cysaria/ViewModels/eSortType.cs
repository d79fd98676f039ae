/*
 * Enumerates list sort orders by name, creation date or modification date.
 */
namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public enum eSortType { BY_NAME, BY_CREATED_DATE, BY_MODIFIED_DATE}
}
