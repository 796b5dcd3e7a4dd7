// Stand-in for the hidden-string runtime that the driver's build ships with. It decodes nothing and
// holds no text: each id gives a token, "#" and its digits, the same token every time, so an id used
// as a key on one side and read on the other still meets. The '#' keeps a token that ends up in an
// address (the hidden address-with-port format) from reading as a host: digits alone are an IPv4 number.
namespace AI.Strings
{
    public static class ai
    {
        public static string hq(int id) => "#" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
