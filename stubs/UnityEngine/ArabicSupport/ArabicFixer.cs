// Plain stand-in for the ArabicSupport library: School.cs only imports the namespace, which needs one type to exist.
namespace ArabicSupport
{
    public static class ArabicFixer
    {
    }
}
