// Stand-in for OpenAC.Net.TEF (the TEF managers: CliSiTef, TEF Dial and others): no TEF manager runs
// here, so no card transaction is approved.
namespace OpenAC.Net.TEF
{
    public class OpenTEF
    {
    }
}
