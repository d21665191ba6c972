namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// Page the expense portal opens next; Default is the claims list.
    /// </summary>
    public enum ExpenseWebViewStates
    {
        Default = 0,
        CreateSimpleLine,
        CreateOCRLine,
        CreateReport,
        ExpenseBox
    }
}
