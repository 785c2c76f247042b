/// <summary>
/// A namespace of the game that HttpDownloadingProgressInfo imports; none of its types is used.
/// </summary>
namespace Control
{
}
