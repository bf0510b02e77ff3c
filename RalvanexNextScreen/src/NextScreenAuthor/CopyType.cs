/*
 * Five copy kinds with fixed numeric values from 0 to 4.
 */
namespace Ralvanex.NextScreen.NextScreenAuthor
{
    public enum CopyType
    {
        Normal=0,
        Week=1,
        Month=2,
        Year=3,
        Day=4
    }
}
