namespace Ralvanex.NextScreen
{
    /// <summary>
    /// Holds shared definitions for the screen layer.
    /// </summary>
    public class NextScreenDefine
    {
        public enum Grades
        {
            Ultimate,
            MultiChannel,
            Standard,
            Basic,
            Express,
            Free,
            Demo,
        };
    }
}
