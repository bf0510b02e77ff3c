/*
 * Declares a single nested enum, Grades, with no logic and no explicit member values.
 */
namespace Ralvanex.NextScreen
{
    /// <summary>
    /// Holds shared definitions for the screen layer.
    /// </summary>
    public class NextScreenDefine
    {
        /// <summary>
        /// Members are numbered from 0 in declaration order, so Ultimate is 0 and whiteboard is 17.
        /// Inserting or reordering members shifts the numbers of every later member.
        /// </summary>
        public enum Grades
        {
            Ultimate,
            MultiChannel,
            Standard,
            Basic,
            Express,
            Free,
            Demo,
            Professional,
            Enterprise,
            Unlimited,
            Personal,
            Full,
            Premium,
            NURSERY_SCHOOL_PRIVILEGED,
            JUNIOR_HIGH_SCHOOL_PRIVILEGED,
            HIGH_SCHOOL_PRIVILEGED,
            blackboard,
            whiteboard,
        };
    }
}
