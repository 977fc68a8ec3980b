// Stand-in for the mshtml interop assembly (the Windows HTML document COM events). The project
// only declares a field of this type and never subscribes, so the interface has no members.
namespace mshtml
{
    public interface HTMLDocumentEvents2_Event
    {
    }
}
