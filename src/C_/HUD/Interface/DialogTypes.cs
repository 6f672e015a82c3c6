// The parts of a quest's dialog; each names its lines in the locale ("<quest>/<part>/<n>").
public enum DialogTypes
{
	QUEST_INTRO,
	QUEST_OUTRO,
	QUEST_START,
	AFTER_START
}
