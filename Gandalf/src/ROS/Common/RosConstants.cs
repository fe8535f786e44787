/*
 * String identifiers for a title and an answer.
 */
namespace Gandalf.ROS.Common
{
    public static class RosConstants
    {
        public const string TitleId = "ROSOtherAnswerTitle";
        public const string AnswerId = "ROSOtherAnswerAnswer";
    }
}
