/*
 * Forwards the LabelViewModel helpers to a message page element's Message label, assigns the
 * result back and returns the element so calls chain, e.g. msg.CenterAligned().Bolded(). Because
 * the label helpers return the label they received, the assignment stores the same label object. A
 * null Message throws NullReferenceException.
 */
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf
{
    /// <summary>
    /// Sweeten up the programming experience with convenience methods
    /// </summary>
    public static class MessagePageElementViewModelExtensions
    {
        public static MessagePageElementViewModel CenterAligned(this MessagePageElementViewModel msg)
        {
            msg.Message = msg.Message.CenterAligned();
            return msg;
        }
        
        public static MessagePageElementViewModel LeftAligned(this MessagePageElementViewModel msg)
        {
            msg.Message = msg.Message.LeftAligned();
            return msg;
        }
        
        public static MessagePageElementViewModel RightAligned(this MessagePageElementViewModel msg)
        {
            msg.Message = msg.Message.RightAligned();
            return msg;
        }
        
        public static MessagePageElementViewModel Bolded(this MessagePageElementViewModel msg)
        {
            msg.Message = msg.Message.Bolded();
            return msg;
        }
        
        /// <summary>
        /// Weighted("Bold") has the same effect as Bolded.
        /// </summary>
        public static MessagePageElementViewModel Weighted(this MessagePageElementViewModel msg, string weight)
        {
            msg.Message = msg.Message.Weighted(weight);
            return msg;
        }

        public static MessagePageElementViewModel Spaced(this MessagePageElementViewModel msg, float space, LineSpaceUnit unit)
        {
            msg.Message = msg.Message.Spaced(space, unit);
            return msg;
        }
    }
}
