// The outcome of a fishing attempt
public enum FishCatchResults
{
	FAILED_ATTEMPT = 0,
	CAUGHT_FISH,
	SUCCESSFUL_CATCH = CAUGHT_FISH,
	FISHING_FAILED
}
