public enum ECoverPointGroup
{
	None
}
