/*
 * Exposes the page count, current page index, current page number and all page numbers as
 * read-only short values.
 */
namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    public interface IPageContainer
    {
        short PageCount { get; }

        short CurrentPageIndex { get; }

        short CurrentPageNumber { get;}

        short[] PageNumbers{ get; }
    }
}
