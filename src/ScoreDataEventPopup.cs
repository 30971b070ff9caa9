/// <summary>
/// Holds one score-event popup: its event type, score, repeat count, level, display timer,
/// visibility and display text. The constructor starts count and level at 1, sets the timer to zero
/// and the popup to visible, then builds the text. After changing level or count, call
/// UpdateEventText again to rebuild the text.
/// </summary>
public class ScoreDataEventPopup
{
	public EScoreEvent eventType;
	public string text;
	public int level;
	public int count;
	public int score;
	public float displayTime;
	public bool show;

	public ScoreDataEventPopup(EScoreEvent eventType, int score)
	{
		this.score = score;
        this.count = 1;
        this.level = 1;
		this.eventType = eventType;
		this.displayTime = 0.0f;
		this.show = true;
        UpdateEventText();
    }

	public void UpdateEventText()
	{
        switch (this.eventType)
        {
            case EScoreEvent.SwiftDeath: this.text = GameText.Get( "STRHUD_SCOREEVENT_SWIFTDEATH" ); break;
			case EScoreEvent.Execution: this.text = GameText.Get( "STRHUD_SCOREEVENT_EXECUTION" ); break;
            case EScoreEvent.KillStreak: 
            {
                // The level is appended to the key, so level 2 looks up
                // STRHUD_SCOREEVENT_KILLSTREAK2, and each streak level needs its own text entry.
                this.text = GameText.Get( string.Format("STRHUD_SCOREEVENT_KILLSTREAK{0}", this.level) );
            } 
            break;
            case EScoreEvent.KillBeforeSpawnUnits: this.text = GameText.Get( "STRHUD_SCOREEVENT_KILLBEFORESPAWNUNITS" ); break;                
            default: this.text = "ERROR!"; break;
        }

		if( this.count > 1 )
		{
			this.text = string.Format("{0} x{1}", this.text, this.count); 
		}
	}
};
