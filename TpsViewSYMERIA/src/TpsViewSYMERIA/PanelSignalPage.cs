/*
 * Limits of the general signal view: ViewGeneralSignal shows each signal page of a task as one
 * tab holding one SignalPanel, and RapidTask.UpdateSignalPageList stops listing pages at this
 * count.
 */
namespace TpsViewSYMERIA
{
    /// <summary>
    /// Signal page limits shared by the task's page list and the general signal view.
    /// </summary>
    internal static class PanelSignalPage
    {
        /// <summary>
        /// Most signal pages a task lists. The pages are tabs across the full width of the
        /// view's 637 pixel tab control, which like the other full-width tab views of the pendant
        /// holds four tabs.
        /// </summary>
        internal const int MAXSIGPAGES = 4;
    }
}
