/*
 * Describes controls with an item list and single or multiple selection; the generic interface
 * hides the untyped members with typed ones, so implementers supply both sets.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace TorleVio.Framework.UI {
    public interface ISelectableControl {
        Boolean MultiSelectCapable { get; }
        bool MultiSelectAllowed { get; set; }
        Object SelectedItem { get; set; }
        IList SelectedItems { get; set; }
        IList Items { get; }
    }

    public interface ISelectableControl<TSelectionType> : ISelectableControl {
        new TSelectionType SelectedItem { get; set; }
        new IList<TSelectionType> SelectedItems { get; set; }
        new IList<TSelectionType> Items { get; }
    }
}
