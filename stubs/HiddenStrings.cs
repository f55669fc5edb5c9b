// Stand-ins for the classes that hide the program's own strings. The texts are not in the
// files and are not decoded here: every call answers a marker that names the string's number.
namespace Resources
{
    public static class Strings
    {
        public static string TXlCpBW7ik(int id) => $"[hidden string {id}]";

        public static string Get(int id) => $"[hidden string {id}]";
    }
}

namespace StringCodec
{
    public static class ResourceDecoder
    {
        public static string LoadEmbeddedString(int id) => $"[hidden string {id}]";
    }
}

namespace Cryptography
{
    public static class ResourceCipher
    {
        public static string ReadString(int id) => $"[hidden string {id}]";
    }
}

namespace ResourceStrings
{
    public static class StringResourceReader
    {
        public static string LoadString(int id) => $"[hidden string {id}]";
    }
}

namespace TXoWNsdQNnopmMEaZL
{
    public static class ehmONPy7U9DCmuDne2
    {
        public static string v6KQ3kUxP3(int id) => $"[hidden string {id}]";
    }
}

public static class ProtectedStrings
{
    public static string Get(int id) => $"[hidden string {id}]";
}
