using System.ComponentModel;

namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// The event-args cache that PropertyChanged.Fody generates beside the woven
    /// ExpenseCountsModel and ExpenseCounterItemModel (marked DoNotNotify, as they are woven
    /// already).
    /// </summary>
    internal static class Property
    {
        internal static readonly PropertyChangedEventArgs Count = new PropertyChangedEventArgs(nameof(Count)),
            Description = new PropertyChangedEventArgs(nameof(Description)),
            Title = new PropertyChangedEventArgs(nameof(Title)),
            ItemImage = new PropertyChangedEventArgs(nameof(ItemImage)),
            Type = new PropertyChangedEventArgs(nameof(Type)),
            ItemCommand = new PropertyChangedEventArgs(nameof(ItemCommand)),
            ExpensesPending = new PropertyChangedEventArgs(nameof(ExpensesPending)),
            ExpensesReportsDraft = new PropertyChangedEventArgs(nameof(ExpensesReportsDraft));
    }
}
