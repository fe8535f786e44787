/*
 * Records entering and leaving the terms and conditions screen. Close and EnterFrom build the same
 * two keys, From and Action, and send them under one event type.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class TermsAndConditionEvent : ActionEvent, ITermsAndConditionEvent
    {

        public TermsAndConditionEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }
        
        public void Close(string reason)
        {
            var attributes = new Dictionary<string, string>
            {
                { "From", reason },
                { "Action", ProgramEditAction.Exit.Name()}
            };
            
            // Action is the Name() of ProgramEditAction.Exit, which is what separates this record
            // from EnterFrom's.
            EventTracker.Event(GandalfEventType.CloseTermsAndConditions, attributes);
        }
        
        public void EnterFrom(string enterFrom)
        {
            var attributes = new Dictionary<string, string>
            {
                { "From", enterFrom },
                { "Action", ProgramEditAction.Enter.Name()}
            };
            
            // Uses the CloseTermsAndConditions type as Close does. Only the Action value, from
            // ProgramEditAction.Enter, tells entry apart from exit.
            EventTracker.Event(GandalfEventType.CloseTermsAndConditions, attributes);
        }
    }
}
