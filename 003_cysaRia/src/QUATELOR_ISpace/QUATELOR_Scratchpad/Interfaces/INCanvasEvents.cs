using TELVAREN.QUATELOR.ScratchPad.Components;
using TELVAREN.WPF.Controls.Composition;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments
{
    #region Delegates
    public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs args);

    public delegate void ItemTransformedEventHandler(object sender, ItemTransformedEventArgs args);

    public delegate void ItemAddedEventHandler(object sender, ItemAddedEventArgs args);

    public delegate void LockedItemSelectedEventHandler(object sender, LockedItemSelectedEventArgs args);

    #endregion

    #region EventArguments
    public class ItemSelectedEventArgs : EventArgs
    {
        public GroupCanvas ItemGroup { get; set; }
        }

    public class ItemTransformedEventArgs : EventArgs
    {
        public GroupCanvas ItemGroup { get; set; }
        public Point Origin { get; set; }
        public ManipulationDelta Delta { get; set; }
    }

    public class ItemAddedEventArgs : EventArgs
    {
        private List<IBaseElement> _AddedElements;
        public List<IBaseElement> AddedElements
        {
            get
            {
                if (_AddedElements == null)
                {
                    _AddedElements = new List<IBaseElement>();
                }
                return _AddedElements;
            }
            set
            {
                _AddedElements = value;
            }
        }
    }
    public class LockedItemSelectedEventArgs : EventArgs
    {
        public GroupCanvas ItemGroup { get; set; }
    }
    #endregion
}
