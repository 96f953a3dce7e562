namespace Sydalin.DAM.Core.Models.Import
{
    /// <summary>
    /// This enum represents import options when user adds photos to a catalog.
    /// </summary>
    public enum ImportMode
    {
        /// <summary>
        /// Existing leaves files where they are, the copy and move modes relocate a whole folder,
        /// and the last two sort files into folders by date.
        /// </summary>
        Existing,
        CopyFolder,
        MoveFolder,
        YearMonth,
        YearMonthDay,
    }
}
