/*
 * Declares the handler delegates for canvas item selection, transformation, addition and
 * locked-item selection. Each handler takes the sender and a matching event-argument object.
 */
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
}
