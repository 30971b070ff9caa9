/// <summary>
/// Different ways of the Sequencer being triggered
/// </summary>
public enum SequencerTrigger {
	// No trigger
	None,

	// Key trigger
	KeyEvent,
};
