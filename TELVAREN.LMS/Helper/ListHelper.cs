/*
 * Appends the items of list2 to list1 in place and returns list1. A null list2 leaves list1
 * unchanged.
 */
using System.Collections.Generic;
using TELVAREN.LMS.Logic;

namespace TELVAREN.LMS.Helper
{
    class ListHelper
    {
        static public IList<LMSFile> Combine(IList<LMSFile> list1, IList<LMSFile> list2)
        {
            if (list2 != null )
            {
                foreach (LMSFile f in list2)
                {
                    list1.Add(f);
                }
            }
            return list1;
        }
    }
}
