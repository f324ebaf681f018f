/*
 * Declares a byte-backed shape kind and a six-argument callback delegate type.
 */
namespace GarnoTia.AutoDelect
{
    public enum ArceType : byte
    {
        None = 0,
        Line = 1,
        Arc = 2,
        Circle = 3,
    }

    public delegate void OutDatasHandler(
        long n1,int n2, int n3, float n4, float n5, float n6);

}
