/*
 * States an upload can pass through, plus copying, numbered 0 to 6 in order.
 */
namespace Ralvanex.NextScreen
{
    public enum UploadStatus
    {
        none,
        uploadready,
        uploadstart,
        uploadding,
        uploadend,
        uploadabort,
        copying,
    }
}
