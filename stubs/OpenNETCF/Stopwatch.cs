// Stand-in for OpenNETCF.Diagnostics.Stopwatch of the OpenNETCF Smart Device Framework, which no
// package registry serves. The desktop framework's System.Diagnostics.Stopwatch does the timing.
namespace OpenNETCF.Diagnostics
{
    public class Stopwatch : System.Diagnostics.Stopwatch
    {
    }
}
