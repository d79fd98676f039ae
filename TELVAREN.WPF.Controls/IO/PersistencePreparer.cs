using System;
using System.Collections.Generic;
using System.Windows;
using TELVAREN.Utils.IO;

namespace TELVAREN.WPF.Controls.IO
{
    /// <summary>
    /// Prepares the IPersistent elements of a tree for XamlWriter and restores them when disposed
    /// </summary>
    public class PersistencePreparer : IDisposable
    {
        private FrameworkElement Root;
        private List<IPersistent> Prepared = new List<IPersistent>();

        public PersistencePreparer(FrameworkElement root)
        {
            Root = root;
        }

        /// <summary>
        /// Must run before XamlWriter writes the tree. Dispose finishes exactly the elements found
        /// here, so wrapping Start and the write in a using block restores them even if the write
        /// throws.
        /// </summary>
        public void Start()
        {
            Prepared = FindPersistent(Root);
            foreach (IPersistent p in Prepared)
            {
                p.PrepareForSerialization();
            }
        }

        public void Dispose()
        {
            foreach (IPersistent p in Prepared)
            {
                p.FinishPreparation();
            }
            // Clearing the list makes a second Dispose do nothing.
            Prepared.Clear();
        }

        // Lets every IPersistent element of a loaded tree restore itself
        public static void InitAfterDeserialization(FrameworkElement root)
        {
            foreach (IPersistent p in FindPersistent(root))
            {
                p.InitAfterDeserialization();
            }
        }

        private static List<IPersistent> FindPersistent(DependencyObject root)
        {
            List<IPersistent> result = new List<IPersistent>();
            Collect(root, result);
            return result;
        }

        /// <summary>
        /// Depth-first over the logical tree only, so parents come before their children and the
        /// root is included. Children that are not DependencyObjects, such as string content, are
        /// skipped.
        /// </summary>
        private static void Collect(DependencyObject e, List<IPersistent> result)
        {
            // A null root yields an empty list.
            if (e == null)
            {
                return;
            }
            if (e is IPersistent)
            {
                result.Add(e as IPersistent);
            }
            foreach (object child in LogicalTreeHelper.GetChildren(e))
            {
                if (child is DependencyObject)
                {
                    Collect(child as DependencyObject, result);
                }
            }
        }
    }
}
