namespace AlriRex.ViewModels
{
    /// <summary>
    /// Navigation group a page is listed under in the main window.
    /// </summary>
    public enum ApplicationNavigationGroup
    {
        Default,
        Advanced
    }

    /// <summary>
    /// A page of the main window.
    /// </summary>
    public interface IApplicationContentView
    {
        string Name { get; }
        ApplicationNavigationGroup Group { get; }
        bool IsLoading { get; set; }

        /// <summary>
        /// Builds the page's commands and lists the first time the page is shown.
        /// </summary>
        void Init();
    }
}
