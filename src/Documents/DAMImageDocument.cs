namespace Sydalin.DAM.Core.Documents
{
    /// <summary>
    /// An image document kept in DAMStorage.ImageDocumentList. No member of it is used yet, so it
    /// carries none.
    /// </summary>
    public class DAMImageDocument
    {
    }
}
