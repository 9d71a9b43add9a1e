/*
 * Delegates to one of two timelines: commonTimeline runs for Execute and instantTimeline for
 * ExecuteInstant, so each path can use a different sequence.
 */
namespace Elrizo.Legends.View.Map.Visuals.Actionables
{
    public class FXTestbedTimelineActionable : Actionable
    {
        public FXTestbedTimeline commonTimeline;
        public FXTestbedTimeline instantTimeline;

        public override void Execute()
        {
            this.commonTimeline.Execute();
        }

        public override void ExecuteInstant()
        {
            this.instantTimeline.Execute();
        }
    }
}
